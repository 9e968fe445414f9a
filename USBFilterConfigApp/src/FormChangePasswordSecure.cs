/*
 * Dialog with two fields, current password first and then the new one. When the dialog is
 * accepted, each field's text becomes a SecureString. Until then both properties hold empty
 * SecureStrings, not null.
 */
using System.Security;
using System.Windows.Forms;

namespace USBFilterConfigApp
{
  /// <summary>
  /// Asks for the board's current password and the one that replaces it.
  /// </summary>
  public class FormChangePasswordSecure : FormPasswordSecureBase
  {
    readonly TextBox _textBoxCurrentPassword;
    readonly TextBox _textBoxNewPassword;

    public SecureString CurrentPassword { get; private set; } = new SecureString();
    public SecureString NewPassword { get; private set; } = new SecureString();

    public FormChangePasswordSecure()
      : base("Change password")
    {
      _textBoxCurrentPassword = AddField("Current password:");
      _textBoxNewPassword = AddField("New password:");
    }

    /// <summary>
    /// Replaces both properties with new SecureStrings read from the two boxes, in the same order
    /// the fields were added.
    /// </summary>
    protected override void OnAccepted()
    {
      CurrentPassword = ToSecureString(_textBoxCurrentPassword);
      NewPassword = ToSecureString(_textBoxNewPassword);
    }
  }
}
