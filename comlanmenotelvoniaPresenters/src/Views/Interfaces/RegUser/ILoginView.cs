/*
 * Declares the login window: EventLogin signals an attempt, the getters supply the connection,
 * site and credentials, and SetLoginResult reports the outcome with a brand id.
 */
using System;

namespace com.lanmeno.telvonia.Views.Interfaces.RegUser
{
    /// <summary>
    /// Login window of a registration user.
    /// </summary>
    public interface ILoginView
    {
        event EventHandler EventLogin;

        string ConnectionString { get; }
        string RegSite { get; }
        string UserName { get; }
        string Password { get; }

        void SetLoginResult(bool result, string extraMsg, int brandId);
    }
}
