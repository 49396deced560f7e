namespace AutoMouseMove.Interfaces
{
    /// <summary>
    /// Provides operations for managing application startup registration.
    /// </summary>
    public interface IStartupManager
    {
        /// <summary>
        /// Checks if the startup entry exists.
        /// </summary>
        /// <returns>True if the startup entry exists; otherwise, false.</returns>
        bool IsEnabled();

        /// <summary>
        /// Enables automatic startup.
        /// </summary>
        void Enable();

        /// <summary>
        /// Disables automatic startup.
        /// </summary>
        void Disable();
    }
}
