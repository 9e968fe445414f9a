using System.Security;
using System.Windows.Forms;

namespace USBFilterConfigApp
{
  /// <summary>
  /// Asks for the password to set on a board that has none yet.
  /// </summary>
  public class FormNewPasswordSecure : FormPasswordSecureBase
  {
    readonly TextBox _textBoxPassword;

    public SecureString Password { get; private set; } = new SecureString();

    public FormNewPasswordSecure()
      : base("Set new password")
    {
      _textBoxPassword = AddField("New password:");
    }

    protected override void OnAccepted()
    {
      Password = ToSecureString(_textBoxPassword);
    }
  }
}
