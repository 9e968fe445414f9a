/*
 * A settings panel for baud rate and two keepalive intervals, whose properties let a host read and
 * load values while user edits raise ViewModified. Every setter and the Show methods detach the
 * relevant change handlers while writing, so loading values from code does not raise ViewModified.
 * Each checkbox switches its numeric box between a locked 0-to-0 range and an editable 0.5-to-5
 * range. Interval properties hold ten times the displayed number.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using com.lanmeno.telvonia.ConfigModels;

namespace RS232FilterConfigApp
{
    using com.lanmeno.telvonia.ConfigModels.RS232Filter;
    using com.lanmeno.telvonia.Toolkit.Helpers;

    public partial class CtrlSettings : UserControl
    {
        #region Constants

        /// <summary>
        /// Text applied by ShowConnected; it only selects an item if it matches one of the
        /// descriptions loaded into the list.
        /// </summary>
        private readonly string _defaultBaudRate = "115200";

        #endregion

        #region Events

        /// <summary>
        /// Event is thrown if some setting was modified
        /// </summary>
        public event EventHandler ViewModified;

        #endregion

        #region Property

        public string CBR
        {
            get { return cmbBaudRate.Text; }
            set 
            {
                cmbBaudRate.SelectedIndexChanged -= cmbBaudRate_SelectedIndexChanged;
                // An empty or null value clears the selection instead of assigning empty text.
                if (!string.IsNullOrEmpty(value))
                    cmbBaudRate.Text = value;
                else
                    cmbBaudRate.SelectedIndex = -1;
                cmbBaudRate.SelectedIndexChanged += cmbBaudRate_SelectedIndexChanged;
            }

        }
        public decimal KeepAlive
        {
            // The box shows tenths of the property's unit, so a displayed 2.5 returns 25.
            get { return numKeepalive.Value * new decimal(10); }
            set 
            {
                numKeepalive.ValueChanged -= numKeepalive_ValueChanged;
                // Checked is set before Value because its CheckedChanged handler stays attached
                // and widens the range first. For example, 25 checks the box, opens 0.5 to 5, then
                // stores 2.5. Zero unchecks it and stores 0, so values other than 0 must lie
                // between 5 and 50 to fit the range.
                chbKeepalive.Checked = (value > 0);
                numKeepalive.Value = (value / new decimal(10));
                numKeepalive.ValueChanged += numKeepalive_ValueChanged;
            }

        }
        public decimal KeepAliveOut
        {
            get { return numOutKeepalive.Value * new decimal(10); }
            set 
            {
                numOutKeepalive.ValueChanged -= numOutKeepalive_ValueChanged;
                // Same order and scaling as KeepAlive.
                chbOutKeepalive.Checked = (value > 0);
                numOutKeepalive.Value = (value / new decimal(10));
                numOutKeepalive.ValueChanged += numOutKeepalive_ValueChanged;
            }

        }
        /// <summary>
        /// The numeric boxes are left alone; their editability follows the checkboxes through
        /// ReadOnly.
        /// </summary>
        public bool ControlEnabled
        {
            set 
            {
                cmbBaudRate.Enabled = value;
                chbKeepalive.Enabled = value;
                chbOutKeepalive.Enabled = value;
            }
        }

        #endregion

        #region Constructor

        public CtrlSettings()
        {
            InitializeComponent();
            cmbBaudRate.DataSource = EnumUtil.GetAllDescriptions(typeof(SettingsBaudRates));
            // Binding the data source selects the first entry, so the selection is cleared to
            // start empty.
            cmbBaudRate.SelectedIndex = -1;
        }
        #endregion

        #region Public methods

        public void ShowConnected()
        {
            cmbBaudRate.SelectedIndexChanged -= cmbBaudRate_SelectedIndexChanged;
            cmbBaudRate.Text = _defaultBaudRate;
            cmbBaudRate.SelectedIndexChanged += cmbBaudRate_SelectedIndexChanged;
        }
        public void ShowDisconnected()
        {
            UnregisterHandlers();
            // The CheckedChanged handlers still run and reset each box to the 0-to-0 range, while
            // the detached ValueChanged handlers keep that reset from raising ViewModified.
            chbKeepalive.Checked = false;
            chbOutKeepalive.Checked = false;
            cmbBaudRate.SelectedIndex = -1;
            RegisterHandlers();
        }

        #endregion

        #region Private methods

        private void UnregisterHandlers()
        {
            cmbBaudRate.SelectedIndexChanged -= cmbBaudRate_SelectedIndexChanged;
            numOutKeepalive.ValueChanged -= numOutKeepalive_ValueChanged;
            numKeepalive.ValueChanged -= numKeepalive_ValueChanged;
        }
        private void RegisterHandlers()
        {
            cmbBaudRate.SelectedIndexChanged += cmbBaudRate_SelectedIndexChanged;
            numOutKeepalive.ValueChanged += numOutKeepalive_ValueChanged;
            numKeepalive.ValueChanged += numKeepalive_ValueChanged;
        }

        #endregion

        #region Handlers

        private void chbSetKeepalive_CheckedChanged(object sender, EventArgs e)
        {
            if (chbKeepalive.Checked)
            {
                numKeepalive.DecimalPlaces = 1;
                numKeepalive.Minimum = (decimal)0.5;
                numKeepalive.Maximum = 5;
                numKeepalive.ReadOnly = false;
                numKeepalive.Select();
            }
            else
            {
                // Lowering Maximum to 0 pulls the value to 0, and since ValueChanged stays
                // attached here, unchecking by hand raises ViewModified.
                numKeepalive.DecimalPlaces = 0;
                numKeepalive.Minimum = 0;
                numKeepalive.Maximum = 0;
                numKeepalive.ReadOnly = true;
            }
        }

        private void chbSetOutKeepalive_CheckedChanged(object sender, EventArgs e)
        {
            if (chbOutKeepalive.Checked)
            {
                numOutKeepalive.DecimalPlaces = 1;
                numOutKeepalive.Minimum = (decimal)0.5;
                numOutKeepalive.Maximum = 5;
                numOutKeepalive.ReadOnly = false;
                numOutKeepalive.Select();
            }
            else
            {
                numOutKeepalive.DecimalPlaces = 0;
                numOutKeepalive.Minimum = 0;
                numOutKeepalive.Maximum = 0;
                numOutKeepalive.ReadOnly = true;
            }
        }

        private void cmbBaudRate_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only user-driven changes reach here, because programmatic updates detach this
            // handler first.
            ViewModified?.Invoke(this, EventArgs.Empty);
        }

        private void numKeepalive_ValueChanged(object sender, EventArgs e)
        {
            ViewModified?.Invoke(this, EventArgs.Empty);
        }

        private void numOutKeepalive_ValueChanged(object sender, EventArgs e)
        {
            ViewModified?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
