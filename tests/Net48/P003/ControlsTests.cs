using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Torlador.Melbetro.Core;
using Torlador.Melbetro.Win.DataControls;
using Xunit;

namespace Tests.P003
{
    [Collection(P003App.Name)]
    public class ControlsTests
    {
        private static T Input<T>(Control parent, string column) where T : Control
        {
            return (T)parent.Controls.Find("ctr_p003_order__" + column, true).Single();
        }

        private static IEnumerable<Control> All(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        /// <summary>
        /// The field set builds an input a field (text, check box, the flag editor for a [BitEnum]
        /// enum), shows the current object in them and writes the inputs back to it.
        /// </summary>
        [Fact]
        public void TheFieldSetShowsTheCurrentObjectAndWritesItsInputsBack()
        {
            var first = new P003Order { Code = "A1", Qty = 3, Enable = true, Env = EnvVersion.Demo | EnvVersion.Beta };
            var second = new P003Order { Code = "B2", Qty = 5 };
            var fields = new FieldSetControl<P003Order>(ReadAlignmentType.LeftRight, 2);
            fields.SetDataSource(first, second);
            using (P003App.Show(fields))
            {
                P003App.Until(() => !fields.IsBusy && fields.ControlDataBindings.Count == 4);
                // the last object given is the current one
                Assert.Equal(("B2", "5"), (fields["code"], fields["qty"]));

                fields.SetDataPosition(0, DataStateType.Normal);
                Assert.Equal(("A1", "3", "9"), (fields["code"], fields["qty"], fields["env"]));
                Assert.True(Input<CheckBox>(fields, "enable").Checked);

                Input<TextBox>(fields, "code").Text = "A2";
                Input<TextBox>(fields, "qty").Text = "7";
                Input<CheckBox>(fields, "enable").Checked = false;
                Input<EnumTypeEditControl>(fields, "env").SetValue((int)(EnvVersion.Develop | EnvVersion.Alpha));
                fields.WriteValue();

                Assert.Same(first, fields.GetCurrentObject());
                Assert.Equal(("A2", 7, false, EnvVersion.Develop | EnvVersion.Alpha), (first.Code, first.Qty, first.Enable, first.Env));
                Assert.Equal(("B2", 5), (second.Code, second.Qty));

                first.Qty = 8;
                fields.ReadValue();
                Assert.Equal("8", fields["qty"]);
            }
        }

        /// <summary>
        /// The flag editor's value is the sum of its checked items; text that is no number clears it.
        /// </summary>
        [Fact]
        public void TheFlagEditorsValueIsTheSumOfItsCheckedItems()
        {
            var editor = new EnumTypeEditControl(typeof(EnvVersion));

            editor.SetValue((int)(EnvVersion.Develop | EnvVersion.Beta));
            Assert.Equal(10, editor.GetValue());
            Assert.Equal("10", editor.Text);

            editor.Text = "Beta";
            Assert.Equal("0", editor.Text);
        }

        /// <summary>
        /// The flag cell's editor opens on a cell whose value is text or the enum, and checks the flags of the number it holds.
        /// </summary>
        [Fact]
        public void TheFlagCellsEditorOpensOnATextValue()
        {
            var grid = new DataGridView { AllowUserToAddRows = false };
            grid.Columns.Add(new DataGridViewEnumTypeColumn(typeof(EnvVersion)));
            grid.Rows.Add("9");
            grid.Rows.Add(EnvVersion.Beta);
            using (P003App.Show(grid))
            {
                foreach (var (row, flags) in new[] { (0, 9), (1, 8) })
                {
                    var cell = (DataGridViewEnumTypeCell)grid.Rows[row].Cells[0];
                    cell.ShowEditControl(cell.Value);
                    Assert.Equal(flags, cell.GetValue());
                }
            }
        }

        /// <summary>
        /// The master/detail editor: the header in its field set, the details as the grid's rows;
        /// the current object carries the grid's rows as its details, each once.
        /// </summary>
        [Fact]
        public void TheMasterDetailObjectCarriesTheGridsRows()
        {
            var order = new P003Order { Code = "M1" };
            var lines = new[] { new P003Line { Name = "x", Qty = 1 }, new P003Line { Name = "y", Qty = 2 } };
            var editor = new MajorSubControl<P003Order, P003Line>(ReadAlignmentType.LeftRight, 2, "订单");
            editor.SetDataSource(new P003OrderLines(order, lines));
            using (P003App.Show(editor))
            {
                P003App.Until(() => editor.Controls.Find("ctr_p003_order__code", true).Length == 1);
                var grid = All(editor).OfType<ObjectDataGridView>().Single();
                Assert.Equal(new[] { "col_Name", "col_Qty" }, grid.Columns.Cast<DataGridViewColumn>().Select(c => c.Name));
                Assert.Equal(lines, editor.GetSubObjectList<P003Line>());

                var added = (P003Line)((IBindingList)grid.DataSource).AddNew();
                Input<TextBox>(editor, "code").Text = "M2";

                var current = editor.GetCurrentObject();
                Assert.Equal("M2", current.GetMajor().Code);
                Assert.Equal(new[] { lines[0], lines[1], added }, current.GetSubList());
                // asked again: still the grid's rows, not added a second time
                Assert.Equal(3, editor.GetCurrentObject().GetSubList().Length);
            }
        }
    }
}
