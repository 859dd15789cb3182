using System;

namespace RalveZa.UI.Helpers
{
    /// <summary>
    /// Defines the machanism of navigation between views associated with some model sharing common interface.
    /// </summary>
    public interface IActiveItemNavigationService
    {
        /// <summary>
        /// Navigates by a model type.
        /// </summary>
        /// <param name="type">The model type.</param>
        /// <param name="backPassthrough">If true, the current item will be removed from the back stack, when it is closed.</param>
        /// <returns>True when activate item was changed; false otherwise.</returns>
        bool NavigateTo(Type type, bool backPassthrough = false);

        /// <summary>
        /// Navigates to the item on the top of the back stack.
        /// </summary>
        /// <returns>True when exists any; false - otherwise.</returns>
        bool GoBack();

        /// <summary>
        /// Navigates to the item on the top of the back stack with matched model type.
        /// If exists multiple matches, the deeper is chosen.
        /// </summary>
        /// <param name="type">The type to match.</param>
        /// <returns>True when exists any; false - otherwise.</returns>
        bool GoBackTo(Type type);

        /// <summary>
        /// Navigates to the specified item by DeepLink. The previous active item will be pushed into the back stack.
        /// </summary>
        /// <param name="deepLinkPath">Path of the deep link.</param>
        /// <returns>True when succeed.</returns>
        bool NavigateByDeepLink(string deepLinkPath);
    }
}
