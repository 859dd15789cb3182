namespace RalveZa.UI.Helpers
{
    /// <summary>
    /// Helper to renew view.
    /// </summary>
    public interface IRenewViewHelper
    {
        /// <summary>
        /// Renew View method.
        /// </summary>
        /// <param name="refreshFriendlyName">on which view to check redraw.</param>
        void Renew(string refreshFriendlyName);
    }
}
