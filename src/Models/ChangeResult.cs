namespace RalveZa.UI.Models
{
    /// <summary>
    /// Returns out param as Enum. Result can be Success, Fail or RebootRequired.
    /// </summary>
    public enum ChangeResult
    {
        /// <summary>
        /// If task is successful.
        /// </summary>
        Success = 0,

        /// <summary>
        /// If task failed.
        /// </summary>
        Fail = 1,

        /// <summary>
        /// If task is successful but it requires reboot.
        /// </summary>
        RebootRequired = 2
    }
}
