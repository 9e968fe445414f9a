/*
 * Checks that the rules editor for the serial filter survives a disconnect and reconnect while the
 * current cell sits in the grid's new row. Rules assigned while disconnected must read back in
 * their order, both after reconnecting and after a second assignment. Switching to disconnected
 * must raise no ViewModified.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using com.lanmeno.telvonia.ConfigModels.RS232Filter;
using RS232FilterConfigApp;
using Xunit;

namespace comlanmenotelvonia.Tests.RS232
{
    public class CtrlRulesTests
    {
        [Fact]
        public void RulesSetAfterTypingInTheNewRowAreShownInTheirOrder()
        {
            using (var form = new Form())
            {
                var editor = new CtrlRules { Dock = DockStyle.Fill };
                form.Controls.Add(editor);
                form.Show();
                editor.ShowСonnected();
                var grid = editor.Controls.OfType<DataGridView>().Single();
                foreach (var name in new[] { "a", "b" })
                {
                    // Each pass puts the current cell in the new row and types a name, so the grid
                    // holds two typed rows before the rules are replaced.
                    grid.CurrentCell = grid.Rows[grid.NewRowIndex].Cells[0];
                    grid.BeginEdit(true);
                    grid.EditingControl.Text = name;
                    grid.EndEdit();
                }
                // Leaves the current cell in the new row, so disconnecting and the next assignment
                // happen with the grid still positioned there.
                grid.CurrentCell = grid.Rows[grid.NewRowIndex].Cells[0];
                var rules = new List<RS232FilterConfigRule> { new RS232FilterConfigRule { Name = "x" }, new RS232FilterConfigRule { Name = "y" } };

                var modified = 0;
                editor.ViewModified += (sender, e) => modified++;
                editor.ShowDisconnected();
                var modifiedWhileDisconnecting = modified;
                editor.Rules = rules;
                editor.ShowСonnected();
                var shown = string.Join(",", editor.Rules.Select(r => r.Name));
                editor.Rules = rules;

                // Both readings go into one string, so a failure shows the order after
                // reconnecting and after the second assignment together.
                Assert.Equal("x,y;x,y", shown + ";" + string.Join(",", editor.Rules.Select(r => r.Name)));
                Assert.Equal(0, modifiedWhileDisconnecting);
            }
        }
    }
}
