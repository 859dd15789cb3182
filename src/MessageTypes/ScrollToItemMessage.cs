namespace RalveZa.UI.MessageTypes
{
    /// <summary>
    /// Defines message to scroll a viewer to a specific index
    /// </summary>
    public class ScrollToItemMessage
    {
        public readonly int ScrollToItemIndex;

        /// <summary>
        /// The index is stored unchecked, so a negative or out-of-range value reaches the receiver
        /// as is.
        /// </summary>
        public ScrollToItemMessage(int scrollToIndex)
        {
            ScrollToItemIndex = scrollToIndex;
        }
    }
}
