using System;

namespace com.lanmeno.telvonia.Views.Interfaces.RegUser
{
    /// <summary>
    /// Window that tests the connection to a service. EventTestConnection is raised with the view
    /// as sender.
    /// </summary>
    public interface ITestConnectionView
    {
        event EventHandler EventTestConnection;

        string ConnectionString { get; }

        void SetTestConnectionResult(bool result = true, string message = null);
    }
}
