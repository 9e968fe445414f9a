namespace com.lanmeno.telvonia.Services.Interfaces
{
    /// <summary>
    /// Registration users: logs a user of a site in and gives back the user's brand.
    /// </summary>
    public interface IRegUserService : IService
    {
        bool TryLogin(string site, string userName, string password, out int brandId, out string extraMsg);
    }
}
