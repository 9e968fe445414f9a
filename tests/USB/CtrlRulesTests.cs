/*
 * Checks the rule grid for the USB filter. Typed hex and "any" values are rewritten in the grid
 * and in the bound rule, and each edit raises ViewModified. The new row stays read-only while the
 * list holds MaxItems rules.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using com.lanmeno.telvonia.ConfigModels.USBFilter;
using USBFilterConfigApp;
using Xunit;

namespace comlanmenotelvonia.Tests.USB
{
    public class CtrlRulesTests
    {
        [Fact]
        public void TypedNumbersChangeTheRuleInTheList()
        {
            var rules = new List<USBFilterConfigItem> { new USBFilterConfigItem { Vid = 0x1234, Pid = 0xC31C, RuleName = "kbd" } };
            var editor = new CtrlRules { MaxItems = 5, Rules = rules };
            var modified = 0;
            editor.ViewModified += (s, e) => modified++;
            var row = editor.Controls.OfType<DataGridView>().Single().Rows[0];

            // "46d" is read as hex and shown as four upper-case digits, 046D. "any" stays as text
            // in the grid but is stored as -1 in the rule.
            row.Cells["Vid"].Value = "46d";
            row.Cells["Pid"].Value = "any";

            Assert.Equal("046D,any,kbd", string.Join(",", row.Cells["Vid"].Value, row.Cells["Pid"].Value, row.Cells["RuleName"].Value));
            Assert.Equal(new[] { 0x046D, -1 }, new[] { rules.Single().Vid, rules.Single().Pid });
            // One modification per edited cell, so two.
            Assert.Equal(2, modified);
        }

        [Fact]
        public void NewRowTakesNoRuleWhileTheListIsFull()
        {
            var editor = new CtrlRules { MaxItems = 2, Rules = new List<USBFilterConfigItem> { new USBFilterConfigItem(), new USBFilterConfigItem() } };
            var grid = editor.Controls.OfType<DataGridView>().Single();
            // Two rules with MaxItems 2 fill the list, so the new row takes no input.
            Assert.True(grid.Rows[grid.NewRowIndex].ReadOnly);

            // Removing a grid row also removes its rule from the bound list, which leaves room and
            // unlocks the new row.
            grid.Rows.RemoveAt(0);

            Assert.Single(editor.Rules);
            Assert.False(grid.Rows[grid.NewRowIndex].ReadOnly);
        }
    }
}
