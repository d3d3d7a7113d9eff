/*
 * Drives PtParameterForm, a dialog built as rows of labels and inputs from a parameter table, over
 * two sources. PtRcParamControl works on the items of a running engine hosted by EngineHost, and
 * PtParamControl works on a settings table in a TestFolder. Tests open the dialog for an item,
 * edit inputs found by label, press Ok or Cancel, and read the table back with SelectItem followed
 * by a getter at IndexFromLabel. SelectItem must come before each read, because it reloads the
 * table and discards pending changes.
 */
using System.Linq;
using System.Windows.Forms;
using ParamAccess;
using ParameterClientForm;
using Xunit;

namespace Tests
{
    public class ParameterFormTests
    {
        /// <summary>The input that the dialog placed after the label with this text.</summary>
        static Control Input(Form form, string label)
        {
            // Check boxes carry their label as their own Text, so they match first; other inputs
            // are the control after the Label with that text. If neither exists, FindIndex gives
            // -1 and the first control is returned, not null.
            var controls = form.Controls.Cast<Control>().ToList();
            Control found = controls.FirstOrDefault(c => c.Text == label && !(c is Label));
            return found ?? controls[controls.FindIndex(c => c is Label && c.Text == label) + 1];
        }

        static void Press(Form form, string button)
        {
            ((Button)form.Controls.Cast<Control>().First(c => c is Button && c.Text == button)).PerformClick();
        }

        /// <summary>
        /// The item is reselected so the value comes from the stored table and not from a loaded
        /// copy.
        /// </summary>
        static double Value(PtRcParamControl parameters, string item, string label)
        {
            parameters.SelectItem(item);
            return parameters.GetValueDouble(parameters.IndexFromLabel(label));
        }

        [Fact]
        public void OkWritesTheChangedValuesBackAndTheNextMeasurementReportsThem()
        {
            using (var host = new EngineHost())
            using (var parameters = new PtRcParamControl())
            using (var form = new PtParameterForm())
            {
                // Opening width fills value, colour and comment from that item's table; the stored
                // colour 2 shows as its name green.
                form.OpenParameterForm(parameters, "width");
                Assert.True(form.Visible);
                Assert.Equal("width", form.Text);
                Assert.Equal("12.5", Input(form, "value :").Text);
                Assert.Equal("green", Input(form, "colour :").Text);
                Assert.Equal("mm", Input(form, "comment :").Text);
                Input(form, "value :").Text = "20.25";
                ((ComboBox)Input(form, "colour :")).SelectedIndex = 3;
                // Ok writes value 20.25 and colour index 3, red in the list black, blue, green,
                // red. The next measurement reports 12 for that colour in GetParam(0).
                Press(form, "Ok");
                Assert.False(form.Visible);
                Assert.Equal(20.25, Value(parameters, "width", "value :"));
                // The next measurement reports the written value with three decimals, 20.250.
                var width = host.Measure().ResultItems[0];
                Assert.Equal("20.250", width.Text);
                Assert.Equal(12, width.GetParam(0));
            }
        }

        [Fact]
        public void OkWithNoEnumEntrySelectedKeepsThatValueAndWritesTheOthers()
        {
            using (new EngineHost())
            using (var parameters = new PtRcParamControl())
            using (var form = new PtParameterForm())
            {
                form.OpenParameterForm(parameters, "width");
                ((ComboBox)Input(form, "colour :")).SelectedIndex = -1;
                Input(form, "value :").Text = "20.25";
                // With no entry selected the colour keeps its stored 2, while the value is still
                // written.
                Press(form, "Ok");
                Assert.Equal(20.25, Value(parameters, "width", "value :"));
                Assert.Equal(2, parameters.GetValueInt(parameters.IndexFromLabel("colour :")));
            }
        }

        [Fact]
        public void CancelChangesNothing()
        {
            using (new EngineHost())
            using (var parameters = new PtRcParamControl())
            using (var form = new PtParameterForm())
            {
                form.OpenParameterForm(parameters, "width");
                Input(form, "value :").Text = "99";
                // Cancel closes the dialog and the stored 12.5 remains.
                Press(form, "Cancel");
                Assert.False(form.Visible);
                Assert.Equal(12.5, Value(parameters, "width", "value :"));
            }
        }

        [Fact]
        public void AValueOutOfItsRangeIsNotWritten()
        {
            using (new EngineHost())
            using (var parameters = new PtRcParamControl())
            using (var form = new PtParameterForm())
            {
                form.OpenParameterForm(parameters, "edges");
                // The control after the size input shows its range, 1...15.
                Assert.Equal("1...15", form.Controls[form.Controls.IndexOf(Input(form, "size :")) + 1].Text);
                Input(form, "size :").Text = "16";
                Input(form, "threshold :").Text = "50";
                // 16 lies outside 1...15, so size keeps its 3, while threshold is within range and
                // is written as 50.
                Press(form, "Ok");
                parameters.SelectItem("edges");
                Assert.Equal(3, parameters.GetValueInt(parameters.IndexFromLabel("size :")));
                Assert.Equal(50, parameters.GetValueDouble(parameters.IndexFromLabel("threshold :")));
            }
        }

        [Fact]
        public void ACheckBoxEnablesTheRowsThatDependOnIt()
        {
            using (new EngineHost())
            using (var parameters = new PtRcParamControl())
            using (var form = new PtParameterForm())
            {
                form.OpenParameterForm(parameters, "edges");
                var check = (CheckBox)Input(form, "use threshold");
                Assert.True(Input(form, "threshold :").Enabled);
                // Unchecking disables the rows tied to the box, threshold and size, but not
                // filter; checking enables them again.
                check.Checked = false;
                Assert.False(Input(form, "threshold :").Enabled);
                Assert.False(Input(form, "size :").Enabled);
                Assert.True(Input(form, "filter :").Enabled);
                check.Checked = true;
                Assert.True(Input(form, "size :").Enabled);
            }
        }

        [Fact]
        public void AResultBoxShowsTheEngineValueOfItsTerm()
        {
            using (var host = new EngineHost())
            using (var parameters = new PtRcParamControl())
            using (var form = new PtParameterForm())
            {
                // The result box sits two controls after the expression input and shows the
                // engine's value of the term, updating as the term changes: the opening term gives
                // 0.5, and "gain" gives the 4 set here.
                host.View.RunControl.SetVariable("gain", 4);
                form.OpenParameterForm(parameters, "scale");
                Assert.Equal("variable :scale", form.Controls[0].Text);
                var term = Input(form, "expression :");
                var result = (TextBox)form.Controls[form.Controls.IndexOf(term) + 2];
                Assert.Equal("0.5", result.Text);
                term.Text = "gain";
                Assert.Equal("4", result.Text);
            }
        }

        [Fact]
        public void PtRcParamControlReadsAndWritesTheTablesOfTheEngineItems()
        {
            using (new EngineHost())
            using (var parameters = new PtRcParamControl())
            {
                Assert.True(parameters.SelectItem("height"));
                // height has four rows; index 4 is past the end and reports CT_NONE.
                Assert.Equal(4, parameters.MaxTableItems);
                Assert.Equal(-1, parameters.IndexFromLabel("missing :"));
                PtParamScreenInfo colour = parameters.GetScreenInfo(1);
                Assert.Equal(PtParamTableType.PtIoEnumCombo, colour.type);
                Assert.Equal("black=0,blue=1,green=2,red=C", colour.stringList);
                Assert.Equal(PtParamTableType.CT_NONE, parameters.GetScreenInfo(4).type);
                Assert.Equal(7.25, parameters.GetValueDouble(0));
                Assert.Equal(12, parameters.GetValueInt(1));
                Assert.Equal("mm", parameters.GetValueString(3));
                // The too-long string is not stored, and the field keeps mm.
                parameters.SetValueString(3, new string('x', 64));   // too long for its 64-byte field
                Assert.Equal("mm", parameters.GetValueString(3));
                parameters.SetValueDouble(0, 8.5);
                // Reselecting reloads from the engine and drops the pending 8.5.
                parameters.SelectItem("height");
                Assert.Equal(7.25, parameters.GetValueDouble(0));   // not written back without Update
                parameters.SetValueDouble(0, 8.5);
                parameters.SetValueString(3, "cm");
                // Update writes both pending values, and reselecting proves they were stored.
                parameters.Update(false, PtRcDataSetFlag.PtRcDataSetNormal);
                parameters.SelectItem("height");
                Assert.Equal(8.5, parameters.GetValueDouble(0));
                Assert.Equal("cm", parameters.GetValueString(3));
                // An unknown item leaves an empty table, so MaxTableItems is 0.
                parameters.SelectItem("unknown");
                Assert.Equal(0, parameters.MaxTableItems);
                // the table goes with the libraries
                parameters.SelectItem("height");
                // FreeLibraries also drops the selected table, so the getters answer as for an
                // empty one.
                parameters.FreeLibraries();
                Assert.Equal(0, parameters.MaxTableItems);
                Assert.Equal(PtParamTableType.CT_NONE, parameters.GetScreenInfo(0).type);
            }
        }

        [Fact]
        public void TheDialogWorksOnASettingsTableThroughPtParamControl()
        {
            using (var folder = new TestFolder())
            using (var settings = new PtParamControl(folder.Path, 0))
            using (var form = new PtParameterForm())
            {
                form.OpenParameterForm(settings, "general");
                // The title here is general settings, not the item name as with engine items.
                Assert.Equal("general settings", form.Text);
                Assert.Equal("1000", Input(form, "timeout :").Text);
                // log folder starts disabled while log results is unchecked.
                Assert.False(Input(form, "log folder :").Enabled);
                Input(form, "station :").Text = "station 2";
                Input(form, "timeout :").Text = "20000";
                ((CheckBox)Input(form, "log results")).Checked = true;
                // 20000 is not written, so timeout keeps 1000 at index 2, while station and the
                // checked box, stored as 1, are written.
                Press(form, "Ok");
                Assert.True(settings.SelectItem("general"));
                Assert.Equal("station 2", settings.GetValueString(1));
                Assert.Equal(1000, settings.GetValueInt(2));
                Assert.Equal(1, settings.GetValueInt(3));
                // An unknown item makes SelectItem return false and empties the table.
                Assert.False(settings.SelectItem("other"));
                Assert.Equal(0, settings.MaxTableItems);
            }
        }
    }
}
