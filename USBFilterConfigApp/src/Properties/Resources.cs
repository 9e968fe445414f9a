using System.Drawing;

namespace USBFilterConfigApp.Properties
{
  /// <summary>
  /// Images of the window, kept as PNG files embedded in the program.
  /// </summary>
  internal static class Resources
  {
    internal static Bitmap icons8_log_24
    {
      get { return GetBitmap("icons8_log_24.png"); }
    }

    /// <summary>
    /// The stream stays open for the bitmap's lifetime, as Bitmap requires.
    /// </summary>
    private static Bitmap GetBitmap(string fileName)
    {
      return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("USBFilterConfigApp.Properties." + fileName));
    }
  }
}
