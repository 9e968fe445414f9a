using System.Configuration;

namespace USBFilterConfigApp.Properties
{
  /// <summary>
  /// User settings of the USB filter window.
  /// </summary>
  internal sealed class Settings : ApplicationSettingsBase
  {
    public static Settings Default { get; } = (Settings)Synchronized(new Settings());

    /// <summary>
    /// The rules file last used for import or export.
    /// </summary>
    [UserScopedSetting]
    [DefaultSettingValue("")]
    public string ImportExportFilename
    {
      get { return (string)this[nameof(ImportExportFilename)]; }
      set { this[nameof(ImportExportFilename)] = value; }
    }
  }
}
