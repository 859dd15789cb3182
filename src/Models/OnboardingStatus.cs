namespace RalveZa.UI.Models
{
    /// <summary>
    /// Represent onboarding status.
    /// </summary>
    public enum OnboardingStatus
    {
        /// <summary>
        /// Onboarding is not active.
        /// </summary>
        Inactive,

        /// <summary>
        /// Onboarding in welcome page.
        /// </summary>
        Welcome,

        /// <summary>
        /// Onboarding in proximity page.
        /// </summary>
        Proximity,

        /// <summary>
        /// Onboarding in privacy page.
        /// </summary>
        Privacy,

        /// <summary>
        /// Onboarding in finish page.
        /// </summary>
        Finish,
    }
}
