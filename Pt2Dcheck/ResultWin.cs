/*
 * Shows a running tally of results and the detail lines of the latest one. DisplayResult counts
 * each result as good or not, updates the three status labels and stores the result for OnPaint.
 * OnPaint draws each of its items as a row of name, coloured text and comment. The window's bounds
 * can be saved to a 16-byte file named from PathToPersistence and PP_Name, and ResultWin_Shown
 * restores them. Closing the form raises NotifyResWinClosed with the window's name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Pt2DClasses;

namespace Pt2Dcheck
{
  public delegate void NotifyResWinClosedEventHandler(object sender, NotifyResWinClosedEventArgs e);

  /// <summary>
  /// Carries the name of the result window that is closing, so a listener can tell which window it
  /// was.
  /// </summary>
  public class NotifyResWinClosedEventArgs : System.EventArgs
  {
    string ppName = "";
    public NotifyResWinClosedEventArgs(string _ppName) { this.ppName = _ppName; }
    public string PP_Name { get { return (ppName); } }
  }

  public class ResultWin : System.Windows.Forms.Form
  {
    private string ppName = "";
    private string pathToPersistence = "";
    /// <summary>
    /// Latest result handed to DisplayResult; OnPaint draws only this one.
    /// </summary>
    private ResultEventArgs result = new ResultEventArgs("", 0, 0);
    private int count;
    private int good;
    private System.Drawing.Font font10 = null;
    private System.Drawing.Font font08 = null;
    private float incX;
    private float incX08;
    /// <summary>
    /// Seventeen solid colours. An item's GetParam(0) selects the text colour by index, so values
    /// outside 0 to 16 throw in OnPaint. Index 15 (white) fills the window and 16 (light grey)
    /// fills each row.
    /// </summary>
    private Brush[] brushTab = null;
    /// <summary>
    /// Raw font parameter behind the current fonts, kept to detect when the fonts must be rebuilt.
    /// </summary>
    private int fontParameter;


    private System.ComponentModel.IContainer components;

    public ResultWin()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

      this.Text = "Result";
      ppName = "";
      count = 0;
      good = 0;
      if (brushTab == null)
      {
        brushTab = new Brush[17];
        brushTab[0] = new SolidBrush(Color.FromArgb(0, 0, 0));
        brushTab[1] = new SolidBrush(Color.FromArgb(0, 0, 128));
        brushTab[2] = new SolidBrush(Color.FromArgb(0, 128, 0));
        brushTab[3] = new SolidBrush(Color.FromArgb(0, 128, 128));
        brushTab[4] = new SolidBrush(Color.FromArgb(128, 0, 0));
        brushTab[5] = new SolidBrush(Color.FromArgb(128, 0, 128));
        brushTab[6] = new SolidBrush(Color.FromArgb(128, 128, 0));
        brushTab[7] = new SolidBrush(Color.FromArgb(192, 192, 192));
        brushTab[8] = new SolidBrush(Color.FromArgb(128, 128, 128));
        brushTab[9] = new SolidBrush(Color.FromArgb(0, 0, 255));
        brushTab[10] = new SolidBrush(Color.FromArgb(0, 255, 0));
        brushTab[11] = new SolidBrush(Color.FromArgb(0, 255, 255));
        brushTab[12] = new SolidBrush(Color.FromArgb(255, 0, 0));
        brushTab[13] = new SolidBrush(Color.FromArgb(255, 0, 255));
        brushTab[14] = new SolidBrush(Color.FromArgb(255, 255, 0));
        brushTab[15] = new SolidBrush(Color.FromArgb(255, 255, 255));
        brushTab[16] = new SolidBrush(Color.FromArgb(240, 240, 240));
      }
    }

    /// <summary>
    /// A name of zero or one character leaves the caption as plain "Result".
    /// </summary>
    public String PP_Name
    {
      get { return (ppName); }
      set 
      { 
        ppName = value;
        if (ppName.Length > 1)
          Text = "Result_" + ppName;
        else
          Text = "Result";
      }
    }

    /// <summary>
    /// Used as a plain prefix of the file name, so it must end with a directory separator itself.
    /// </summary>
    public String PathToPersistence
    {
      set { pathToPersistence = value; }
    }

    /// <summary>
    /// Writes Left, Top, Width and Height as four Int32 values, 16 bytes in all. ResultWin_Shown
    /// reads them back in the same order and checks for that length.
    /// </summary>
    private void toolStripSplitButton1_ButtonClick(object sender, System.EventArgs e)
    {
      Stream fStream = new FileStream(pathToPersistence + "Result_" + ppName + ".ptf", FileMode.Create, FileAccess.Write,
                                       FileShare.None);
      BinaryWriter writer = new BinaryWriter(fStream);
      writer.Write(this.Bounds.Left);
      writer.Write(this.Bounds.Top);
      writer.Write(this.Bounds.Width);
      writer.Write(this.Bounds.Height);
      writer.Flush();
      fStream.Close();
    }

    public void DisplayResult (Pt2DClasses.ResultEventArgs _result)
    {
      double procOk = 0;
      string format = "";
      // A Result of 0 counts as good. For example, 3 good out of 4 gives procOk = 300 / 4 = 75.
      if (_result.Result == 0)
      {
        good++;
        count++;
        if (count > 0)
        {
          procOk = (double)(good * 100);
          procOk /= count;
        }
        toolStripStatusLabel2.Text = good.ToString();
      }
      else
      {
        count++;
        if (count > 0)
        {
          procOk = (double)(good * 100);
          procOk /= count;
        }
      }
      toolStripStatusLabel1.Text = count.ToString();
      // Decimals grow with the count: 80 results give "F0", 250 give "F1" (such as "80.0%") and
      // 1000 or more give "F2".
      if (count < 100)
        format = "F0";
      else if (count < 1000)
        format = "F1";
      else
        format = "F2";
      toolStripStatusLabel3.Text = procOk.ToString(format) + "%";

      result = _result;
      Invalidate(ClientRectangle);
    }

    protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
    {
      Point p = new Point(8, 0);
      int i;
      Graphics g = e.Graphics;
      int height = 20;
      int yOffset = 0;
      base.OnPaint(e);
      g.FillRectangle(brushTab[15], e.ClipRectangle);

      // The first item's GetParam(2) sets the fonts for every row. Row height is the large font's
      // height plus 3, and each row moves p.Y down by that amount.
      for (i = 0; i < result.ResultItems.Count; i++)
      {
        int color = result.ResultItems[i].GetParam(0);
        if (i == 0)
        {
          // The fonts are made again only when the raw parameter changes, and the old ones go.
          if ((font10 == null) || result.ResultItems[i].GetParam(2) != fontParameter)
          {
            int fontsize = result.ResultItems[i].GetParam(2);
            fontParameter = fontsize;
            if (font10 != null)
            {
              font10.Dispose();
              font08.Dispose();
            }
            // The low bit of the parameter selects bold and the rest is the pixel size. For 21:
            // bold, size 20, and the small font is (int)(21 * 0.8) = 16. Clamping gives sizes 8/8
            // below 8 and 32/26 above 32.
            int fontsize08 = (int)(fontsize * 0.8);
            int fontStyle = fontsize & 1;
            fontsize = fontsize & ~1;
            if (fontsize < 8)
            {
              fontsize = 8;
              fontsize08 = 8;
            }
            if (fontsize > 32)
            {
              fontsize = 32;
              fontsize08 = 26;
            }
            font10 = new Font("Lucida Console", fontsize, (fontStyle == 0) ? FontStyle.Regular : FontStyle.Bold, GraphicsUnit.Pixel);
            // Subtracting the width of "H" from that of "H0123456789" removes the padding
            // MeasureString adds. Dividing by 10 gives the advance of one character of this
            // fixed-pitch font.
            SizeF aSize = g.MeasureString("H0123456789", font10);
            SizeF aSize2 = g.MeasureString("H", font10);
            incX = (aSize.Width - aSize2.Width) / 10;
            font08 = new Font("Lucida Console", fontsize08, (fontStyle == 0) ? FontStyle.Regular : FontStyle.Bold, GraphicsUnit.Pixel);
            aSize = g.MeasureString("H0123456789", font08);
            aSize2 = g.MeasureString("H", font08);
            incX08 = (aSize.Width - aSize2.Width) / 10;
          }
          height = font10.Height + 3;
          // Small-font text is drawn lower by a fifth of the large font's size, so it sits level
          // with the large text.
          yOffset = (int)((float)font10.Size * 0.2);
        }
        // The grey band starts one pixel down and is one pixel short, which leaves a white line
        // between rows.
        g.FillRectangle(brushTab[16], new Rectangle(0, p.Y + 1, ClientRectangle.Width, height - 1));
        // The name is padded to 18 characters plus " =", and the pen then moves 21 small-font
        // characters to the right. The coloured text is followed by one blank large-font character
        // before the comment.
        g.DrawString(String.Format("{0,-18} =", result.ResultItems[i].Name), font08, brushTab[0], p.X, p.Y + 2 + yOffset);
        p.X += (int)((float)21 * incX08);
        g.DrawString(result.ResultItems[i].Text, font10, brushTab[color], p.X, p.Y + 2);
        p.X += (int)((float)(result.ResultItems[i].Text.Length + 1) * incX);
        g.DrawString(result.ResultItems[i].Comment, font08, brushTab[0], p.X, p.Y + 2 + yOffset);
        p.X = 8;
        p.Y += height;
      }
    }

    private void ResultWin_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
    {
      OnNotifyResWinClosed();
    }

    public event NotifyResWinClosedEventHandler NotifyResWinClosed;

    /// <summary>
    /// The window's name goes out with the event so the listener can tell which window closed.
    /// </summary>
    private void OnNotifyResWinClosed()
    {
      if (NotifyResWinClosed != null)
        NotifyResWinClosed(this, new NotifyResWinClosedEventArgs(ppName));
    }


    /// <summary>
    /// The saved bounds are applied only when the file is exactly 16 bytes long. Only a missing
    /// file is ignored; any other I/O error is not caught here.
    /// </summary>
    private void ResultWin_Shown(object sender, System.EventArgs e)
    {
      try
      {
        Stream fStream = new FileStream(pathToPersistence + "Result_" + ppName + ".ptf", FileMode.Open, FileAccess.Read,
                                         FileShare.Read);
        Rectangle bounds = Rectangle.Empty;
        bool valid = (fStream.Length == 16);
        if (valid)
        {
          BinaryReader reader = new BinaryReader(fStream);
          bounds = new Rectangle(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32());
        }
        fStream.Close();
        if (valid)
          this.SetBounds(bounds.Left, bounds.Top, bounds.Width, bounds.Height);
      }
      catch (FileNotFoundException)
      {
      }
    }


    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        // Both fonts are always created together, so checking font10 covers font08. brushTab is
        // always filled by the constructor.
        if (font10 != null)
        {
          font10.Dispose();
          font08.Dispose();
        }
        foreach (Brush brush in brushTab)
          brush.Dispose();
        if (components != null)
          components.Dispose();
      }
      base.Dispose( disposing );
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.statusStrip1 = new System.Windows.Forms.StatusStrip();
      this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
      this.toolStripStatusLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
      this.toolStripStatusLabel3 = new System.Windows.Forms.ToolStripStatusLabel();
      this.toolStripSplitButton1 = new System.Windows.Forms.ToolStripSplitButton();
      this.statusStrip1.SuspendLayout();
      this.SuspendLayout();
      // 
      // statusStrip1
      // 
      this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1,
            this.toolStripStatusLabel2,
            this.toolStripStatusLabel3,
            this.toolStripSplitButton1});
      this.statusStrip1.Location = new System.Drawing.Point(0, 240);
      this.statusStrip1.Name = "statusStrip1";
      this.statusStrip1.Size = new System.Drawing.Size(406, 22);
      this.statusStrip1.TabIndex = 0;
      this.statusStrip1.Text = "statusStrip1";
      // 
      // toolStripStatusLabel1
      // 
      this.toolStripStatusLabel1.AutoSize = false;
      this.toolStripStatusLabel1.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
      this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
      this.toolStripStatusLabel1.Size = new System.Drawing.Size(80, 17);
      this.toolStripStatusLabel1.Text = "0";
      this.toolStripStatusLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // toolStripStatusLabel2
      // 
      this.toolStripStatusLabel2.AutoSize = false;
      this.toolStripStatusLabel2.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
      this.toolStripStatusLabel2.Name = "toolStripStatusLabel2";
      this.toolStripStatusLabel2.Size = new System.Drawing.Size(80, 17);
      this.toolStripStatusLabel2.Text = "0";
      this.toolStripStatusLabel2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // toolStripStatusLabel3
      // 
      this.toolStripStatusLabel3.AutoSize = false;
      this.toolStripStatusLabel3.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
      this.toolStripStatusLabel3.Name = "toolStripStatusLabel3";
      this.toolStripStatusLabel3.Size = new System.Drawing.Size(50, 17);
      this.toolStripStatusLabel3.Text = "0%";
      this.toolStripStatusLabel3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // toolStripSplitButton1
      // 
      this.toolStripSplitButton1.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
      this.toolStripSplitButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripSplitButton1.Image = Resource1.StorePosSize;
      this.toolStripSplitButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.toolStripSplitButton1.Name = "toolStripSplitButton1";
      this.toolStripSplitButton1.Size = new System.Drawing.Size(32, 20);
      this.toolStripSplitButton1.ButtonClick += new System.EventHandler(this.toolStripSplitButton1_ButtonClick);
      // 
      // ResultWin
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(406, 262);
      this.Controls.Add(this.statusStrip1);
      this.Name = "ResultWin";
      this.Text = "ResultWin";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ResultWin_FormClosing);
      this.Shown += new System.EventHandler(this.ResultWin_Shown);
      this.statusStrip1.ResumeLayout(false);
      this.statusStrip1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    private System.Windows.Forms.StatusStrip statusStrip1;
    private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
    private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel2;
    private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel3;
    private System.Windows.Forms.ToolStripSplitButton toolStripSplitButton1;
  }
}
