/*
 * Runs PtDatatablePatcher.Form1 on an example folder by setting its controls by name and clicking
 * button1, then checks the tables with DatabaseXML. The current directory is switched to the
 * folder while the form lives and restored in finally, since the form lists its projects from
 * there. comboBox1 picks the project, textBox1 names the excluded tables separated by semicolons,
 * and richTextBox1 holds one command per line.
 */
using System;
using System.IO;
using System.Windows.Forms;
using DatabaseRW;
using Xunit;

namespace Tests
{
    public class PatcherTests
    {
        [Fact]
        public void ExecuteAppliesTheFourCommandsToEveryTableNotExcluded()
        {
            using (var folder = new TestFolder("PtDatatablePatcher/example"))
            {
                string cwd = Environment.CurrentDirectory;
                Environment.CurrentDirectory = folder.Path;
                try
                {
                    using (var form = new PtDatatablePatcher.Form1())
                    {
                        form.Show();
                        var combo = (ComboBox)form.Controls["comboBox1"];
                        // ArrayList copies the combo items so they compare as an array; only Demo
                        // is listed.
                        Assert.Equal(new object[] { "Demo" }, new System.Collections.ArrayList(combo.Items).ToArray());
                        combo.SelectedIndex = 0;
                        form.Controls["textBox1"].Text = "user;tools";
                        // Traced on width, height: ADD last appends, ADD first before=width puts
                        // first ahead of width, DELETE height removes height, and SET changes
                        // width's Text and Count, leaving first, width, last.
                        form.Controls["richTextBox1"].Text = "ADD last\nADD first before=width\nDELETE height\nSET width Text=cm Count=7";
                        ((Button)form.Controls["button1"]).PerformClick();
                    }
                }
                finally { Environment.CurrentDirectory = cwd; }

                var db = new DatabaseXML();
                string limits = Path.Combine(folder.Path, "Projects/Demo/Database/limits");
                Assert.Equal(new[] { "first", "width", "last" }, db.GetRecordNames(limits));
                string text = "";
                int count = 0;
                Assert.True(db.GetString(limits + ".width.Text", ref text));
                Assert.Equal("cm", text);
                Assert.True(db.GetInteger(limits + ".width.Count", ref count));
                Assert.Equal(7, count);
                // the excluded table is spared
                Assert.Equal(new[] { "drill", "mill" }, db.GetRecordNames(Path.Combine(folder.Path, "Projects/Demo/Database/tools")));
            }
        }

        [Fact]
        public void ExecuteWaitsForAProjectTakesADotInItsNameAndAPairWithoutAValue()
        {
            using (var folder = new TestFolder("PtDatatablePatcher/example"))
            {
                // Renaming the project to Demo.v2 puts a dot in the name, which must stay part of
                // the project path.
                Directory.Move(Path.Combine(folder.Path, "Projects/Demo"), Path.Combine(folder.Path, "Projects/Demo.v2"));
                string cwd = Environment.CurrentDirectory;
                Environment.CurrentDirectory = folder.Path;
                try
                {
                    using (var form = new PtDatatablePatcher.Form1())
                    {
                        form.Show();
                        // "Text=" gives an empty string and the bare "Count" is accepted; the test
                        // reads back "" and 3.
                        form.Controls["richTextBox1"].Text = "DELETE height\nSET width Text= Count";
                        ((Button)form.Controls["button1"]).PerformClick();   // no project picked yet
                        ((ComboBox)form.Controls["comboBox1"]).SelectedIndex = 0;
                        ((Button)form.Controls["button1"]).PerformClick();
                    }
                }
                finally { Environment.CurrentDirectory = cwd; }

                var db = new DatabaseXML();
                string limits = Path.Combine(folder.Path, "Projects/Demo.v2/Database/limits");
                // The click made before a project was picked did nothing, and the second click ran
                // the commands, leaving only width.
                Assert.Equal(new[] { "width" }, db.GetRecordNames(limits));
                string text = null;
                int count = 0;
                Assert.True(db.GetString(limits + ".width.Text", ref text));
                Assert.Equal("", text);
                Assert.True(db.GetInteger(limits + ".width.Count", ref count));
                Assert.Equal(3, count);
            }
        }
    }
}
