using System.Collections.Generic;
using System.Drawing;
using System.Security;
using System.Windows.Forms;

namespace USBFilterConfigApp
{
  /// <summary>
  /// Small dialog with masked password fields, OK and Cancel. The typed text is handed on as
  /// SecureString when OK closes the dialog, and the fields are emptied each time it closes.
  /// </summary>
  public class FormPasswordSecureBase : Form
  {
    const int Gap = 12;
    const int RowHeight = 30;

    readonly List<TextBox> _fields = new List<TextBox>();
    readonly Button _buttonOk = new Button { Text = "OK", DialogResult = DialogResult.OK };
    readonly Button _buttonCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };

    protected FormPasswordSecureBase(string title)
    {
      Text = title;
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.CenterScreen;
      AcceptButton = _buttonOk;
      CancelButton = _buttonCancel;
      Controls.Add(_buttonOk);
      Controls.Add(_buttonCancel);
    }

    /// <summary>
    /// Adds a labelled field below the ones already there; the buttons move below it.
    /// </summary>
    protected TextBox AddField(string label)
    {
      var top = Gap + _fields.Count * RowHeight;
      var textBox = new TextBox
      {
        Location = new Point(140, top),
        Width = 180,
        UseSystemPasswordChar = true,
        TabIndex = _fields.Count
      };
      Controls.Add(new Label { Text = label, Location = new Point(Gap, top + 3), AutoSize = true });
      Controls.Add(textBox);
      _fields.Add(textBox);

      _buttonOk.Location = new Point(164, top + RowHeight + 8);
      _buttonCancel.Location = new Point(245, top + RowHeight + 8);
      _buttonOk.TabIndex = _fields.Count;
      _buttonCancel.TabIndex = _fields.Count + 1;
      ClientSize = new Size(332, _buttonOk.Bottom + Gap);
      return textBox;
    }

    /// <summary>
    /// Takes the typed passwords when the dialog was closed with OK.
    /// </summary>
    protected virtual void OnAccepted()
    {
    }

    protected static SecureString ToSecureString(TextBox textBox)
    {
      var secure = new SecureString();
      foreach (var c in textBox.Text)
        secure.AppendChar(c);
      secure.MakeReadOnly();
      return secure;
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
      base.OnFormClosing(e);
      if (DialogResult == DialogResult.OK)
        OnAccepted();
      _fields.ForEach(f => f.Clear());
      ActiveControl = _fields[0];
    }
  }
}
