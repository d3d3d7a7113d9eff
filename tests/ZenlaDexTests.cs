/*
 * These tests start the ZenlaDex operator screen from a temporary copy of its example work folder
 * through OperatorScreen and check how it starts, lays out and fills its three stations. They also
 * check its login, its single measurement on a right click and its shutdown. OperatorScreen writes
 * persistInfo.xml, sets the licence type through StandIn, shows the form and waits until the
 * form's startup timer stops. The tests then read private fields and result boxes by reflection,
 * or drive the stations through their run controls and queued messages.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Pt2DClasses;
using Pt2dClient;
using Surf1280x1024;
using Xunit;

namespace Tests
{
    /// <summary>The operator screen started from a copy of the example work folder, laid out and ready.</summary>
    public sealed class OperatorScreen : IDisposable
    {
        public readonly TestFolder Folder = new TestFolder("ZenlaDex/example");
        public readonly ZenlaDex.Form1 Form = new ZenlaDex.Form1();
        public readonly List<string> Started = new List<string>();

        public OperatorScreen(string licenceType = "TE", string project3 = null)
        {
            // The project_3 element is written only when a value is given, and an empty value
            // gives an empty element.
            File.WriteAllText(Path.Combine(Folder.Path, "persistInfo.xml"), "<PersistInfo><workPath>" + Path.Combine(Folder.Path, "work") + "</workPath>"
                + (project3 == null ? "" : "<project_3>" + project3 + "</project_3>") + "</PersistInfo>");
            for (int i = 1; i <= 3; i++)
            {
                // The name is copied inside the loop so each handler records its own station.
                string name = "pt2DForm" + i;
                View(i).AfterInitRuntime += (s, e) => Started.Add(name);
            }
            StandIn.PtStandIn_SetLicenceType(licenceType);
            string cwd = Environment.CurrentDirectory;
            // The form is shown with the copied folder as current directory, and the previous
            // directory is restored right after.
            Environment.CurrentDirectory = Folder.Path;
            Form.Show();
            Environment.CurrentDirectory = cwd;
            // The startup timer is shortened to 50 ms, and the screen counts as ready once the
            // form has disabled it, with a limit of 10 seconds.
            var timer = Field<Timer>("timer1");
            timer.Interval = 50;
            Assert.True(TestFolder.PumpUntil(() => !timer.Enabled, 10000));
        }

        public T Field<T>(string name)
        {
            return TestFolder.Field<T>(Form, name);
        }

        public Pt2DForm View(int station) { return Field<Pt2DForm>("pt2DForm" + station); }
        public Panel Panel(int station) { return Field<Panel>("panel" + station); }
        public Button StopButton { get { return Field<Button>("button1"); } }

        public TextBox ResultBox(int station, string name)
        {
            Control[] found = Panel(station).Controls.Find("textBox_" + name, false);
            // Only direct children of the panel are searched, and null means the station shows no
            // such result.
            return found.Length > 0 ? (TextBox)found[0] : null;
        }

        public void Dispose()
        {
            // The form is closed only when a test has not already disposed it, for example through
            // the stop button.
            if (!Form.IsDisposed)
                Form.Close();
            Form.Dispose();
            // The licence type is reset to "TE" so the next test starts from the default.
            StandIn.PtStandIn_SetLicenceType("TE");
            Folder.Dispose();
        }
    }

    public class ZenlaDexTests
    {
        [Fact]
        public void TheStationsStartInOrderAndTheirResultsShowInColouredBoxes()
        {
            using (var screen = new OperatorScreen())
            {
                Assert.Equal(new[] { "pt2DForm1", "pt2DForm2", "pt2DForm3" }, screen.Started);
                Assert.Equal(0, screen.StopButton.ImageIndex);
                Assert.Equal(new Size(648, 312), screen.View(1).Size);
                // Panel 1 starts 17 pixels right of view 1 and ends 13 pixels before the form's
                // width. Panel 2 ends where view 1 ends, and panel 3 ends 13 pixels before the
                // form's width.
                Assert.Equal(screen.View(1).Right + 17, screen.Panel(1).Left);
                Assert.Equal(screen.Form.Width - 13, screen.Panel(1).Right);
                Assert.Equal(screen.View(1).Right, screen.Panel(2).Right);
                Assert.Equal(screen.Form.Width - 13, screen.Panel(3).Right);

                screen.View(1).RunControl.SingleMeasurement();
                screen.View(2).RunControl.SingleMeasurement();
                Assert.True(TestFolder.PumpUntil(() => screen.ResultBox(1, "angle") != null && screen.ResultBox(2, "diameter") != null));
                Assert.Equal("102.400", screen.ResultBox(1, "posX").Text);
                Assert.Equal(Color.Green, screen.ResultBox(1, "posX").ForeColor);
                Assert.Equal(Color.Red, screen.ResultBox(1, "angle").ForeColor);
                Assert.Equal(Color.Blue, screen.ResultBox(2, "diameter").ForeColor);
                Assert.Equal("angle [deg]", screen.Panel(1).Controls.Find("label_angle", false)[0].Text);
                // Station 3 shows no pitch box.
                Assert.Null(screen.ResultBox(3, "pitch"));
            }
        }

        static void Login(OperatorScreen screen, string user, string password)
        {
            // The timer is started before the double click and polls every 20 ms for the password
            // dialog, since the dialog may hold its own message loop until the tick fills it and
            // clicks OK.
            using (var timer = new Timer { Interval = 20 })
            {
                timer.Tick += (s, e) =>
                {
                    PW_Dialog dialog = Application.OpenForms.OfType<PW_Dialog>().FirstOrDefault();
                    if (dialog == null) return;
                    timer.Stop();
                    dialog.Controls["textBox1"].Text = user;
                    dialog.Controls["textBox2"].Text = password;
                    ((Button)dialog.Controls["button1"]).PerformClick();
                };
                timer.Start();
                TestFolder.Call(screen.Field<PictureBox>("pictureBox1"), "OnDoubleClick", EventArgs.Empty);
            }
        }

        [Fact]
        public void TheLoginSetsAdminForTheAdminUserOnly()
        {
            using (var screen = new OperatorScreen(project3: ""))
            {
                Login(screen, "op", "1234");
                Assert.Equal(0, screen.StopButton.ImageIndex);
                Assert.False(screen.Field<bool>("isAdmin"));
                Assert.True(screen.Form.TopMost);
                Login(screen, "admin", "secret");
                Assert.Equal(1, screen.StopButton.ImageIndex);
                Assert.True(screen.Field<bool>("isAdmin"));
                Assert.False(screen.Form.TopMost);
                // A wrong password and an unknown user both leave the admin state as it was.
                Login(screen, "op", "wrong");
                Login(screen, "nobody", "1234");
                Assert.Equal(1, screen.StopButton.ImageIndex);
                Assert.True(screen.Field<bool>("isAdmin"));
            }
        }

        [Fact]
        public void ARightClickTakesOneMeasurementAndReturnsToContinuousMode()
        {
            using (var screen = new OperatorScreen("FULL", ""))
            {
                var modes = new List<int>();
                screen.View(1).ApplicationInfo += (s, e) => { if (e.Typ == PtMsgTyp.PT_MSG_APPL_MODE) modes.Add(e.Parameter); };
                // The right click is sent with the FULL licence, which the constructor has set.
                TestFolder.Call(screen.View(1), "OnClick", new MouseEventArgs(MouseButtons.Right, 1, 10, 10, 0));
                Assert.True(TestFolder.PumpUntil(() => modes.Count == 3));
                // Three mode messages arrive, 0, 0 and 2, and 2 is the last mode reported.
                Assert.Equal(new[] { 0, 0, 2 }, modes);
                Assert.Equal("102.400", screen.ResultBox(1, "posX").Text);
                Assert.Equal(ZenlaDex.NextAction.None, screen.Field<ZenlaDex.NextAction>("nextAction_1"));
            }
        }

        [Fact]
        public void AnEmptyThirdProjectGivesTwoStations()
        {
            using (var screen = new OperatorScreen(project3: ""))
            {
                Assert.Equal(new[] { "pt2DForm1", "pt2DForm2" }, screen.Started);
                Assert.False(screen.View(3).Visible);
                Assert.False(screen.Panel(3).Visible);
                Assert.Equal(screen.Form.Width - 13, screen.Panel(2).Right);
                // The third station's run control was never started, so reading it throws.
                Assert.Throws<Exception>(() => screen.View(3).RunControl);
            }
        }

        [Fact]
        public void TheStopButtonAndAQuitMessageCloseTheScreenAndStopEveryStation()
        {
            using (var screen = new OperatorScreen(project3: ""))
            {
                // The click disposes the form at once, and reading the run control of either
                // station throws afterwards.
                screen.StopButton.PerformClick();
                Assert.True(screen.Form.IsDisposed);
                Assert.Throws<Exception>(() => screen.View(1).RunControl);
                Assert.Throws<Exception>(() => screen.View(2).RunControl);
            }
            using (var screen = new OperatorScreen(project3: ""))
            {
                // The quit message is queued through a run control created only for this purpose,
                // and it still closes the screen and stops station 2.
                IntPtr station1 = StandIn._ICreateRunControl();
                StandIn.PtStandIn_QueueMessage(station1, (int)PtMsgTyp.PT_MSG_APPL_QUIT, 0, null);
                StandIn.ReleaseRunControl(station1);
                Assert.True(TestFolder.PumpUntil(() => screen.Form.IsDisposed));
                Assert.Throws<Exception>(() => screen.View(2).RunControl);
            }
        }
    }
}
