using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace RS232FilterConfigApp
{
    using com.lanmeno.telvonia.ConfigModels.RS232Filter;

    public partial class CtrlRules : UserControl
    {
        #region Events

        /// <summary>
        /// Event is thrown if a rule was added, edited or deleted
        /// </summary>
        public event EventHandler ViewModified;

        #endregion

        #region Property

        /// <summary>
        /// One rule per row, in the order shown; the empty row for a new rule is left out.
        /// Setting the rules (null clears them) does not raise ViewModified.
        /// </summary>
        public List<RS232FilterConfigRule> Rules
        {
            get
            {
                var rules = new List<RS232FilterConfigRule>();
                foreach (DataGridViewRow row in dgvRules.Rows)
                {
                    if (row.IsNewRow)
                        continue;

                    rules.Add(new RS232FilterConfigRule
                    {
                        Name = Convert.ToString(row.Cells[clmName.Index].Value),
                        Data = Convert.ToString(row.Cells[clmData.Index].Value)
                    });
                }
                return rules;
            }
            set
            {
                dgvRules.CellValueChanged -= dgvRules_CellValueChanged;
                dgvRules.Rows.Clear();
                if (value != null)
                {
                    foreach (var rule in value)
                        dgvRules.Rows.Add(rule.Name, rule.Data);
                }
                dgvRules.CellValueChanged += dgvRules_CellValueChanged;
            }
        }

        #endregion

        #region Constructor

        public CtrlRules()
        {
            InitializeComponent();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Rows can be added, edited and deleted.
        /// </summary>
        public void ShowСonnected()
        {
            SetEditable(true);
        }

        /// <summary>
        /// The rules are cleared and the list is read-only until the next connect.
        /// </summary>
        public void ShowDisconnected()
        {
            SetEditable(false);
            Rules = null;
        }

        #endregion

        #region Private methods

        private void SetEditable(bool editable)
        {
            dgvRules.UserDeletedRow -= dgvRules_UserDeletedRow;
            dgvRules.CurrentCell = null;
            dgvRules.UserDeletedRow += dgvRules_UserDeletedRow;
            dgvRules.ReadOnly = !editable;
            dgvRules.AllowUserToAddRows = editable;
            dgvRules.AllowUserToDeleteRows = editable;
        }

        #endregion

        #region Handlers

        private void dgvRules_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            ViewModified?.Invoke(this, EventArgs.Empty);
        }

        private void dgvRules_UserAddedRow(object sender, DataGridViewRowEventArgs e)
        {
            ViewModified?.Invoke(this, EventArgs.Empty);
        }

        private void dgvRules_UserDeletedRow(object sender, DataGridViewRowEventArgs e)
        {
            ViewModified?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
