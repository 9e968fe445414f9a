namespace com.lanmeno.telvonia.Services.Interfaces
{
    /// <summary>
    /// Registration service of the cable module tool.
    /// </summary>
    public interface IFlatCableConfigService : IService
    {
    }
}
