namespace com.lanmeno.telvonia.Services.Interfaces
{
    /// <summary>
    /// A service reached through a connection string.
    /// </summary>
    public interface IService
    {
        string ConnectionString { get; set; }

        /// <summary>
        /// Returns false with the reason in error when the service cannot be reached.
        /// </summary>
        bool TestConnect(out string error);
    }
}
