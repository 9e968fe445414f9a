using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using com.lanmeno.telvonia.ConfigModels.USBFilter;
using com.lanmeno.telvonia.Toolkit.Usbids;

namespace USBFilterConfigApp
{
  /// <summary>
  /// Editor of one list of USB rules, a row per rule in the order of the list. The descriptor
  /// numbers are hexadecimal, and -1 (any value) is shown and entered as "any"; the vendor,
  /// product and class names from the usb.ids lists stand beside them.
  /// </summary>
  public class CtrlRules : UserControl
  {
    const string Any = "any";

    readonly DataGridView _grid = new DataGridView();
    List<USBFilterConfigItem> _rules;
    UsbIds _usbIds;
    int _maxItems;
    bool _loading;

    /// <summary>
    /// Raised when the user adds, edits or deletes a rule.
    /// </summary>
    public event EventHandler ViewModified;

    public CtrlRules()
    {
      _grid.Dock = DockStyle.Fill;
      _grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
      _grid.BackgroundColor = SystemColors.Control;
      _grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      _grid.RowHeadersWidth = 24;

      AddTextColumn(nameof(USBFilterConfigItem.RuleName), "Rule name", UsbDeviceFilterParam.RuleNameLength);
      AddNumberColumn(nameof(USBFilterConfigItem.Vid), "VID", 4);
      AddNameColumn("Vendor", r => _usbIds?.GetVendorName(r.Vid));
      AddNumberColumn(nameof(USBFilterConfigItem.Pid), "PID", 4);
      AddNameColumn("Product", r => _usbIds?.GetProductName(r.Vid, r.Pid));
      AddNumberColumn(nameof(USBFilterConfigItem.DeviceBCD), "BCD", 4);
      AddNumberColumn(nameof(USBFilterConfigItem.DeviceClass), "Class", 2);
      AddNumberColumn(nameof(USBFilterConfigItem.DeviceSubClass), "Subclass", 2);
      AddNumberColumn(nameof(USBFilterConfigItem.DeviceProtocol), "Protocol", 2);
      AddNameColumn("Class name", GetClassText);
      AddTextColumn(nameof(USBFilterConfigItem.SerialNumber), "Serial number", UsbDeviceFilterParam.SerialNumberLength);

      _grid.CellValidating += Grid_CellValidating;
      // Mono ends an edit cancelled with Escape without CellEndEdit, so the error mark goes when
      // the cell is left.
      _grid.CellLeave += (s, e) => _grid.Rows[e.RowIndex].ErrorText = null;
      _grid.CellValueChanged += Grid_CellValueChanged;
      _grid.UserAddedRow += (s, e) => _grid.BeginInvoke((Action)Grid_UserAddedRow);
      _grid.RowsRemoved += (s, e) =>
      {
        if (!_loading)
          CopyRowsToRules();
      };
      // Only a row that holds a rule counts: Mono also reports a new row given up as deleted.
      _grid.UserDeletedRow += (s, e) =>
      {
        if (e.Row.Tag != null)
          ViewModified?.Invoke(this, EventArgs.Empty);
      };
      Controls.Add(_grid);

      Rules = null;
    }

    /// <summary>
    /// The list is edited in place: rows added, edited and deleted change it directly. Null
    /// stands for an empty list.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public List<USBFilterConfigItem> Rules
    {
      get { return _rules; }
      set
      {
        _loading = true;
        _rules = value ?? new List<USBFilterConfigItem>();
        _grid.Rows.Clear();
        foreach (var rule in _rules)
        {
          var row = _grid.Rows[_grid.Rows.Add()];
          row.Tag = rule;
          ShowRule(row);
        }
        _loading = false;
        UpdateNewRow();
      }
    }

    /// <summary>
    /// No new rows can be added once the list holds this many rules.
    /// </summary>
    [DefaultValue(0)]
    public int MaxItems
    {
      get { return _maxItems; }
      set
      {
        _maxItems = value;
        UpdateNewRow();
      }
    }

    public void SetUsbIds(UsbIds value)
    {
      _usbIds = value;
      _loading = true;
      foreach (DataGridViewRow row in _grid.Rows)
      {
        if (row.Tag != null)
          ShowRule(row);
      }
      _loading = false;
    }

    /// <summary>
    /// Parses a number of at most the given count of hexadecimal digits; "any" and an empty text
    /// give -1.
    /// </summary>
    static bool TryParseNumber(string text, int digits, out int value)
    {
      text = (text ?? "").Trim();
      if (text.Length == 0 || string.Equals(text, Any, StringComparison.OrdinalIgnoreCase))
      {
        value = -1;
        return true;
      }

      return int.TryParse(text, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value)
        && text.Length <= digits;
    }

    string GetClassText(USBFilterConfigItem rule)
    {
      var names = new[]
      {
        _usbIds?.GetClassName(rule.DeviceClass),
        _usbIds?.GetSubClassName(rule.DeviceClass, rule.DeviceSubClass),
        _usbIds?.GetProtocolName(rule.DeviceClass, rule.DeviceSubClass, rule.DeviceProtocol)
      };
      return string.Join(" / ", names.TakeWhile(n => n != null));
    }

    /// <summary>
    /// Puts the rule's values into the cells: numbers in hexadecimal or "any", and the names.
    /// </summary>
    void ShowRule(DataGridViewRow row)
    {
      var rule = (USBFilterConfigItem)row.Tag;
      foreach (DataGridViewColumn column in _grid.Columns)
      {
        if (column.Tag is Func<USBFilterConfigItem, string> name)
        {
          row.Cells[column.Index].Value = name(rule);
          continue;
        }

        var value = typeof(USBFilterConfigItem).GetProperty(column.Name).GetValue(rule);
        if (column.Tag is int digits)
          value = (int)value == -1 ? Any : ((int)value).ToString("X" + digits);
        row.Cells[column.Index].Value = value;
      }
    }

    /// <summary>
    /// The rows' cells are the rules: each row gets its rule with the first value typed into it,
    /// and the list holds the rules in the order of the rows.
    /// </summary>
    void CopyRowsToRules()
    {
      _loading = true;
      foreach (DataGridViewRow row in _grid.Rows)
      {
        if (row.IsNewRow)
          continue;

        if (row.Tag == null)
          row.Tag = new USBFilterConfigItem();

        foreach (DataGridViewColumn column in _grid.Columns)
        {
          var text = row.Cells[column.Index].Value as string;
          if (column.Tag is int digits)
          {
            TryParseNumber(text, digits, out var number);
            typeof(USBFilterConfigItem).GetProperty(column.Name).SetValue(row.Tag, number);
          }
          else if (column.Tag == null)
          {
            typeof(USBFilterConfigItem).GetProperty(column.Name).SetValue(row.Tag, text ?? "");
          }
        }
        ShowRule(row);
      }
      _loading = false;

      _rules.Clear();
      _rules.AddRange(_grid.Rows.Cast<DataGridViewRow>().Select(r => r.Tag).OfType<USBFilterConfigItem>());
      UpdateNewRow();
    }

    /// <summary>
    /// The new row stays, read-only while the list is full: Mono turns the last rule's row into
    /// the new row when adding rows is allowed again. It is set after the change that fills the
    /// list is handled, when the new row is the one after the added rule.
    /// </summary>
    void UpdateNewRow()
    {
      Action update = () =>
      {
        if (_grid.NewRowIndex >= 0)
          _grid.Rows[_grid.NewRowIndex].ReadOnly = _rules.Count >= _maxItems;
      };
      if (_grid.IsHandleCreated)
        _grid.BeginInvoke(update);
      else
        update();
    }

    void AddTextColumn(string property, string header, int maxLength)
    {
      _grid.Columns.Add(new DataGridViewTextBoxColumn
      {
        Name = property,
        HeaderText = header,
        MaxInputLength = maxLength,
        SortMode = DataGridViewColumnSortMode.NotSortable
      });
    }

    void AddNumberColumn(string property, string header, int digits)
    {
      _grid.Columns.Add(new DataGridViewTextBoxColumn
      {
        Name = property,
        HeaderText = header,
        MaxInputLength = Math.Max(digits, Any.Length),
        SortMode = DataGridViewColumnSortMode.NotSortable,
        Tag = digits,
        FillWeight = 50
      });
    }

    void AddNameColumn(string header, Func<USBFilterConfigItem, string> name)
    {
      _grid.Columns.Add(new DataGridViewTextBoxColumn
      {
        HeaderText = header,
        ReadOnly = true,
        SortMode = DataGridViewColumnSortMode.NotSortable,
        Tag = name
      });
    }

    void Grid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
    {
      if (_loading || e.RowIndex < 0 || _grid.Rows[e.RowIndex].IsNewRow)
        return;

      CopyRowsToRules();
      ViewModified?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Mono reports the first value typed into the new row while the row is still the new row,
    /// and the value is in the added row only once the event is over; Mono also reports added
    /// rows when nothing was typed, which change no rule.
    /// </summary>
    void Grid_UserAddedRow()
    {
      var count = _rules.Count;
      CopyRowsToRules();
      if (_rules.Count != count)
        ViewModified?.Invoke(this, EventArgs.Empty);
    }

    void Grid_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
    {
      if (_grid.Columns[e.ColumnIndex].Tag is int digits
        && !TryParseNumber(e.FormattedValue as string, digits, out _))
      {
        _grid.Rows[e.RowIndex].ErrorText = $"Enter up to {digits} hexadecimal digits, or \"{Any}\".";
        e.Cancel = true;
      }
    }
  }
}
