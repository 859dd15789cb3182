// Stand-in for Caliburn.Micro (PropertyChangedBase, Execute, Apply), written from RalveZa.UI's callers.
// Free of WPF types so that plain models deriving from it load without PresentationFramework.
namespace Caliburn.Micro
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq.Expressions;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Base of models and screens: raises <see cref="PropertyChanged"/> on the UI thread.
    /// </summary>
    public class PropertyChangedBase : INotifyPropertyChanged
    {
        public virtual event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Tells listeners that every property may have changed.
        /// </summary>
        public virtual void Refresh()
        {
            NotifyOfPropertyChange(string.Empty);
        }

        /// <summary>
        /// Tells listeners that the named property changed.
        /// </summary>
        public virtual void NotifyOfPropertyChange([CallerMemberName] string propertyName = null)
        {
            Execute.OnUIThread(() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)));
        }

        /// <summary>
        /// Tells listeners that the property named by the expression (<c>() => Name</c>) changed.
        /// </summary>
        public void NotifyOfPropertyChange<TProperty>(Expression<Func<TProperty>> property)
        {
            var body = property.Body as UnaryExpression;
            var member = (MemberExpression)(body != null ? body.Operand : property.Body);
            NotifyOfPropertyChange(member.Member.Name);
        }
    }

    /// <summary>
    /// Runs work on the UI thread once a bootstrapper has named it; until then (or without WPF) it runs in place.
    /// </summary>
    public static class Execute
    {
        private static Action<Action> _onUIThread;
        private static Action<Action> _beginOnUIThread;

        /// <summary>
        /// Runs the action on the UI thread and waits for it.
        /// </summary>
        public static void OnUIThread(this Action action)
        {
            Run(_onUIThread, action);
        }

        /// <summary>
        /// Queues the action on the UI thread without waiting.
        /// </summary>
        internal static void BeginOnUIThread(this Action action)
        {
            Run(_beginOnUIThread, action);
        }

        internal static void SetUIThread(Action<Action> onUIThread, Action<Action> beginOnUIThread)
        {
            _onUIThread = onUIThread;
            _beginOnUIThread = beginOnUIThread;
        }

        private static void Run(Action<Action> marshal, Action action)
        {
            if (marshal == null)
            {
                action();
            }
            else
            {
                marshal(action);
            }
        }
    }

    public static class EnumerableExtensions
    {
        /// <summary>
        /// Calls the action for every element.
        /// </summary>
        public static void Apply<T>(this IEnumerable<T> enumerable, Action<T> action)
        {
            foreach (var item in enumerable)
            {
                action(item);
            }
        }
    }
}
