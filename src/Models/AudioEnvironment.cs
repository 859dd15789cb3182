namespace RalveZa.UI.Models
{
    /// <summary>
    /// Enum for Audio environment.
    /// </summary>
    public enum AudioEnvironment
    {
        /// <summary>
        /// Represent quiet room environment.
        /// </summary>
        QuietRoom,

        /// <summary>
        /// Represent noisy office environment.
        /// </summary>
        NoisyOffice,

        /// <summary>
        /// Represent multiple voices environment.
        /// </summary>
        MultipleVoices,

        /// <summary>
        /// Represent recording studio environment.
        /// </summary>
        RecordingStudio
    }
}
