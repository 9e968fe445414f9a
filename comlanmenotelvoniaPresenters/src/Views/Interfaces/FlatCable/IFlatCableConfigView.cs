using System;

namespace com.lanmeno.telvonia.Views.Interfaces.FlatCable
{
    /// <summary>
    /// Registration window of the cable module tool. EventProcess is raised with the view as
    /// sender.
    /// </summary>
    public interface IFlatCableConfigView
    {
        event EventHandler EventProcess;

        string ConnectionString { get; }
        int RegUserId { get; }

        void SetProcessResult(bool success, string message);
    }
}
