/*
 * Hosts up to three Pt2DForm image stations on one borderless screen and shows each station's
 * measurement results beside it. A one-second timer starts the stations one after another. Before
 * starting the next station, it waits for the previous station's after-init callback. It then
 * sizes the stations and their result panels from settings loaded through PersistApplInfo. Each
 * station has its own set of handlers: result events build or update name/value rows in its panel,
 * and application messages change the window state or drive a short right-click sequence that
 * takes one measurement. A double-click on the banner checks a user and password against the XML
 * database in station 1's project folder.
 */
using System;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Pt2DClasses;
using DatabaseRW;

namespace ZenlaDex
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Set by the banner login and kept at its previous value when a login does not get past
        /// the password check.
        /// </summary>
        private bool isAdmin = false;
        /// <summary>
        /// Reader for the XML database that holds the user entries; its keys are path-like strings
        /// that start with dataPath.
        /// </summary>
        private DatabaseXML database = new DatabaseXML();
        /// <summary>
        /// Database folder of station 1's project, set in Start1. It is empty until then, so a
        /// login before Start1 looks up keys without a folder prefix.
        /// </summary>
        private String dataPath = "";
        /// <summary>
        /// Width in pixels of each result label; also part of the column stride in the result
        /// layout.
        /// </summary>
        const int generalLabelSize = 200;
        /// <summary>
        /// Per-station state of the right-click sequence; while it is None, setup-mode messages
        /// leave the station alone.
        /// </summary>
        NextAction nextAction_1 = NextAction.None;
        NextAction nextAction_2 = NextAction.None;
        NextAction nextAction_3 = NextAction.None;
        /// <summary>
        /// One font shared by every result label and text box in all three panels.
        /// </summary>
        Font font = new Font("Courier New", 14, FontStyle.Regular, GraphicsUnit.Point);

        public Form1()
        {
            InitializeComponent();
            // InitializeComponent sets TopMost to true; it is switched off here and afterwards
            // changed only by the login.
            this.TopMost = false;

            // Must exist before Form1_Load loads the settings into it, because every startup step
            // reads pInfo.persistInfo.
            pInfo = new PersistApplInfo();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // Settings are loaded before the work paths are copied and before the timer is
            // enabled.
            pInfo.Load();

            pt2DForm1.WorkPath = pInfo.persistInfo.workPath;
            pt2DForm2.WorkPath = pInfo.persistInfo.workPath;
            pt2DForm3.WorkPath = pInfo.persistInfo.workPath;
            // Starts the staged startup; timer1_Tick checks one step per second.
            timer1.Interval = 1000;
            timer1.Enabled = true;
        }

        private bool initDone_1 = false; // true once the run control has been initialized
        private bool initDone_2 = false; // true once the run control has been initialized
        private bool initDone_3 = false; // true once the run control has been initialized
        /// <summary>
        /// Startup stage counter. The timer acts only on even values. An odd value means a station
        /// has been started, and the timer waits until that station's InitAfterRuncontrolStarted
        /// handler adds one.
        /// </summary>
        private int initStep = -1;

        /// <summary>
        /// Vertical offset in pixels of the first result row in each panel.
        /// </summary>
        int topResult = 20;
        private DateTime lastChangeDatabase = DateTime.Now;
        private PersistApplInfo pInfo = null;

        /// <summary>
        /// Trace: the first tick moves -1 to 0, and the next runs Start1 and moves to 1. Station
        /// 1's init callback moves it to 2, the next tick runs Start2 and moves to 3, and that
        /// callback moves it to 4. The next tick runs Start3: with a third project it moves to 5,
        /// the callback moves it to 6, and the following tick stops. Without a third project it
        /// stops at 4 at once.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            bool stop = false;

            switch (initStep)
            {
                case -1: initStep++; break;
                case 0: Start1(); initStep++; break;
                case  2: Start2(); initStep++; break;
                // Without a third project no init callback for station 3 is subscribed, so the
                // sequence has to end here.
                case  4: Start3(); if (pInfo.persistInfo.project_3.Length > 0) initStep++; else stop = true; break;
                case  6: stop = true; break;
            }

            if (stop)
            {
                // Startup finished: the timer is switched off, the button shows image 0, and the
                // final layout is applied once.
                timer1.Enabled = false;
                button1.ImageIndex = 0;

                // Station sizes and panel heights come from the settings. Each panel starts 17 px
                // right of its station and ends 13 px short of the form's right edge. Example: a
                // station at Left 13 with sizeX_1 648 ends at 661, so panel1.Left is 678, and on
                // the 1280 px form its width is 1280 − 678 − 13 = 589.
                pt2DForm1.Width = pInfo.persistInfo.sizeX_1;
                pt2DForm1.Height = pInfo.persistInfo.sizeY_1;
                panel1.Left = pt2DForm1.Right + 17;
                panel1.Width = this.Width - panel1.Left - 13;
                panel1.Height = pInfo.persistInfo.panelHeight_1;

                pt2DForm2.Width = pInfo.persistInfo.sizeX_2;
                pt2DForm2.Height = pInfo.persistInfo.sizeY_2;
                panel2.Left = pt2DForm2.Right + 17;
                // With a third station, panel2 ends where station 1 ends, so it stays clear of
                // station 3 on the right. Otherwise it reaches the right margin like panel1.
                panel2.Width = pInfo.persistInfo.project_3.Length > 0 ? pt2DForm1.Right - panel2.Left : this.Width - panel2.Left - 13;
                panel2.Height = pInfo.persistInfo.panelHeight_2;

                if (pInfo.persistInfo.project_3.Length > 0)
                {
                    pt2DForm3.Width = pInfo.persistInfo.sizeX_3;
                    pt2DForm3.Height = pInfo.persistInfo.sizeY_3;
                    panel3.Left = pt2DForm3.Right + 17;
                    panel3.Width = this.Width - panel3.Left - 13;
                    panel3.Height = pInfo.persistInfo.panelHeight_3;
                }

                // Repaints so OnPaint draws the separator lines at the panels' new positions.
                this.Invalidate();
            }
        }

        /// <summary>
        /// The AfterInitRuntime handler subscribed here is what moves initStep from 1 to 2; without
        /// it, startup never reaches Start2.
        /// </summary>
        private void Start1()
        {
            pt2DForm1.ProjectName = pInfo.persistInfo.project_1;
            pt2DForm1.InitialInstructionSetFile = pInfo.persistInfo.initPpName_1;
            label1.Text = pInfo.persistInfo.labelText_1;

            pt2DForm1.ApplicationInfo += new ApplicationInfoEventHandler(form1_pt2DApplEvent_1);
            pt2DForm1.MeasureRdy += new MeasureRdyEventHandler(form1_pt2DResultEvent_1);
            pt2DForm1.AfterInitRuntime += new AfterInitEventHandler(InitAfterRuncontrolStarted_1);
            // Station 1 runs with MultiInstance false, while stations 2 and 3 use true.
            pt2DForm1.MultiInstance = false;
            pt2DForm1.Start();
            // Built from the station's work path and project name; for example, work path
            // C:\pt2Dcheck and project Default give C:\pt2Dcheck\Projects\Default\Database\.
            dataPath = pt2DForm1.WorkPath + @"\Projects\" + pt2DForm1.ProjectName + @"\Database\";
        }

        /// <summary>
        /// Same steps as Start1 for station 2, but dataPath is left as set by station 1.
        /// </summary>
        private void Start2()
        {
            pt2DForm2.ProjectName = pInfo.persistInfo.project_2;
            pt2DForm2.InitialInstructionSetFile = pInfo.persistInfo.initPpName_2;
            label2.Text = pInfo.persistInfo.labelText_2;

            pt2DForm2.ApplicationInfo += new ApplicationInfoEventHandler(form1_pt2DApplEvent_2);
            pt2DForm2.MeasureRdy += new MeasureRdyEventHandler(form1_pt2DResultEvent_2);
            pt2DForm2.AfterInitRuntime += new AfterInitEventHandler(InitAfterRuncontrolStarted_2);
            pt2DForm2.MultiInstance = true;
            pt2DForm2.Start();
        }

        private void Start3()
        {
            // An empty project_3 means two-station mode: station 3, its panel and its caption are
            // hidden, and OnPaint then skips panel3's lines.
            if (pInfo.persistInfo.project_3.Length > 0)
            {
                pt2DForm3.ProjectName = pInfo.persistInfo.project_3;
                pt2DForm3.InitialInstructionSetFile = pInfo.persistInfo.initPpName_3;
                label3.Text = pInfo.persistInfo.labelText_3;

                pt2DForm3.ApplicationInfo += new ApplicationInfoEventHandler(form1_pt2DApplEvent_3);
                pt2DForm3.MeasureRdy += new MeasureRdyEventHandler(form1_pt2DResultEvent_3);
                pt2DForm3.AfterInitRuntime += new AfterInitEventHandler(InitAfterRuncontrolStarted_3);
                pt2DForm3.MultiInstance = true;
                pt2DForm3.Start();
            }
            else
            {
                pt2DForm3.Visible = false;
                panel3.Visible = false;
                label3.Visible = false;
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Closing raises Form1_FormClosing, which stops the stations.
            this.Close();
        }

        private void pictureBox1_DoubleClick(object sender, EventArgs e)
        {
            // The form is taken off top-most while the modal password dialog is open and put back
            // afterwards; an admin login then turns top-most off again.
            Surf1280x1024.PW_Dialog dlg = new Surf1280x1024.PW_Dialog();
            this.TopMost = false;
            DialogResult res = dlg.ShowDialog();
            this.TopMost = true;
            if (res == DialogResult.OK)
            {
                // Only a user whose Password entry exists as a string is checked; for unknown
                // users, failed reads or a wrong password, nothing changes.
                if (database.GetType(dataPath + "user." + dlg.User + ".Password") == DataType.DataString)
                {
                    String passw = "";
                    Int32 levelInt = 0;

                    if (database.GetString(dataPath + "user." + dlg.User + ".Password", ref passw))
                    {
                        // password correct
                        if (passw.CompareTo(dlg.Password) == 0)
                        {
                            // levelInt starts at 0, so if the read leaves it unchanged the user
                            // counts as non-admin; any nonzero Admin value means admin.
                            database.GetInteger(dataPath + "user." + dlg.User + ".Admin", ref levelInt);
                            if (levelInt == 0)
                            {
                                // not admin
                                isAdmin = false;
                                button1.ImageIndex = 0;
                            }
                            else
                            {
                                isAdmin = true;
                                // Button image 1 marks an admin login, and image 0 a normal one.
                                button1.ImageIndex = 1;
                                this.TopMost = false;
                            }
                        }
                    }
                }
            }
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The stations are stopped in the reverse of their start order.
            pt2DForm3.Stop();
            pt2DForm2.Stop();
            pt2DForm1.Stop();
        }

        /// <summary>
        /// After-init callback of station 1: sets shrink 1 and live mode, allows right clicks
        /// through initDone_1, and moves initStep from 1 to 2 so the next tick starts station 2.
        /// </summary>
        void InitAfterRuncontrolStarted_1(object sender, AfterInitEventArgs e)
        {
            pt2DForm1.RunControl.SetShrink(1);
            pt2DForm1.RunControl.SetMode(Pt2dClient.PtRunMode.PT_RUN_MODE_LIVE);

            initDone_1 = true;
            initStep++;
        }

        // event handler that is invoked when something application-specific happens
        private void form1_pt2DApplEvent_1(object sender, ApplicationInfoEventArgs e)
        {
            // Initial value only; the message parameter replaces it before it is used.
            Pt2dClient.PtRunMode mode = Pt2dClient.PtRunMode.PT_RUN_MODE_SETUP;
            switch (e.Typ)
            {
                case Pt2dClient.PtMsgTyp.PT_MSG_APPL_MODE: // a change mode message has been send (from us or another participant)
                    mode = (Pt2dClient.PtRunMode)e.Parameter;
                    switch (mode)
                    {
                        // A switch into setup mode moves the right-click sequence on by one
                        // step. See ActionAfterMeasurement_1.
                        case Pt2dClient.PtRunMode.PT_RUN_MODE_SETUP: ActionAfterMeasurement_1(); break;
                        case Pt2dClient.PtRunMode.PT_RUN_MODE_LIVE: break;
                        case Pt2dClient.PtRunMode.PT_RUN_MODE_MEASURE: break;
                    }
                    break;
                // Window-size messages from the station are mirrored onto this form's WindowState.
                case Pt2dClient.PtMsgTyp.PT_MSG_APPL_WIN_SIZE:
                    switch ((Pt2dClient.PtApplWinSize)e.Parameter)
                    {
                        case Pt2dClient.PtApplWinSize.PT_APPL_WIN_SIZE_NORMAL: this.WindowState = FormWindowState.Normal; break;
                        case Pt2dClient.PtApplWinSize.PT_APPL_WIN_SIZE_MAXIMIZE: this.WindowState = FormWindowState.Maximized; break;
                        case Pt2dClient.PtApplWinSize.PT_APPL_WIN_SIZE_MINIMIZE: this.WindowState = FormWindowState.Minimized; break;
                    }
                    break;
                // Only station 1 closes the screen on a quit message. Stations 2 and 3
                // ignore it.
                case Pt2dClient.PtMsgTyp.PT_MSG_APPL_QUIT: Close(); break;
            }
        }

        /// <summary>
        /// Rebuilds panel1 when any result name has no text box yet; otherwise it only updates the
        /// text and colour of the existing boxes in place. In the update path, rows whose names are
        /// absent from this result set keep their old values.
        /// </summary>
        private void form1_pt2DResultEvent_1(object sender, ResultEventArgs results)
        {
            int i, n;
            int build = 0;

            n = results.ResultItems.Count;

            for (i = 0; i < n; i++)
            {
                ResultInfo resInfo = results.ResultItems[i];
                // Boxes are found by Name, so one unknown name is enough to force a full rebuild;
                // with duplicate result names, only the first matching box is ever updated.
                if (panel1.Controls.IndexOfKey("textBox_" + resInfo.Name) == -1)
                    build = 1;
            }

            if (build == 1)
            {
                // The old controls are disposed, which removes them from the panel, and then
                // everything is laid out again from the current results.
                while (panel1.Controls.Count > 0) panel1.Controls[0].Dispose();
                panel1.Controls.Clear();

                for (i = 0; i < n; i++)
                {
                    ResultInfo resInfo = results.ResultItems[i];

                    int x, y;
                    Label l = new Label();
                    TextBox t = new TextBox();
                    Color color = new Color();

                    int top = topResult;
                    int startX = 0;
                    int widthW = 110;
                    int widthN = generalLabelSize;
                    int distV = 40;
                    int deltaX = startX + widthW + 12 + widthN;
                    int deltaY = 3;
                    // Rows per column. Example: panel height 312 gives 312 / 40 = 7 rows, so item
                    // 9 goes to column 1, row 2. With a stride of 110 + 12 + 200 = 322, its box
                    // sits at Left 322, Top 20 + 80 = 100, and its label at Left 444, Top 103.
                    int maxY = panel1.Height / distV;

                    // If the panel is under 40 px high, no row fits and nothing is added.
                    if (maxY > 0)
                    {
                        x = i / maxY;
                        y = i % maxY;

                        t.Left = x * deltaX + startX;
                        t.Top = top + distV * y;
                        t.Width = widthW;
                        t.TextAlign = HorizontalAlignment.Right;
                        t.Text = resInfo.Text;
                        t.Name = "textBox_" + resInfo.Name;
                        t.Font = font;

                        l.Left = x * deltaX + startX + t.Width + 12;
                        l.Top = top + distV * y + deltaY;
                        l.Width = widthN;
                        l.Text = resInfo.Name + (resInfo.Comment.Length > 0 ? (" [" + resInfo.Comment + "]") : "");
                        l.Name = "label_" + resInfo.Name;
                        l.Font = font;

                        // Parameter 0 of a result picks the value colour: 1 blue, 2 green, 12 red.
                        // Any other value leaves Color.Empty, so the box falls back to its default
                        // colour.
                        switch (resInfo.GetParam(0))
                        {
                            case 1: color = Color.Blue; break;
                            case 2: color = Color.Green; break;
                            case 12: color = Color.Red; break;
                        }

                        t.ForeColor = color;

                        // Both controls are named from the result name; the update path later
                        // finds the box through its textBox_ name.
                        panel1.Controls.Add(l);
                        panel1.Controls.Add(t);
                    }
                }
            }
            else
            {
                for (i = 0; i < n; i++)
                {
                    int idx;
                    ResultInfo resInfo = results.ResultItems[i];
                    Color color = new Color();

                    // Looks up the box created by the build path under the same textBox_ key.
                    idx = panel1.Controls.IndexOfKey("textBox_" + resInfo.Name);

                    if (idx != -1)
                    {
                        TextBox t = (TextBox)panel1.Controls[idx];

                        switch (resInfo.GetParam(0))
                        {
                            case 1: color = Color.Blue; break;
                            case 2: color = Color.Green; break;
                            case 12: color = Color.Red; break;
                        }

                        t.ForeColor = color;
                        t.Text = resInfo.Text;
                    }
                } // for
            }
        }

        private void pt2DForm1_Click(object sender, EventArgs e)
        {
            // check for right mouse button
            MouseEventArgs ev = (MouseEventArgs)e;

            // Clicks are ignored until station 1 has finished its init.
            if (initDone_1)
            {
                if (ev.Button == MouseButtons.Right)
                {
                    // A right click first switches the station to setup mode. The resulting
                    // PT_MSG_APPL_MODE message then drives ActionAfterMeasurement_1.
                    pt2DForm1.RunControl.SetMode(Pt2dClient.PtRunMode.PT_RUN_MODE_SETUP);
                    // Armed after the mode request; the setup-mode message that comes back to
                    // form1_pt2DApplEvent_1 reads it.
                    nextAction_1 = NextAction.SingleMeasurement;
                }
            }
        }

        /// <summary>
        /// Three steps, each triggered by a setup-mode message. In the first, after the right
        /// click, one measurement is taken. In the next, the station goes back to continuous
        /// running. After that, the sequence is idle again.
        /// </summary>
        private void ActionAfterMeasurement_1()
        {
            switch (nextAction_1)
            {
                case NextAction.None: break;
                case NextAction.SingleMeasurement:
                    pt2DForm1.RunControl.SingleMeasurement();
                    nextAction_1 = NextAction.Run;
                    break;
                case NextAction.Run:
                    pt2DForm1.RunControl.SetMode(Pt2dClient.PtRunMode.PT_RUN_MODE_LIVE);
                    nextAction_1 = NextAction.None;
                    break;
            }
        }
        
        /// <summary>
        /// Same as station 1's callback, but moves initStep from 3 to 4, so the next tick runs
        /// Start3.
        /// </summary>
        void InitAfterRuncontrolStarted_2(object sender, AfterInitEventArgs e)
        {
            pt2DForm2.RunControl.SetShrink(1);
            pt2DForm2.RunControl.SetMode(Pt2dClient.PtRunMode.PT_RUN_MODE_LIVE);

            initDone_2 = true;
            initStep++;
        }

        // event handler that is invoked when something application-specific happens
        private void form1_pt2DApplEvent_2(object sender, ApplicationInfoEventArgs e)
        {
            Pt2dClient.PtRunMode mode = Pt2dClient.PtRunMode.PT_RUN_MODE_SETUP;
            switch (e.Typ)
            {
                case Pt2dClient.PtMsgTyp.PT_MSG_APPL_MODE: // a change mode message has been send (from us or another participant)
                    mode = (Pt2dClient.PtRunMode)e.Parameter;
                    switch (mode)
                    {
                        // A setup-mode message moves station 2's right-click sequence on by one
                        // step.
                        case Pt2dClient.PtRunMode.PT_RUN_MODE_SETUP: ActionAfterMeasurement_2(); break;
                        case Pt2dClient.PtRunMode.PT_RUN_MODE_LIVE: break;
                        case Pt2dClient.PtRunMode.PT_RUN_MODE_MEASURE: break;
                    }
                    break;
                case Pt2dClient.PtMsgTyp.PT_MSG_APPL_WIN_SIZE:
                    switch ((Pt2dClient.PtApplWinSize)e.Parameter)
                    {
                        case Pt2dClient.PtApplWinSize.PT_APPL_WIN_SIZE_NORMAL: this.WindowState = FormWindowState.Normal; break;
                        case Pt2dClient.PtApplWinSize.PT_APPL_WIN_SIZE_MAXIMIZE: this.WindowState = FormWindowState.Maximized; break;
                        case Pt2dClient.PtApplWinSize.PT_APPL_WIN_SIZE_MINIMIZE: this.WindowState = FormWindowState.Minimized; break;
                    }
                    break;
                case Pt2dClient.PtMsgTyp.PT_MSG_APPL_QUIT: break;
            }
        }

        /// <summary>
        /// Same rebuild-or-update steps as form1_pt2DResultEvent_1, applied to panel2 and station
        /// 2's results.
        /// </summary>
        private void form1_pt2DResultEvent_2(object sender, ResultEventArgs results)
        {
            int i, n;
            int build = 0;

            n = results.ResultItems.Count;

            for (i = 0; i < n; i++)
            {
                ResultInfo resInfo = results.ResultItems[i];
                if (panel2.Controls.IndexOfKey("textBox_" + resInfo.Name) == -1)
                    build = 1;
            }

            if (build == 1)
            {
                while (panel2.Controls.Count > 0) panel2.Controls[0].Dispose();
                panel2.Controls.Clear();

                for (i = 0; i < n; i++)
                {
                    ResultInfo resInfo = results.ResultItems[i];

                    int x, y;
                    Label l = new Label();
                    TextBox t = new TextBox();
                    Color color = new Color();

                    int top = topResult;
                    int startX = 0;
                    int widthW = 110;
                    int widthN = generalLabelSize;
                    int distV = 40;
                    int deltaX = startX + widthW + 12 + widthN;
                    int deltaY = 3;
                    // panel2's height comes from panelHeight_2, so its number of rows per column
                    // can differ from panel1's.
                    int maxY = panel2.Height / distV;

                    if (maxY > 0)
                    {
                        x = i / maxY;
                        y = i % maxY;

                        t.Left = x * deltaX + startX;
                        t.Top = top + distV * y;
                        t.Width = widthW;
                        t.TextAlign = HorizontalAlignment.Right;
                        t.Text = resInfo.Text;
                        t.Name = "textBox_" + resInfo.Name;
                        t.Font = font;

                        l.Left = x * deltaX + startX + t.Width + 12;
                        l.Top = top + distV * y + deltaY;
                        l.Width = widthN;
                        l.Text = resInfo.Name + (resInfo.Comment.Length > 0 ? (" [" + resInfo.Comment + "]") : "");
                        l.Name = "label_" + resInfo.Name;
                        l.Font = font;

                        switch (resInfo.GetParam(0))
                        {
                            case 1: color = Color.Blue; break;
                            case 2: color = Color.Green; break;
                            case 12: color = Color.Red; break;
                        }

                        t.ForeColor = color;

                        panel2.Controls.Add(l);
                        panel2.Controls.Add(t);
                    }
                }
            }
            else
            {
                for (i = 0; i < n; i++)
                {
                    int idx;
                    ResultInfo resInfo = results.ResultItems[i];
                    Color color = new Color();

                    idx = panel2.Controls.IndexOfKey("textBox_" + resInfo.Name);

                    if (idx != -1)
                    {
                        TextBox t = (TextBox)panel2.Controls[idx];

                        switch (resInfo.GetParam(0))
                        {
                            case 1: color = Color.Blue; break;
                            case 2: color = Color.Green; break;
                            case 12: color = Color.Red; break;
                        }

                        t.ForeColor = color;
                        t.Text = resInfo.Text;
                    }
                } // for
            }
        }

        /// <summary>
        /// A right click on station 2 after its init requests setup mode and arms the
        /// single-measurement sequence.
        /// </summary>
        private void pt2DForm2_Click(object sender, EventArgs e)
        {
            // check for right mouse button
            MouseEventArgs ev = (MouseEventArgs)e;

            if (initDone_2)
            {
                if (ev.Button == MouseButtons.Right)
                {
                    pt2DForm2.RunControl.SetMode(Pt2dClient.PtRunMode.PT_RUN_MODE_SETUP);
                    nextAction_2 = NextAction.SingleMeasurement;
                }
            }
        }

        /// <summary>
        /// On each setup-mode message, moves from SingleMeasurement to Run and then to None, as for
        /// station 1.
        /// </summary>
        private void ActionAfterMeasurement_2()
        {
            switch (nextAction_2)
            {
                case NextAction.None: break;
                case NextAction.SingleMeasurement:
                    pt2DForm2.RunControl.SingleMeasurement();
                    nextAction_2 = NextAction.Run;
                    break;
                case NextAction.Run:
                    pt2DForm2.RunControl.SetMode(Pt2dClient.PtRunMode.PT_RUN_MODE_LIVE);
                    nextAction_2 = NextAction.None;
                    break;
            }
        }
        
        /// <summary>
        /// Moves initStep from 5 to 6, so the next tick ends startup; it is subscribed only when a
        /// third project is set.
        /// </summary>
        void InitAfterRuncontrolStarted_3(object sender, AfterInitEventArgs e)
        {
            pt2DForm3.RunControl.SetShrink(1);
            pt2DForm3.RunControl.SetMode(Pt2dClient.PtRunMode.PT_RUN_MODE_LIVE);

            initDone_3 = true;
            initStep++;
        }

        // event handler that is invoked when something application-specific happens
        private void form1_pt2DApplEvent_3(object sender, ApplicationInfoEventArgs e)
        {
            Pt2dClient.PtRunMode mode = Pt2dClient.PtRunMode.PT_RUN_MODE_SETUP;
            switch (e.Typ)
            {
                case Pt2dClient.PtMsgTyp.PT_MSG_APPL_MODE: // a change mode message has been send (from us or another participant)
                    mode = (Pt2dClient.PtRunMode)e.Parameter;
                    switch (mode)
                    {
                        // A setup-mode message moves station 3's right-click sequence on by one
                        // step.
                        case Pt2dClient.PtRunMode.PT_RUN_MODE_SETUP: ActionAfterMeasurement_3(); break;
                        case Pt2dClient.PtRunMode.PT_RUN_MODE_LIVE: break;
                        case Pt2dClient.PtRunMode.PT_RUN_MODE_MEASURE: break;
                    }
                    break;
                case Pt2dClient.PtMsgTyp.PT_MSG_APPL_WIN_SIZE:
                    switch ((Pt2dClient.PtApplWinSize)e.Parameter)
                    {
                        case Pt2dClient.PtApplWinSize.PT_APPL_WIN_SIZE_NORMAL: this.WindowState = FormWindowState.Normal; break;
                        case Pt2dClient.PtApplWinSize.PT_APPL_WIN_SIZE_MAXIMIZE: this.WindowState = FormWindowState.Maximized; break;
                        case Pt2dClient.PtApplWinSize.PT_APPL_WIN_SIZE_MINIMIZE: this.WindowState = FormWindowState.Minimized; break;
                    }
                    break;
                case Pt2dClient.PtMsgTyp.PT_MSG_APPL_QUIT: break;
            }
        }

        /// <summary>
        /// Same rebuild-or-update steps as for station 1, on panel3; subscribed only when a third
        /// project is configured.
        /// </summary>
        private void form1_pt2DResultEvent_3(object sender, ResultEventArgs results)
        {
            int i, n;
            int build = 0;

            n = results.ResultItems.Count;

            for (i = 0; i < n; i++)
            {
                ResultInfo resInfo = results.ResultItems[i];
                if (panel3.Controls.IndexOfKey("textBox_" + resInfo.Name) == -1)
                    build = 1;
            }

            if (build == 1)
            {
                while (panel3.Controls.Count > 0) panel3.Controls[0].Dispose();
                panel3.Controls.Clear();

                for (i = 0; i < n; i++)
                {
                    ResultInfo resInfo = results.ResultItems[i];

                    int x, y;
                    Label l = new Label();
                    TextBox t = new TextBox();
                    Color color = new Color();

                    int top = topResult;
                    int startX = 0;
                    int widthW = 110;
                    int widthN = generalLabelSize;
                    int distV = 40;
                    int deltaX = startX + widthW + 12 + widthN;
                    int deltaY = 3;
                    // Rows per column follow panelHeight_3, applied when startup finishes.
                    int maxY = panel3.Height / distV;

                    if (maxY > 0)
                    {
                        x = i / maxY;
                        y = i % maxY;

                        t.Left = x * deltaX + startX;
                        t.Top = top + distV * y;
                        t.Width = widthW;
                        t.TextAlign = HorizontalAlignment.Right;
                        t.Text = resInfo.Text;
                        t.Name = "textBox_" + resInfo.Name;
                        t.Font = font;

                        l.Left = x * deltaX + startX + t.Width + 12;
                        l.Top = top + distV * y + deltaY;
                        l.Width = widthN;
                        l.Text = resInfo.Name + (resInfo.Comment.Length > 0 ? (" [" + resInfo.Comment + "]") : "");
                        l.Name = "label_" + resInfo.Name;
                        l.Font = font;

                        switch (resInfo.GetParam(0))
                        {
                            case 1: color = Color.Blue; break;
                            case 2: color = Color.Green; break;
                            case 12: color = Color.Red; break;
                        }

                        t.ForeColor = color;

                        panel3.Controls.Add(l);
                        panel3.Controls.Add(t);
                    }
                }
            }
            else
            {
                for (i = 0; i < n; i++)
                {
                    int idx;
                    ResultInfo resInfo = results.ResultItems[i];
                    Color color = new Color();

                    idx = panel3.Controls.IndexOfKey("textBox_" + resInfo.Name);

                    if (idx != -1)
                    {
                        TextBox t = (TextBox)panel3.Controls[idx];

                        switch (resInfo.GetParam(0))
                        {
                            case 1: color = Color.Blue; break;
                            case 2: color = Color.Green; break;
                            case 12: color = Color.Red; break;
                        }

                        t.ForeColor = color;
                        t.Text = resInfo.Text;
                    }
                } // for
            }
        }

        /// <summary>
        /// In two-station mode initDone_3 stays false, because its init handler is never
        /// subscribed, so right clicks do nothing.
        /// </summary>
        private void pt2DForm3_Click(object sender, EventArgs e)
        {
            // check for right mouse button
            MouseEventArgs ev = (MouseEventArgs)e;

            if (initDone_3)
            {
                if (ev.Button == MouseButtons.Right)
                {
                    pt2DForm3.RunControl.SetMode(Pt2dClient.PtRunMode.PT_RUN_MODE_SETUP);
                    nextAction_3 = NextAction.SingleMeasurement;
                }
            }
        }

        /// <summary>
        /// Same three-step sequence as ActionAfterMeasurement_1, driven by station 3's setup-mode
        /// messages.
        /// </summary>
        private void ActionAfterMeasurement_3()
        {
            switch (nextAction_3)
            {
                case NextAction.None: break;
                case NextAction.SingleMeasurement:
                    pt2DForm3.RunControl.SingleMeasurement();
                    nextAction_3 = NextAction.Run;
                    break;
                case NextAction.Run:
                    pt2DForm3.RunControl.SetMode(Pt2dClient.PtRunMode.PT_RUN_MODE_LIVE);
                    nextAction_3 = NextAction.None;
                    break;
            }
        }

        /// <summary>
        /// Draws a black line just above and just below each result panel. r.Bottom is the first
        /// pixel row under the panel, so both lines sit outside it.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // A new pen is created on every paint and released at its end.
            Pen p = new Pen(Color.Black);

            // Example: a panel at Top 69 with height 312 gets lines at y 68 and y 381, running
            // from its Left edge to Right − 1.
            Rectangle r = panel1.Bounds;

            e.Graphics.DrawLine(p, new Point(r.Left, r.Top - 1), new Point(r.Right - 1, r.Top - 1));
            e.Graphics.DrawLine(p, new Point(r.Left, r.Bottom), new Point(r.Right - 1, r.Bottom));

            r = panel2.Bounds;

            e.Graphics.DrawLine(p, new Point(r.Left, r.Top - 1), new Point(r.Right - 1, r.Top - 1));
            e.Graphics.DrawLine(p, new Point(r.Left, r.Bottom), new Point(r.Right - 1, r.Bottom));

            // panel3 is hidden in two-station mode, so its lines are drawn only while it is
            // visible.
            if (panel3.Visible)
            {
                r = panel3.Bounds;

                e.Graphics.DrawLine(p, new Point(r.Left, r.Top - 1), new Point(r.Right - 1, r.Top - 1));
                e.Graphics.DrawLine(p, new Point(r.Left, r.Bottom), new Point(r.Right - 1, r.Bottom));
            }
            p.Dispose();
        }
    }
}
