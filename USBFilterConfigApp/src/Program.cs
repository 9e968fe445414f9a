using System;
using System.Windows.Forms;
using com.lanmeno.telvonia.Presenters.USBFilterConfig;

namespace USBFilterConfigApp
{
  static class Program
  {
    /// <summary>
    /// The presenter wires itself to the window's events, so it needs no reference here.
    /// </summary>
    [STAThread]
    static void Main()
    {
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);

      var form = new FormUSBFilterConfig();
      new USBFilterConfigPresenter(form);
      Application.Run(form);
    }
  }
}
