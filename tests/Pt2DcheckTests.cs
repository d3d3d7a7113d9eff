/*
 * These tests start Pt2Dcheck on a temporary copy of the example project through CheckApp and
 * drive it the way a user would: they press buttons by caption, edit the editor's text buffer and
 * read private fields by reflection. The edited text goes back to the engine through the
 * "Änderungen übernehmen" button, and a measurement reports its results through the view's
 * MeasureRdy event. The later tests build a bare EditorForm on its own to check highlighting,
 * formatting, typing, tips and painting. Every check that waits pumps the message loop with a time
 * limit, so a hang fails the test.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Pt2DClasses;
using Pt2Dcheck;
using Pt2dClient;
using Xunit;

namespace Tests
{
    /// <summary>Pt2Dcheck started on a copy of the example project, its editor filled.</summary>
    public sealed class CheckApp : IDisposable
    {
        /// <summary>
        /// Each CheckApp gets its own copy, so edits and result files never reach the repository.
        /// </summary>
        public readonly TestFolder Folder = new TestFolder("Pt2DClasses/example");
        public readonly MainForm Form;

        public CheckApp(string moreInstructions = "")
        {
            // The extra instructions are appended before MainForm is built, so the project loads
            // with them already in place.
            File.AppendAllText(ProjectFile("Demo.ptd"), moreInstructions);
            Form = new MainForm(Folder.Path, "Demo", "");
            Form.Show();
            // The project counts as loaded once the editor buffer contains the example's "scale"
            // line.
            Assert.True(TestFolder.PumpUntil(() => Text.Contains("scale")));
        }

        public EditorForm Editor { get { return TestFolder.Field<EditorForm>(Form, "editorForm1"); } }
        public Pt2DForm View { get { return TestFolder.Field<Pt2DForm>(Form, "pt2DForm1"); } }
        public StringBuilder Content { get { return TestFolder.Field<StringBuilder>(Editor, "content"); } }
        public string Text { get { return Content.ToString(); } }
        public string ProjectFile(string name) { return Path.Combine(Folder.Path, "Projects", "Demo", name); }

        public void Press(string caption)
        {
            // First throws when no button has this caption, so a renamed button fails the test at
            // once.
            TestFolder.Field<FlowLayoutPanel>(Form, "buttonPanel").Controls.OfType<Button>().First(b => b.Text == caption).PerformClick();
        }

        public ResultEventArgs Measure()
        {
            ResultEventArgs result = null;
            // The handler is attached before the button press so that a fast MeasureRdy is not
            // missed. It is detached afterwards so a later measurement cannot overwrite this
            // result.
            MeasureRdyEventHandler handler = (s, e) => result = e;
            View.MeasureRdy += handler;
            Press("Einzelmessung");
            Assert.True(TestFolder.PumpUntil(() => result != null));
            View.MeasureRdy -= handler;
            return result;
        }

        public void Dispose()
        {
            // Disposing every open form also removes result windows, so the next test finds
            // Application.OpenForms empty. The list is copied first because disposing forms
            // changes the collection.
            Form.Close();
            foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
                open.Dispose();
            Folder.Dispose();
        }
    }

    public class Pt2DcheckTests
    {
        [Fact]
        public void TheEditorShowsTheInstructionSetAndAnAppliedEditChangesTheEngineItems()
        {
            using (var app = new CheckApp())
            {
                // The editor text separates item lines with "\r\n" and an item's parameter lines
                // with "\r\t".
                Assert.StartsWith("Prüfschritte\r\n{\r\n    cam1 'camera'\r\t", app.Text);
                Assert.Contains("    edges 'filter:edge'\r\t        .filter : = edge\r\t", app.Text);
                Assert.Contains("    scale = 0.5\r\n    //width and height of the part\r\n", app.Text);
                Assert.Contains("    width 'result'\r\t        .value : = 12.5\r\t        .colour : = 2\r\t        .comment : = mm\r\n", app.Text);
                Assert.EndsWith("}\r\n\r\nUnterprogramme\r\n{\r\n}\r\n\r\n", app.Text);

                // The example's height value of 7.25 becomes 8 and scale becomes 0.75. The third
                // and fourth replacements insert a depth result and then remove the brace and
                // blank line before it, so depth becomes the last entry inside the Prüfschritte
                // block.
                string edited = app.Text.Replace("scale = 0.5", "scale = 0.75").Replace(".value : = 7.25", ".value : = 8")
                    .Replace("Unterprogramme", "    depth 'result'\r\n}\r\n\r\nUnterprogramme").Replace("}\r\n\r\n    depth", "    depth");
                app.Content.Clear().Append(edited);
                app.Press("Änderungen übernehmen");

                var parameters = TestFolder.Field<ParamAccess.PtRcParamControl>(app.Form, "paramControl");
                parameters.SelectItem("scale");
                Assert.Equal("0.75", parameters.GetValueString(2));
                // The comment line of the instruction set becomes an engine item of comment type
                // named C_000.
                Assert.Equal(PtNodeTyp.PT_NODE_COMMENT, app.View.RunControl.GetTypOfItem("C_000"));
                ResultEventArgs r = app.Measure();
                Assert.Equal(new[] { "width", "height", "depth" }, r.ResultItems.Select(i => i.Name));
                // Height reports the edited 8 as "8.000". Depth has no value line and reports
                // "0.000".
                Assert.Equal(new[] { "12.500", "8.000", "0.000" }, r.ResultItems.Select(i => i.Text));
                Assert.Equal(12, r.ResultItems[1].GetParam(0));
            }
        }

        [Fact]
        public void AFaultyLineStopsTheScanAndIsScrolledIntoView()
        {
            // Sixty result items, r0 to r59, are appended to the instruction file, which pushes
            // r50 far below the visible area.
            string results = string.Concat(Enumerable.Range(0, 60).Select(i => "item result r" + i + " PtTopInstructions\n"));
            using (var app = new CheckApp(results))
            {
                Assert.Equal(0, app.Editor.AutoScrollPosition.Y);
                // Renaming r50's value parameter makes that parameter line faulty.
                string faulty = app.Text.Replace("    r50 'result'\r\t        .value :", "    r50 'result'\r\t        .missing :");
                app.Content.Clear().Append(faulty);
                app.Press("Änderungen übernehmen");
                // The scan applies r50's header line, so r50 exists, but it stops at the faulty
                // line, so r51 is never created.
                Assert.Equal(PtNodeTyp.PT_NODE_RESULT, app.View.RunControl.GetTypOfItem("r50"));
                Assert.Equal(PtNodeTyp.PT_NODE_NONE, app.View.RunControl.GetTypOfItem("r51"));
                // entries: 2 opening lines, camera and filter with 2 parameters each, scale, the
                // comment, width, height and r0 to r49 with 3 parameters each, then r50's header
                Assert.Equal(2 + 3 + 3 + 2 + 4 + 4 + 50 * 4 + 1, TestFolder.Field<int>(app.Editor, "lineWithError"));
                // A negative Y means the editor has scrolled down to show the faulty line.
                Assert.True(app.Editor.AutoScrollPosition.Y < 0);
            }
        }

        [Fact]
        public void ALineWithoutANameBeforeItsEqualSignIsAFaultyLine()
        {
            using (var app = new CheckApp())
            {
                string faulty = app.Text.Replace("scale = 0.5", "scale = 0.5\r\n    = 5");
                app.Content.Clear().Append(faulty);
                app.Press("Änderungen übernehmen");
                Assert.Equal(9, TestFolder.Field<int>(app.Editor, "lineWithError"));
                // Items before the faulty line are applied and items after it are not, so scale
                // exists and width does not.
                Assert.Equal(PtNodeTyp.PT_NODE_RELATION, app.View.RunControl.GetTypOfItem("scale"));
                Assert.Equal(PtNodeTyp.PT_NODE_NONE, app.View.RunControl.GetTypOfItem("width"));
            }
        }

        [Fact]
        public void AParameterChangeRefusesTextThatIsNoNumber()
        {
            using (var app = new CheckApp())
            {
                var parameters = TestFolder.Field<ParamAccess.PtRcParamControl>(app.Form, "paramControl");
                new ChangeParameterInRuntime().ChangeParameter(parameters, "width", "value :", "abc", false);
                // The rejected text leaves width at its loaded 12.5.
                Assert.Equal("12.500", app.Measure().ResultItems[0].Text);
            }
        }

        [Fact]
        public void EachMeasurementShowsInTheResultWindowWhoseMessageClosesIt()
        {
            using (var app = new CheckApp())
            {
                app.Measure();
                app.Measure();
                // Two measurements share one result window, and Single fails if a second window
                // was opened.
                ResultWin window = Application.OpenForms.OfType<ResultWin>().Single();
                Assert.Equal("Result_Demo.ptd", window.Text);
                // After two measurements the three status labels read 2, 2 and 100%.
                Assert.Equal(new[] { "2", "2", "100%" }, new[] { 1, 2, 3 }.Select(i => TestFolder.Field<ToolStripStatusLabel>(window, "toolStripStatusLabel" + i).Text));
                TestFolder.Field<ToolStripSplitButton>(window, "toolStripSplitButton1").PerformButtonClick();
                // The split button writes Result_Demo.ptd.ptf into the project folder, and the
                // test checks only its size, 16 bytes.
                Assert.Equal(16, new FileInfo(app.ProjectFile("Result_Demo.ptd.ptf")).Length);

                // The close message is queued through a run control of its own, which is released
                // at once, and it still closes the window that belongs to the form's run control.
                IntPtr rc = StandIn._ICreateRunControl();
                StandIn.PtStandIn_QueueMessage(rc, (int)PtMsgTyp.PT_MSG_CLOSE_ALL_RES_WIN, 0, null);
                StandIn.ReleaseRunControl(rc);
                Assert.True(TestFolder.PumpUntil(() => window.IsDisposed));
            }
        }

        [Fact]
        public void AVariableChangeStepSetsTheParameterThatTheNextMeasurementReports()
        {
            using (var app = new CheckApp())
            {
                // Width starts at 12.5, so one "+" gives 13 and two "-" presses give 12, a step of
                // 0.5.
                app.Press("+");
                Assert.Equal("13.000", app.Measure().ResultItems[0].Text);
                app.Press("-");
                app.Press("-");
                Assert.Equal("12.000", app.Measure().ResultItems[0].Text);
                // The trailing "/" is added because the constructor is given the project folder
                // with its separator.
                Assert.Equal(12.0, new PersistVarChangeEventInfo(Path.Combine(app.Folder.Path, "Projects", "Demo") + "/").vceInfo.current);
            }
        }

        [Fact]
        public void I18NLooksUpCaptionsAndIdentifiersBothWays()
        {
            var i18n = new I18N();
            Assert.Equal("save", i18n.GetI18Text("sichernToolStripMenuItem", PtLanguageCode.LCODE_EN));
            Assert.Equal("Sichern", i18n.GetI18Text("sichernToolStripMenuItem", PtLanguageCode.LCODE_DE));
            Assert.Equal("sichernToolStripMenuItem", i18n.GetI18NameID("save", PtLanguageCode.LCODE_EN));
            Assert.Equal("PtTopInstructions", i18n.GetI18NameID("Prüfschritte", PtLanguageCode.LCODE_DE));
            // An unknown caption comes back unchanged from GetI18NameID, while an unknown
            // identifier gives an empty string from GetI18Text.
            Assert.Equal("no caption", i18n.GetI18NameID("no caption", PtLanguageCode.LCODE_FR));
            Assert.Equal("", i18n.GetI18Text("unknown", PtLanguageCode.LCODE_ES));
        }

        [Fact]
        public void KeywordsAreColouredOutsideQuotesOnly()
        {
            using (var editor = new EditorForm())
            {
                var line = new StringBuilder("x = \"Abs\" + Abs(1)\r");
                TestFolder.Call(editor, "HeighlightIt", line, new[] { "Abs", "Max" }, "@02", false, false);
                // "Abs" inside quotes stays plain, and the call outside them is wrapped in the
                // colour code "@02" and the reset code "@00".
                Assert.Equal("x = \"Abs\" + @02Abs@00(1)\r", line.ToString());
            }
        }

        [Fact]
        public void FormattingTwiceKeepsTheText()
        {
            using (var editor = new EditorForm())
            {
                var content = TestFolder.Field<StringBuilder>(editor, "content");
                content.Append("F\n{\n.a = 1\n}\n");
                TestFolder.Call(editor, "FormatText");
                // A "\n" becomes "\r\n" and a line inside braces gets eight spaces, and the second
                // run shows that formatting an already formatted text changes nothing.
                Assert.Equal("F\r\n{\r\n        .a = 1\r\n}\r\n", content.ToString());
                TestFolder.Call(editor, "FormatText");
                Assert.Equal("F\r\n{\r\n        .a = 1\r\n}\r\n", content.ToString());
            }
        }

        /// <summary>
        /// Each character goes through the editor's OnKeyPress, as a keystroke would.
        /// </summary>
        static void Type(EditorForm editor, string keys)
        {
            foreach (char key in keys)
                TestFolder.Call(editor, "OnKeyPress", new KeyPressEventArgs(key));
        }

        static void PlaceCursor(EditorForm editor, int x, int y)
        {
            object cursor = TestFolder.Field<object>(editor, "tCursor");
            cursor.GetType().GetField("textPosition").SetValue(cursor, new Point(x, y));
        }

        [Fact]
        public void AClosingBraceOutdentsItsLineAndTheCursorStaysBehindIt()
        {
            using (var editor = new EditorForm())
            {
                TestFolder.Field<StringBuilder>(editor, "content").Append("F\r\n{\r\n    a\r\n    \r\n");
                PlaceCursor(editor, 4, 3);
                // The brace on a blank indented line moves to column 0, and the following "x"
                // lands right after it.
                Type(editor, "}x");
                Assert.Equal("F\r\n{\r\n    a\r\n}x\r\n", TestFolder.Field<StringBuilder>(editor, "content").ToString());
            }
        }

        [Fact]
        public void WithoutATipFileTheEditorPaintsAndItsEmptyListTakesADoubleClick()
        {
            using (var folder = new TestFolder())
            using (var editor = new EditorForm())
            using (var bitmap = new Bitmap(200, 200))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                // The folder is empty, so the editor has no tip file to read.
                editor.SetLanguage(PtScriptLanguageCode.LCODE_DE, PtLanguageCode.LCODE_DE, folder.Path);
                TestFolder.Field<StringBuilder>(editor, "content").Append("x = \r\n");
                TestFolder.Call(editor, "OnPaint", new PaintEventArgs(graphics, new Rectangle(0, 0, 200, 200)));
                PlaceCursor(editor, 4, 0);
                Type(editor, "A");
                var list = TestFolder.Field<ListBox>(editor, "listBox");
                Assert.Empty(list.Items);
                // With an empty list, the select handler leaves the typed "A" as it is.
                editor.ListBoxSelectEvent(list, null);
                Assert.Equal("x = A\r\n", TestFolder.Field<StringBuilder>(editor, "content").ToString());
            }
        }

        [Fact]
        public void TheTipOfAFunctionSkipsTipEntriesWithoutADollar()
        {
            using (var folder = new TestFolder())
            using (var editor = new EditorForm())
            {
                // The first entry has no "$" and is skipped. "#Abs$absolute value~" names Abs with
                // its description, and the line after it is shown with that description.
                File.WriteAllText(Path.Combine(folder.Path, "functips_de_de.txt"), "#no function\n#Abs$absolute value~\nx=Abs(y);the size of y\n");
                editor.SetLanguage(PtScriptLanguageCode.LCODE_DE, PtLanguageCode.LCODE_DE, folder.Path);
                TestFolder.Field<StringBuilder>(editor, "content").Append("x = \r\n");
                PlaceCursor(editor, 4, 0);
                Type(editor, "A");
                Assert.Equal("Abs", TestFolder.Field<ListBox>(editor, "listBox").SelectedItem);
                // The tip box is checked only after two timer ticks.
                editor.ListBoxTipTimer(null, null);
                editor.ListBoxTipTimer(null, null);
                Assert.StartsWith("absolute value\r\nx=Abs(y);the size of y", TestFolder.Field<TextBox>(editor, "toolTipBox").Text);
            }
        }

        [Fact]
        public void PaintingEndsWhenTheFaultyLineLiesPastTheText()
        {
            using (var editor = new EditorForm())
            using (var bitmap = new Bitmap(200, 200))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                editor.SetLanguage(PtScriptLanguageCode.LCODE_DE, PtLanguageCode.LCODE_DE, Path.GetDirectoryName(typeof(EditorForm).Assembly.Location));
                TestFolder.Field<StringBuilder>(editor, "content").Append("a\r\nb\r\n");
                editor.GetType().GetField("lineWithError", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(editor, 5);
                Exception failure = null;
                // Painting runs on a background thread so that an endless loop fails the
                // five-second Join instead of blocking the test run.
                var paint = new Thread(() =>
                {
                    try { TestFolder.Call(editor, "OnPaint", new PaintEventArgs(graphics, new Rectangle(0, 0, 200, 200))); }
                    catch (Exception e) { failure = e; }
                }) { IsBackground = true };
                paint.Start();
                Assert.True(paint.Join(5000));
                Assert.Null(failure);
            }
        }
    }
}
