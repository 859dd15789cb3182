namespace RalveZa.UI.Tests {
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using RalveZa.UI.Models;
    using Xunit;

    public class ObservableDictionaryTests {
        [Fact]
        public void AddAndRemove_NotifyTheBoundList() {
            var dictionary = new ObservableDictionary<string, int>(new Dictionary<string, int>());
            var actions = new List<NotifyCollectionChangedAction>();
            dictionary.CollectionChanged += (s, e) => actions.Add(e.Action);

            dictionary.Add("a", 1);
            Assert.False(dictionary.Remove("missing"));
            Assert.True(dictionary.Remove("a"));

            Assert.Equal(new[] { NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Remove }, actions.ToArray());
            Assert.Empty(dictionary);
        }
    }
}
