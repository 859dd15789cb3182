/*
 * Carries one onboarding status transition, the status before and after the change, in readonly
 * fields set once in the constructor.
 */
namespace RalveZa.UI.MessageTypes
{
    using RalveZa.UI.Models;

    /// <summary>
    /// Messages related to onboarding
    /// </summary>
    public class OnboardingMessage
    {
        public readonly OnboardingStatus OldStatus;
        public readonly OnboardingStatus NewStatus;

        public OnboardingMessage(OnboardingStatus oldStatus, OnboardingStatus newStatus)
        {
            OldStatus = oldStatus;
            NewStatus = newStatus;
        }
    }
}
