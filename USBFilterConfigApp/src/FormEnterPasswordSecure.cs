/*
 * One-field password dialog. Password starts as an empty SecureString and is replaced from the
 * text box when the dialog is accepted.
 */
using System.Security;
using System.Windows.Forms;

namespace USBFilterConfigApp
{
  /// <summary>
  /// Asks for the board's password.
  /// </summary>
  public class FormEnterPasswordSecure : FormPasswordSecureBase
  {
    readonly TextBox _textBoxPassword;

    public SecureString Password { get; private set; } = new SecureString();

    public FormEnterPasswordSecure()
      : base("Enter password")
    {
      _textBoxPassword = AddField("Password:");
    }

    protected override void OnAccepted()
    {
      Password = ToSecureString(_textBoxPassword);
    }
  }
}
