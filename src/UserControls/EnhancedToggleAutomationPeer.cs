using System.Windows.Automation.Peers;
using System.Windows.Controls;
using RalveZa.UI.Strings;

namespace RalveZa.UI.UserControls
{
    /// <summary>
    /// Automation peer that reports the EnhancedToggle as a button.
    /// </summary>
    public class EnhancedToggleAutomationPeer : UserControlAutomationPeer
    {
        public EnhancedToggleAutomationPeer(EnhancedToggle owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Changes only the spoken type name, taken from localized resources. Other properties keep
        /// the base behaviour.
        /// </summary>
        protected override string GetLocalizedControlTypeCore()
        {
            return Resources.Button;
        }
    }
}
