namespace RalveZa.UI.Helpers
{
	/// <summary>
	/// Interface to manage Deeplink.
	/// </summary>
	public interface IDeepLinkManager
    {
        /// <summary>
        /// Launching from Deeplink.
        /// </summary>
        /// <param name="deepLinkId">Deep link identifier.</param>
        /// <returns>bool for deeplinks.</returns>
       bool LaunchIfExisted(string deepLinkId);
    }
}
