/*
 * Wraps an unmanaged runtime instance inside a Windows Forms user control. Start creates the
 * runtime in the work directory and enables a 20 ms timer, and Stop releases it together with the
 * optional HTTP server. Each timer tick drains the runtime's message queue and turns status,
 * device, window-size and result messages into ApplicationInfo, AfterInitRuntime and MeasureRdy
 * events, built from the event-argument classes declared first. The first status text marks the
 * runtime ready and binds its screen to this control's window. The first device message then runs
 * a one-time setup that may load an instruction set and start the HTTP server, whose requests
 * return through ActionFromHttpServer. OnPaint draws a dashed 20-pixel grid around the runtime's
 * screen area and then asks the runtime to repaint its buffered screen for the clip rectangle.
 */
using System;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using Pt2dClient;
using System.Windows.Forms;


namespace Pt2DClasses
{
   /// <summary>
   /// Holds one entry copied out of a runtime result list in timer1_Tick: name, text, comment, four
   /// integer parameters, an attribute and two doubles.
   /// </summary>
   public class ResultInfo
   {
      private string name;
      private string text;
      private string comment;
      /// <summary>
      /// Fixed at four slots; GetParam and SetParam guard only the upper bound, so a negative index
      /// reaches the array and throws IndexOutOfRangeException.
      /// </summary>
      private int [] param = new int [4];
      private int attr;
      private double userval1;
      private double userval2;
      public ResultInfo()
      {
      } 
      public string Name
      {
         get
         {
            return this.name;
         }
         set
         {
            this.name = value;
         }
      }
      public string Text
      {
         get
         {
            return this.text;
         }
         set
         {
            this.text = value;
         }
      }
      public string Comment
      {
         get
         {
            return this.comment;
         }
         set
         {
            this.comment = value;
         }
      }
      /// <summary>
      /// Returns 0 for any index of 4 or more instead of throwing, so a caller can't tell a stored
      /// 0 from an out-of-range read.
      /// </summary>
      public int GetParam(int index)
      {
         if (index < 4)
         {
            return this.param[index];
         }
         return 0;
      }
      /// <summary>
      /// Writes at index 4 or above are dropped without any signal.
      /// </summary>
      public void SetParam(int val, int index)
      {
         if (index < 4)
         {
            this.param[index] = val;
         }
      }
      public int Attr
      {
         get
         {
            return this.attr;
         }
         set
         {
            this.attr = value;
         }
      }
     public double UserVal1
      {
         get
         {
            return this.userval1;
         }
         set
         {
            this.userval1 = value;
         }
      }
      public double UserVal2
      {
         get
         {
            return this.userval2;
         }
         set
         {
            this.userval2 = value;
         }
      }
   }
   /// <summary>
   /// Carries one measurement result to MeasureRdy subscribers and to the HTTP server; the header
   /// values come from the last element of the runtime list, and ResultItems is filled afterwards
   /// from the elements walked from the first.
   /// </summary>
   public class ResultEventArgs : EventArgs
   {
      private int result;
      private string ppName;
      private int logFileNumber;
      private List<ResultInfo> resultList;

      /// <summary>
      /// Starts with an empty ResultItems list; timer1_Tick passes "", -1 and -10 here when the
      /// runtime list has no last element.
      /// </summary>
      public ResultEventArgs(string _ppName, int _result,  int _logFileNumber)
      {
         this.result = _result;
         this.ppName = _ppName;
         this.logFileNumber = _logFileNumber;
         this.resultList = new List<ResultInfo>();
      }
      public int Result
      {
         get
         {
            return result;
         }
      }
      public int LogFileNumber
      {
         get
         {
            return logFileNumber;
         }
      }
      public string PP_Name
      {
         get
         {
            return ppName;
         }
      }
      /// <summary>
      /// Returns the list object itself, so timer1_Tick adds to it after construction, and
      /// subscribers see the same list object that is later handed to the HTTP server.
      /// </summary>
      public List<ResultInfo> ResultItems
      {
         get
         {
            return resultList;
         }
      }
   };

   /// <summary>
   /// Event data for ApplicationInfo; which of Text and Parameter gets filled depends on Typ, and
   /// the one left unset stays "" or 0. EventFromDevice is set only for application-mode messages,
   /// from the message flag.
   /// </summary>
   public class ApplicationInfoEventArgs : EventArgs
   {
      private PtMsgTyp typ;
      private string text;
      private int param;
      private int eventFromDevice;
      public ApplicationInfoEventArgs(PtMsgTyp _typ)
      {
         this.typ = _typ;
         this.text = "";
         this.param = 0;
         this.eventFromDevice = 0;
      } 
      public PtMsgTyp Typ
      {
         get
         {
            return typ;
         }

      }
      public string Text
      {
         get
         {
            return text;
         }
         set
         {
            text = value;
         }
      }
      public int Parameter
      {
         get
         {
            return param;
         }
         set
         {
            param = value;
         }
      }
      public int EventFromDevice
      {
         get
         {
            return eventFromDevice;
         }
         set
         {
            eventFromDevice = value;
         }
      }
  };
   /// <summary>
   /// Passed to AfterInitRuntime when the first device message arrives; Version holds the text of
   /// the first status message seen.
   /// </summary>
   public class AfterInitEventArgs : EventArgs
   {
      private string text;
      public AfterInitEventArgs()
      {
         this.text = "";
      }
      public string Version
      {
         get
         {
            return text;
         }
         set
         {
            text = value;
         }
      }
  };
    [ToolboxBitmapAttribute(typeof(Pt2DForm), "Bitmap.Pt2DForm")]
    public class Pt2DForm : UserControl
    {
      // Windows operations
      [DllImport("PtRunControl.dll", EntryPoint = "ShutDownSystem")]
      static extern void ShutDownSystem();
      /// <summary>
      /// Used as the process current directory while the runtime is constructed, and as the base of
      /// the HTTP server home directory WorkPath/Projects/ProjectName/Site.
      /// </summary>
      private string workPath = "C:\\pt2Dcheck";
      private string projectName = "Default";
      private string initialInstructionSetFile = "";
      /// <summary>
      /// Null until Start and again after Stop; RunControl throws while it is null.
      /// </summary>
      private PtRunInstance ptRunControl;
      /// <summary>
      /// Created on the first GetPictureList call and kept, so that UseStoredPicture selects from
      /// the same list handle.
      /// </summary>
      private PtNameList listPictureManager;
      /// <summary>
      /// Window handle reported by the PT_MSG_APPL_A_HWND message; the runtime screen is moved to
      /// it while the application is minimised.
      /// </summary>
      private IntPtr A_hwnd = IntPtr.Zero;
      /// <summary>
      /// Set when the screen was moved to A_hwnd on minimise, so the next normal or maximise
      /// message moves it back to this control once.
      /// </summary>
      private bool restoreHWND;
      /// <summary>
      /// Set by a status message carrying text; until then OnPaint draws only the grid and doesn't
      /// ask the runtime for screen data.
      /// </summary>
      private bool initDone;
      /// <summary>
      /// Guards the one-time setup run on the first device message; Stop clears it, so a later
      /// Start repeats that setup.
      /// </summary>
      private bool deviceInitDone;
      /// <summary>
      /// Copied from the runtime in timer1_Tick only when it reports a non-zero shrink, so these
      /// defaults of 1.0, 1.0 and 1 stay visible until then.
      /// </summary>
      private double measureX = 1.0;
      private double measureY = 1.0;
      private int    shrink = 1;
      /// <summary>
      /// Filled from the first status text and then kept, so later status texts don't change the
      /// Version given to AfterInitRuntime.
      /// </summary>
      private string stringVersion = "";
      private PtHttpServer httpServer;
      private string serverPort = "";
      private bool enableServer;
      /// <summary>
      /// Passed to the runtime constructor; when true, the first device message skips
      /// InitsDoFromMainThread.
      /// </summary>
      private bool multiInstance;
      private System.ComponentModel.IContainer components;
      private System.Windows.Forms.Timer timer1;

      
      public event MeasureRdyEventHandler MeasureRdy;
      /// <summary>
      /// Raised from timer1_Tick, which a Windows Forms timer runs on the UI thread; handlers run
      /// before the HTTP server receives the same result.
      /// </summary>
      protected virtual void OnMeasureRdy(ResultEventArgs e)
      {
         if (MeasureRdy != null)
         {
            MeasureRdy(this, e);
         }
         return;
      }
      /// <summary>
      /// Raised for most runtime message types; Typ tells the handler which fields carry data.
      /// </summary>
      public event ApplicationInfoEventHandler ApplicationInfo;
      protected virtual void OnApplicationInfo(ApplicationInfoEventArgs e)
      {
         if (ApplicationInfo != null)
         {
            ApplicationInfo(this, e);
         }
         return;
      }
      /// <summary>
      /// Raised once per Start, from the first device message, after any initial instruction set
      /// has been loaded.
      /// </summary>
      public event AfterInitEventHandler AfterInitRuntime;
      protected virtual void OnAfterInitRuntime(AfterInitEventArgs e)
      {
         if (AfterInitRuntime != null)
         {
            AfterInitRuntime(this, e);
         }
         return;
      }
      /// <summary>
      /// UserPaint with AllPaintingInWmPaint makes OnPaint draw the whole surface without a
      /// separate background erase, and ResizeRedraw repaints the control on every resize.
      /// </summary>
      public Pt2DForm()
      {
         InitializeComponent();
         this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint, true);
         return;
      }
      /// <summary>
      /// Creates the runtime once, so a second Start without Stop does nothing. The current
      /// directory is switched to workPath only around the constructor and then put back, and the
      /// timer is enabled so messages start being polled.
      /// </summary>
      public void Start()
      {
         if (ptRunControl == null)
         {
            string ccp = System.Environment.CurrentDirectory;
            System.Environment.CurrentDirectory = workPath;
            ptRunControl = new PtRunInstance(workPath, projectName, multiInstance);
            System.Environment.CurrentDirectory = ccp;
            timer1.Enabled = true;
         }
      }
      /// <summary>
      /// Can be called before Start, since each release sits behind a null check. Clearing
      /// deviceInitDone makes the next Start rerun the first-device setup.
      /// </summary>
      public void Stop()
      {
         timer1.Enabled = false;
         if (ptRunControl != null)
         {
            ptRunControl.ReleaseObject();
         }
         ptRunControl = null;
         if (httpServer != null)
         {
            httpServer.Dispose();
         }
         // A later Start initialises again and makes a new server.
         httpServer = null;
         deviceInitDone = false;
      }
      [Browsable(true), EditorBrowsable(EditorBrowsableState.Always), Description("name of project"), Category("Behavior"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
      public string ProjectName
      {
         get { return projectName; }
         set { projectName = value; }
      }
      [Browsable(true), EditorBrowsable(EditorBrowsableState.Always), Description("home path from pt2Dcheck"), Category("Behavior"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
      public string WorkPath
      {
         get { return workPath; }
         set { workPath = value; }
      }
      [Browsable(true), EditorBrowsable(EditorBrowsableState.Always), Description("name of file with instruction set be loaded after runtime initialized"), Category("Behavior"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
      public string InitialInstructionSetFile
      {
         get { return initialInstructionSetFile; }
         set { initialInstructionSetFile = value; }
      }
      [Browsable(true), EditorBrowsable(EditorBrowsableState.Always), Description("port for server as string e.g. \"http://+:80/\""), Category("Behavior"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
      public string ServerPort
      {
         get { return serverPort; }
         set { serverPort = value; }
      }
      [Browsable(true), EditorBrowsable(EditorBrowsableState.Always), Description("enable http server"), Category("Behavior"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
      public bool EnableServer
      {
         get { return enableServer; }
         set { enableServer = value; }
      }
      [Browsable(true), EditorBrowsable(EditorBrowsableState.Always), Description("create muliple instances (none singleton)"), Category("Behavior"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
      public bool MultiInstance
      {
         get { return multiInstance; }
         set { multiInstance = value; }
      }
      /// <summary>
      /// Throws rather than returning null while the runtime has not been started or has been
      /// stopped.
      /// </summary>
      [Browsable(false), EditorBrowsable(EditorBrowsableState.Always)]
      public PtRunControl RunControl
      {
         get
         {
            if( ptRunControl != null)
            {
               return ptRunControl;
            }
            throw new Exception("PtRuncontrol is not initialized !!!");
         }
      }
      /// <summary>
      /// Read-only copies of the runtime's scale values, refreshed by timer1_Tick.
      /// </summary>
      [Browsable(false), EditorBrowsable(EditorBrowsableState.Always)]
      public double MeasureX
      {
         get { return measureX; }
      }

      [Browsable(false), EditorBrowsable(EditorBrowsableState.Always)]
      public double MeasureY
      {
         get { return measureY; }
      }

      [Browsable(false), EditorBrowsable(EditorBrowsableState.Always)]
      public int Shrink
      {
         get { return shrink; }
      }
      /// <summary>
      /// Fills and grids only the parts of the clip rectangle outside the runtime screen of sizeX
      /// by sizeY pixels: first the strip below it across the full clip width, then the strip to
      /// its right down to its bottom edge. The screen itself is drawn last by UpdateScreen. When
      /// the runtime isn't ready, dx and dy are zero, so the first strip covers the whole clip
      /// rectangle.
      /// </summary>
      protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
      {
         Rectangle onPaintRect = e.ClipRectangle;
         Rectangle paintRect = new Rectangle();
         int hScroll = this.HorizontalScroll.Value;
         int vScroll = this.VerticalScroll.Value;
         int dx;
         int dy;
         Graphics g = e.Graphics;
         Pen penSnap = new Pen(Color.LightSteelBlue);
         Brush brushBlanc = new SolidBrush(Color.White);

         base.OnPaint(e);
         if (ptRunControl != null && initDone)
         {
            PtScreenInfo info;
            info.sizeX = 0;
            info.sizeY = 0;
            info.measureX = 0.0;
            info.measureY = 0.0;
            info.shrink = 0;
            info.sizeChanged = 0;
            // Keeps AutoScrollMinSize matched to the runtime screen, so scroll bars appear once
            // the screen grows past the control.
            ptRunControl.GetScreenInfo(ref info, ScreenUpdateTyp.PSCRI_SIZE_CHANGED);
            if (info.sizeChanged == 1)
            {
               if (this.AutoScroll)
               {
                  this.AutoScrollMinSize = new System.Drawing.Size(info.sizeX, info.sizeY);
                  this.RectangleToClient(onPaintRect);
               }
            }
            penSnap.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;

            dx = info.sizeX;
            dy = info.sizeY;
            paintRect.X = onPaintRect.Left;
            // Starts the lower strip at the screen's bottom edge in client coordinates (dy -
            // vScroll), or at the clip top if that lies lower. Example: dy 300, vScroll 100, clip
            // top 50 gives Y 200.
            paintRect.Y = (onPaintRect.Top > dy - vScroll) ? onPaintRect.Top : dy - vScroll;
            paintRect.Width = onPaintRect.Right - paintRect.Left;
            paintRect.Height = onPaintRect.Bottom - paintRect.Top;
            g.FillRectangle(brushBlanc, paintRect);
            int deltaL;
            // Places grid lines where (y + scroll) % 20 is 19, so they sit at content rows 19, 39,
            // 59 and move with the content while scrolling. Example: top 5, vScroll 30 gives
            // (20+35)%20 = 15, deltaL 4, first line at y 9, which is content row 39. The added 20
            // keeps the dividend non-negative for sums down to -20.
            deltaL = 19 - (20 + paintRect.Top + vScroll) % 20;
            for (int y = paintRect.Top + deltaL; y <= paintRect.Bottom; y += 20)
            {
               g.DrawLine(penSnap, paintRect.Left, y, paintRect.Right, y);
            }
            deltaL = 19 - (20 + paintRect.Left + hScroll) % 20;
            for (int x = paintRect.Left + deltaL; x <= paintRect.Right; x += 20)
            {
               g.DrawLine(penSnap, x, paintRect.Top, x, paintRect.Bottom);
            }
            // Right strip: starts at the screen's right edge (dx - hScroll) and ends at its bottom
            // edge, so it doesn't overlap the lower strip already drawn.
            paintRect.X = (onPaintRect.Left > dx - hScroll) ? onPaintRect.Left : dx - hScroll;
            paintRect.Y = onPaintRect.Top;
            paintRect.Width = onPaintRect.Right - paintRect.Left;
            paintRect.Height = ((onPaintRect.Bottom < dy - vScroll) ? onPaintRect.Bottom : dy - vScroll) - paintRect.Top;
            g.FillRectangle(brushBlanc, paintRect);
            deltaL = 19 - (20 + paintRect.Top + vScroll) % 20;
            for (int y = paintRect.Top + deltaL; y <= paintRect.Bottom; y += 20)
            {
               g.DrawLine(penSnap, paintRect.Left, y, paintRect.Right, y);
            }
         
            deltaL = 19 - (20 + paintRect.Left + hScroll) % 20;
            for (int x = paintRect.Left + deltaL; x <= paintRect.Right; x += 20)
            {
               g.DrawLine(penSnap, x, paintRect.Top, x, paintRect.Bottom);
            }
         }
         else
         {
            penSnap.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;

            dx = 0;
            dy = 0;
            paintRect.X = onPaintRect.Left;
            paintRect.Y = (onPaintRect.Top > dy - vScroll) ? onPaintRect.Top : dy - vScroll;
            paintRect.Width = onPaintRect.Right - paintRect.Left;
            paintRect.Height = onPaintRect.Bottom - paintRect.Top;
            g.FillRectangle(brushBlanc, paintRect);
            int deltaL;
            deltaL = 19 - (20 + paintRect.Top + vScroll) % 20;
            for (int y = paintRect.Top + deltaL; y <= paintRect.Bottom; y += 20)
            {
               g.DrawLine(penSnap, paintRect.Left, y, paintRect.Right, y);
            }
            deltaL = 19 - (20 + paintRect.Left + hScroll) % 20;
            for (int x = paintRect.Left + deltaL; x <= paintRect.Right; x += 20)
            {
               g.DrawLine(penSnap, x, paintRect.Top, x, paintRect.Bottom);
            }
            paintRect.X = (onPaintRect.Left > dx - hScroll) ? onPaintRect.Left : dx - hScroll;
            paintRect.Y = onPaintRect.Top;
            paintRect.Width = onPaintRect.Right - paintRect.Left;
            paintRect.Height = ((onPaintRect.Bottom < dy - vScroll) ? onPaintRect.Bottom : dy - vScroll) - paintRect.Top;
            g.FillRectangle(brushBlanc, paintRect);
            deltaL = 19 - (20 + paintRect.Top + vScroll) % 20;
            for (int y = paintRect.Top + deltaL; y <= paintRect.Bottom; y += 20)
            {
               g.DrawLine(penSnap, paintRect.Left, y, paintRect.Right, y);
            }
         
            deltaL = 19 - (20 + paintRect.Left + hScroll) % 20;
            for (int x = paintRect.Left + deltaL; x <= paintRect.Right; x += 20)
            {
               g.DrawLine(penSnap, x, paintRect.Top, x, paintRect.Bottom);
            }
         }
         // The pen and brush are created on each paint call, so they are disposed here before the
         // runtime draws.
         penSnap.Dispose();
         brushBlanc.Dispose();

         // Converts the clip rectangle from client to content coordinates by adding the scroll
         // offsets; for example, clip left 10 with hScroll 200 asks the runtime for column 210.
         if (ptRunControl != null && initDone)
         { 
            // draw buffered screen
            PtRect rect;
            rect.left = onPaintRect.Left + hScroll;
            rect.top = onPaintRect.Top + vScroll;
            rect.right = onPaintRect.Right + hScroll;
            rect.bottom = onPaintRect.Bottom + vScroll;
            ptRunControl.UpdateScreen(rect);
         }
         return;
      }

      /// <summary>
      /// Drains all pending runtime messages and dispatches each by type, then refreshes scale and
      /// scroll size from the runtime. One message struct is reused across iterations; its element
      /// and list handles are released after each message is handled, so every case reads its text
      /// before that point.
      /// </summary>
      private void timer1_Tick(object sender, EventArgs e)
      {
         if (ptRunControl != null)
         {
            // Get Message from Runtime
            PtMessage msg = new PtMessage();
            // Set to a type other than PT_MSG_NONE so that the while loop is entered; GetMessage
            // overwrites it before the switch.
            msg.typ = PtMsgTyp.PT_MSG_APPL_MODE;
            msg.param = 0;
            msg.flag = 0;
            msg.eMsg = IntPtr.Zero;
            msg.lMsg = IntPtr.Zero;
            // The loop ends when the runtime reports PT_MSG_NONE or when a quit message sets that
            // type itself.
            while (msg.typ != PtMsgTyp.PT_MSG_NONE)
            {
               ptRunControl.GetMessage(ref msg);
               switch (msg.typ)
               {
                  default:
                     break;
                  case PtMsgTyp.PT_MSG_APPL_MODE:
                  {
                     ApplicationInfoEventArgs infoEvent = new ApplicationInfoEventArgs(msg.typ);
                     infoEvent.Parameter = msg.param;
                     infoEvent.EventFromDevice = msg.flag;
                     OnApplicationInfo(infoEvent); 
                     break;
                  }
                  case PtMsgTyp.PT_MSG_STATUS:
                  {
                     // A status text binds the runtime screen to this control's handle and marks
                     // the control ready for painting; every such message repeats this, but only
                     // the first text is kept as the version.
                     if (msg.eMsg != IntPtr.Zero)
                     {
                        ApplicationInfoEventArgs infoEvent = new ApplicationInfoEventArgs(msg.typ);
                        PtNameInstance instance = new PtNameInstance(IntPtr.Zero, msg.eMsg);
                        infoEvent.Text = instance.Text;
                        instance.Dispose();
                        if (ptRunControl != null)
                        {
                           ptRunControl.SetScreenHwnd(this.Handle);
                        }
                        initDone = true;
                        if(stringVersion.Length == 0)
                        {
                           stringVersion = infoEvent.Text;
                        }

                        OnApplicationInfo(infoEvent); 
                     }
                     break;
                  }
                  case PtMsgTyp.PT_MSG_DEVICE:
                  {
                      if (msg.eMsg != IntPtr.Zero)
                      {
                        PtNameInstance instance = new PtNameInstance(IntPtr.Zero, msg.eMsg);
                        // Only the first device message after Start runs setup, in this order:
                        // main-thread init unless multiInstance, instruction set load,
                        // AfterInitRuntime, then the HTTP server. Its text isn't forwarded as
                        // ApplicationInfo; later device messages are.
                        if (deviceInitDone == false)
                        {
                           deviceInitDone = true;
                           if (!this.multiInstance)
                           {
                              ptRunControl.InitsDoFromMainThread();
                           }
                           // A name of 4 characters or fewer is treated as none: "a.mp" is
                           // skipped, while "ab.mp" is loaded.
                           if (initialInstructionSetFile.Length > 4)
                           {
                              ptRunControl.LoadMPunkt(initialInstructionSetFile);
                           }
                           AfterInitEventArgs myArg = new AfterInitEventArgs();
                           myArg.Version = stringVersion;
                           OnAfterInitRuntime(myArg);
                           if (enableServer)
                           {
                              // Handlers of AfterInitRuntime run before this line, so httpServer
                              // is still null while they execute.
                              httpServer = new PtHttpServer(serverPort);
                              httpServer.HttpAction += new HttpActionEventHandler(ActionFromHttpServer);
                              httpServer.SetServerHomeDir(System.IO.Path.Combine(this.WorkPath, "Projects", this.ProjectName, "Site"));
                           }
                           
                        }
                        else
                        {
                           ApplicationInfoEventArgs infoEvent = new ApplicationInfoEventArgs(msg.typ);
                           infoEvent.Text = instance.Text;
                           OnApplicationInfo(infoEvent); 
                        }
                        instance.Dispose();
                      }
                     break;
                  }
                  case PtMsgTyp.PT_MSG_RESULTS:
                  {
                     if (msg.lMsg != IntPtr.Zero)
                     {
                        PtNameInstance instance = new PtNameInstance(msg.lMsg);
                        ResultEventArgs resultArgs;
                        int loop = 0;
                        // The last list element supplies the header: its text becomes PP_Name, its
                        // attribute Result, and its parameter 0 LogFileNumber. A list with no last
                        // element gives "", -1 and -10 instead.
                        bool cont = instance.Last();
                        if (cont)
                        {
                           resultArgs = new ResultEventArgs(instance.Text, instance.Attr, instance.GetParam(0));
                           
                        }
                        else
                        {
                           resultArgs = new ResultEventArgs("", -1, -10);
                        }   
                        cont = instance.First();
                        // At most MaxIndex - 1 elements are copied, walking forward from the
                        // first; with MaxIndex 5 the loop stops after 4 even if Next still returns
                        // true.
                        int count = instance.MaxIndex - 1;

                        while ((cont == true) && (loop < count))
                        {
                           ResultInfo rInfo = new ResultInfo();
                           loop++;
                           rInfo.Name = instance.Name;
                           rInfo.Text = instance.Text;
                           rInfo.Comment = instance.Comment;
                           rInfo.SetParam(instance.GetParam(0), 0);
                           rInfo.SetParam(instance.GetParam(1), 1);
                           rInfo.SetParam(instance.GetParam(2), 2);
                           rInfo.SetParam(instance.GetParam(3), 3);
                           rInfo.Attr = instance.Attr;
                           rInfo.UserVal1 = instance.UserVal1;
                           rInfo.UserVal2 = instance.UserVal2;
                           resultArgs.ResultItems.Add(rInfo);
                           cont = instance.Next();
                        }

                        instance.Dispose();
                        // Subscribers see the result before it is passed to the HTTP server
                        // together with the runtime's current picture.
                        OnMeasureRdy(resultArgs);
                        if (enableServer)
                        {
                           if (httpServer != null)
                           {
                              if (ptRunControl != null)
                              {
                                 httpServer.SetCurrentResults(resultArgs, ptRunControl.GetCurrentPicture());
                              }
                           }
                        }
                     }
                     break;
                  }
                  case PtMsgTyp.PT_MSG_APPL_WIN_SIZE:
                  {
                     ApplicationInfoEventArgs infoEvent = new ApplicationInfoEventArgs(msg.typ);
                     infoEvent.Parameter = msg.param;
                     // Minimise moves the runtime screen to A_hwnd when that handle is non-zero;
                     // the next normal or maximise message moves it back to this control and
                     // clears restoreHWND. Other values only raise the event.
                     switch ((PtApplWinSize)msg.param)
                     {
                        case PtApplWinSize.PT_APPL_WIN_SIZE_NORMAL:
                           if ((restoreHWND == true) && (ptRunControl != null))
                           {
                              ptRunControl.SetScreenHwnd(this.Handle);
                              restoreHWND = false;
                              
                           }
                           break;
                        case PtApplWinSize.PT_APPL_WIN_SIZE_MAXIMIZE:
                           if ((restoreHWND == true) && (ptRunControl != null))
                           {
                              ptRunControl.SetScreenHwnd(this.Handle);
                              restoreHWND = false;
                           }
                           break;
                        case PtApplWinSize.PT_APPL_WIN_SIZE_MINIMIZE:
                           if ((A_hwnd != IntPtr.Zero) && (ptRunControl != null))
                           {
                              ptRunControl.SetScreenHwnd(A_hwnd);
                              restoreHWND = true;
                           }
                           break;
                     }
                     OnApplicationInfo(infoEvent); 
                     break;
                  }
                  case PtMsgTyp.PT_MSG_APPL_SPLIT_SIZE:
                  {
                     ApplicationInfoEventArgs infoEvent = new ApplicationInfoEventArgs(msg.typ);
                     infoEvent.Parameter = msg.param;
                     OnApplicationInfo(infoEvent); 
                     break;
                  }
                  case PtMsgTyp.PT_MSG_APPL_QUIT:
                  {
                     ApplicationInfoEventArgs infoEvent = new ApplicationInfoEventArgs(msg.typ);
                     infoEvent.Parameter = msg.param;
                     OnApplicationInfo(infoEvent); 
                     // Forces the loop to end after the quit notice, so any further messages are
                     // left for the next tick's GetMessage calls.
                     msg.typ = PtMsgTyp.PT_MSG_NONE;
                     break;
                  }
                  case PtMsgTyp.PT_MSG_APPL_DATA_CHANGED:
                  {
                     if (msg.eMsg != IntPtr.Zero)
                     {
                        ApplicationInfoEventArgs infoEvent = new ApplicationInfoEventArgs(msg.typ);
                        PtNameInstance instance = new PtNameInstance(IntPtr.Zero, msg.eMsg);
                        infoEvent.Text = instance.Text;
                        instance.Dispose();
                        OnApplicationInfo(infoEvent); 
                     }
                     break;
                  }
                  case PtMsgTyp.PT_MSG_APPL_SELECT_ITEM:
                  {
                     if (msg.eMsg != IntPtr.Zero)
                     {
                        ApplicationInfoEventArgs infoEvent = new ApplicationInfoEventArgs(msg.typ);
                        PtNameInstance instance = new PtNameInstance(IntPtr.Zero, msg.eMsg);
                        infoEvent.Text = instance.Text;
                        instance.Dispose();
                        OnApplicationInfo(infoEvent); 
                     }
                     break;
                  }
                  case PtMsgTyp.PT_MSG_APPL_SNAP:
                  {
                     ApplicationInfoEventArgs infoEvent = new ApplicationInfoEventArgs(msg.typ);
                     infoEvent.Parameter = msg.param;
                     OnApplicationInfo(infoEvent); 
                     break;
                  }
                  case PtMsgTyp.PT_MSG_TIME_STAMP:
                  {
                     if (msg.eMsg != IntPtr.Zero)
                     {
                        ApplicationInfoEventArgs infoEvent = new ApplicationInfoEventArgs(msg.typ);
                        PtNameInstance instance = new PtNameInstance(IntPtr.Zero, msg.eMsg);
                        infoEvent.Text = instance.Text;
                        instance.Dispose();
                        OnApplicationInfo(infoEvent); 
                     }
                     break;
                  }
                  case PtMsgTyp.PT_MSG_CLOSE_ALL_RES_WIN:
                  {
                     ApplicationInfoEventArgs infoEvent = new ApplicationInfoEventArgs(msg.typ);
                     infoEvent.Parameter = msg.param;
                     OnApplicationInfo(infoEvent); 
                     break;
                  }
                  case PtMsgTyp.PT_MSG_PP_CHANGED:
                  {
                     if (msg.eMsg != IntPtr.Zero)
                     {
                        ApplicationInfoEventArgs infoEvent = new ApplicationInfoEventArgs(msg.typ);
                        PtNameInstance instance = new PtNameInstance(IntPtr.Zero, msg.eMsg);
                        infoEvent.Text = instance.Text;
                        instance.Dispose();
                        OnApplicationInfo(infoEvent); 
                     }
                     break;
                  }
                  case PtMsgTyp.PT_MSG_APPL_A_HWND:
                  {
                     ApplicationInfoEventArgs infoEvent = new ApplicationInfoEventArgs(msg.typ);
                     infoEvent.Parameter = msg.param;
                     // msg.param is taken as a raw window handle value; while it is zero, minimise
                     // messages leave the screen where it is.
                     A_hwnd = (IntPtr)msg.param;
                     OnApplicationInfo(infoEvent); 
                     break;
                  }
               }
               // Runs after every message, including types the switch ignores, so the handles of
               // unhandled messages are released as well.
               if (msg.eMsg != IntPtr.Zero)
               {
                  ptRunControl.ReleaseHandleElement(msg.eMsg);
               }
               if (msg.lMsg != IntPtr.Zero)
               {
                  ptRunControl.ReleaseHandleList(msg.lMsg);
               }
            }
         }
         // Runs even when no message arrived, so the scale values and AutoScrollMinSize follow the
         // runtime on every tick.
         if (ptRunControl != null)
         {
            PtScreenInfo info;
            info.sizeX = 0;
            info.sizeY = 0;
            info.measureX = 0.0;
            info.measureY = 0.0;
            info.shrink = 0;
            info.sizeChanged = 0;
            ptRunControl.GetScreenInfo(ref info, ScreenUpdateTyp.PSCRI_SIZE_CHANGED);
            // A zero shrink is skipped, so the previous scale values are kept.
            if (info.shrink != 0)
            {
               measureX = info.measureX;
               measureY = info.measureY;
               shrink = info.shrink;
            }
            if (info.sizeChanged == 1)
            {
               if (this.AutoScroll)
               {
                  this.AutoScrollMinSize = new System.Drawing.Size(info.sizeX, info.sizeY);
               }
            }
         }
      }
      /// <summary>
      /// Rebuilds the runtime's stored-picture list as managed elements, each holding a name, the
      /// attribute as internalIndex, and a thumbnail. Before Start it returns an empty list. The
      /// native list stays in listPictureManager for UseStoredPicture.
      /// </summary>
      public List<PictureListElement> GetPictureList()
      {
         List<PictureListElement> pictureList = new List<PictureListElement>();
         if (ptRunControl != null)
         {
            bool cont;
            int loop = 0;
            if (listPictureManager == null)
            {
               listPictureManager = new PtNameInstance();
            }
            // Clears the previous contents before the runtime refills the same list handle.
            listPictureManager.Destroy();
            ptRunControl.FillSelectList(listPictureManager.ListHandle);

            cont = listPictureManager.First();
            int count = listPictureManager.MaxIndex;

            while ((cont == true) && (loop < count))
            {
               PictureListElement pictureme = new PictureListElement();
               loop++;
               pictureme.disclaimer    = listPictureManager.Name;
               pictureme.internalIndex = listPictureManager.Attr;
               int width;
               int height;
               IntPtr rawdata = listPictureManager.GetRawData();
               // Parameters 1 and 2 give the thumbnail size; pixels are read as 32 bits each with
               // a stride of width * 4 bytes, so width 80 gives 320 bytes per row.
               width          = listPictureManager.GetParam(1);
               height         = listPictureManager.GetParam(2);

               if (rawdata != IntPtr.Zero)
               {
                  pictureme.miniBitmap    = new Bitmap(width, height, width * 4, System.Drawing.Imaging.PixelFormat.Format32bppRgb, rawdata);
               }
               else
               {
                  // Elements without raw pixel data get the camera icon from the resources.
                  pictureme.miniBitmap = Resources.KameraIcon; 
               }
              pictureList.Add(pictureme);
               cont = listPictureManager.Next();
            }
         }
         return pictureList;
      }
      /// <summary>
      /// listIndex refers to the list last filled by GetPictureList; before the first such call,
      /// nothing happens.
      /// </summary>
      public void UseStoredPicture(int listIndex)
      {
         if ((ptRunControl != null) && (listPictureManager!= null))
         {
            ptRunControl.Select(listPictureManager.ListHandle, listIndex);
         }
      }

      /// <summary>
      /// Calls the native export directly, whether or not the runtime was started.
      /// </summary>
      public void ShutDownSystemAndPowerOff()
      {
         ShutDownSystem();
      }
      /// <summary>
      /// Maps HTTP server requests onto runtime calls. The result defaults to false, which is
      /// returned when the runtime isn't running or the action is unknown. GetVariable with an
      /// unmatched variable type also returns false, while SetRunMode and SetVariable return true
      /// even when the mode or type matches no case.
      /// </summary>
      private HttpActionResult ActionFromHttpServer(object sender, HttpActionArgs e)
      {
         HttpActionResult result = new HttpActionResult(false);
         switch(e.Action)
         {
            case HttpActionType.Action_SingleMeasurement:
               if (ptRunControl != null)
               {
                  ptRunControl.SingleMeasurement();
                  result = new HttpActionResult(true);
               }
               break;
            case HttpActionType.Action_SetRunMode:
               if (ptRunControl != null)
               {
                  switch (e.RunMode)
                  {
                     case HttpRunMode.RunMode_Setup:
                        ptRunControl.SetMode(PtRunMode.PT_RUN_MODE_SETUP);
                        break;
                     case HttpRunMode.RunMode_Measure:
                        ptRunControl.SetMode(PtRunMode.PT_RUN_MODE_MEASURE);
                        break;
                     case HttpRunMode.RunMode_Live:
                        ptRunControl.SetMode(PtRunMode.PT_RUN_MODE_LIVE);
                        break;
                  }
                  result = new HttpActionResult(true);
               }
               break;
            case HttpActionType.Action_SetVariable:
               if (ptRunControl != null)
               {
                  switch(e.Type)
                  {
                     case HttpVarType.VarType_Value:
                        ptRunControl.SetVariable(e.Name, e.Value);
                        break;
                     case HttpVarType.VarType_String:
                        ptRunControl.SetVariable(e.Name, e.Text);
                        break;
                  }
                  result = new HttpActionResult(true);
               }
               break;
            case HttpActionType.Action_GetVariable:
               if (ptRunControl != null)
               {
                  double val = 0.0;
                  string sval = "";
                  switch(e.Type)
                  {
                     case HttpVarType.VarType_Value:
                        ptRunControl.GetVariable(e.Name, ref val);
                        result = new HttpActionResult(val);
                        break;
                     case HttpVarType.VarType_String:
                        ptRunControl.GetVariable(e.Name, ref sval);
                        result = new HttpActionResult(sval);
                        break;
                  }
               }
               break;
            case HttpActionType.Action_EvalExpression:
               if (ptRunControl != null)
               {
                  string result_string;
                  // The expression text goes to TermToInfo, and the output string it produces
                  // becomes the response.
                  ptRunControl.TermToInfo(e.Text, 1, out result_string, 0, 0);
                  result = new HttpActionResult(result_string);
               }
               break;
         }
         return result;
      }
      /// <summary>
      /// Disposes the timer's container, then stops the runtime and server through Stop, but only
      /// on an explicit dispose while the runtime exists.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         if (disposing && (ptRunControl != null))
         {
            Stop();
         }
         base.Dispose(disposing);
      }
      /// <summary>
      /// The 20 ms interval sets how often timer1_Tick polls the runtime; a Windows Forms timer
      /// starts disabled and is switched on by Start.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         this.timer1 = new System.Windows.Forms.Timer(this.components);
         this.SuspendLayout();
         this.timer1.Interval = 20;
         this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
         this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.Cursor = System.Windows.Forms.Cursors.Cross;
         this.Margin = new System.Windows.Forms.Padding(4);
         this.Name = "Pt2DForm";
         this.Size = new System.Drawing.Size(565, 396);
         this.ResumeLayout(false);
      }
    }
}
