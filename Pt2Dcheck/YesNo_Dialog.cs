/*
 * A small modal prompt set up by its callers through write-only properties. The setters for the
 * label and each text box add the control and resize the window, so the buttons, anchored
 * bottom-right, stay under the newest content. When a run control is given, OK is accepted only if
 * the first box names an item of type PT_NODE_KNOTEN, and the text turns red while it does not.
 * Without a run control, OK always closes the dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Pt2dClient;

namespace Pt2Dcheck
{
  public class YesNo_Dialog : System.Windows.Forms.Form
  {
    private System.Windows.Forms.Button button1;
    private System.Windows.Forms.Button button2;
    private System.Windows.Forms.TextBox textBox1;
    private System.Windows.Forms.TextBox textBox2;
    /// <summary>
    /// Holds its own reference: each DuplicateObject in the setter is matched by a ReleaseObject,
    /// either on replacement or in Dispose.
    /// </summary>
    private PtRunControl runControl = null;

    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Limit applied to both text boxes, including boxes created after MaxTextLenght was set.
    /// </summary>
    private int maxLength = 31;

    public YesNo_Dialog()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
    }

    /// <summary>
    /// Only the Cancel button remains, relabelled "Ok", so in this mode the dialog always closes
    /// with DialogResult.Cancel.
    /// </summary>
    public void OkButtonOnly()
    {
      button1.Visible = false;
      button2.Text = "Ok";
    }


    /// <summary>
    /// Setting DialogResult closes the modal dialog. An item name that fails the check leaves the
    /// dialog open with no message.
    /// </summary>
    private void button1_Click(object sender, System.EventArgs e)
    {
      if (runControl != null)
      {
        if (runControl.GetTypOfItem(textBox1.Text) == PtNodeTyp.PT_NODE_KNOTEN)
          this.DialogResult = DialogResult.OK;
      }
      else
      {
        this.DialogResult = DialogResult.OK;
      }
    }

    private void button2_Click(object sender, System.EventArgs e)
    {
      this.DialogResult = DialogResult.Cancel;
    }

    public String Title
    {
      set
      {
        this.Text = value;
      }
    }

    public String TextOfLabel
    {
      set
      {
        int width;
        Label label1 = new Label();
        label1.Location = new Point(12, 12);
        label1.AutoSize = true;
        this.Controls.Add(label1);
        label1.Text = value;
        // The window is 30 pixels wider than the label and at least 250 wide. The extra 72 pixels
        // of height leave room for the buttons.
        width = label1.Width + 30;
        if (width < 250)
          width = 250;
        ClientSize = new Size(width, label1.Top + label1.Height + 72);
        button1.TabIndex = 1;
        button2.TabIndex = 2;
      }
    }

    public String TextBox1Content
    {
      get 
      {
        if (textBox1 == null)
          return ("");
        else
          return (textBox1.Text); 
      }
      // Each assignment creates and adds a new box at (12, 12). The height follows the second box
      // when one already exists, so the two can be set in either order.
      set
      {
        textBox1 = new TextBox();
        textBox1.Location = new Point (12, 12);
        textBox1.Width = 249;
        textBox1.BorderStyle = BorderStyle.Fixed3D;
        textBox1.Font = new Font("Lucida Console", 12, FontStyle.Regular, GraphicsUnit.Pixel);
        textBox1.MaxLength = maxLength;
        textBox1.KeyPress += new KeyPressEventHandler(textBox1_Enter);
        textBox1.TextChanged += new EventHandler(textBox1_Changed);
        this.Controls.Add(textBox1);
        textBox1.Text = value;
        if (textBox2 == null)
          ClientSize = new Size (ClientSize.Width, textBox1.Top + textBox1.Height + 72);
        else
          ClientSize = new Size(ClientSize.Width, textBox2.Top + textBox2.Height + 72);
        textBox1.TabIndex = 1;
      }
    }

    public String TextBox2Content
    {
      get 
      {
        if (textBox2 == null)
          return ("");
        else
          return (textBox2.Text); 
      }
      set
      {
        textBox2 = new TextBox();
        textBox2.Location = new Point(12, 58);
        textBox2.Width = 249;
        textBox2.Font = new Font("Lucida Console", 12, FontStyle.Regular, GraphicsUnit.Pixel);
        textBox2.BorderStyle = BorderStyle.Fixed3D;
        textBox2.MaxLength = maxLength;
        this.Controls.Add(textBox2);
        textBox2.Text = value;
        ClientSize = new Size(ClientSize.Width, textBox2.Top + textBox2.Height + 72);
      }
    }

    /// <summary>
    /// A negative value keeps the old limit but is still applied to existing boxes.
    /// </summary>
    public int MaxTextLenght
    {
      set
      {
        if (value >= 0)
          maxLength = value;
        if (textBox1 != null)
          textBox1.MaxLength = maxLength;
        if (textBox2 != null)
          textBox2.MaxLength = maxLength;
      }
    }

    public PtRunControl RunControl
    {
      set
      {
        if (runControl != null)
          runControl.ReleaseObject();
        runControl = value;
        if (runControl != null)
          runControl.DuplicateObject();
      }
    }

    /// <summary>
    /// The colour is assigned only when it differs, so typing does not trigger needless repaints.
    /// </summary>
    private void textBox1_Changed(object sender, EventArgs e)
    {
      if ((runControl != null) && (textBox1 != null))
      {
        Color textColor;
        if (runControl.GetTypOfItem(textBox1.Text) == PtNodeTyp.PT_NODE_KNOTEN)
          textColor = Color.Black;
        else
          textColor = Color.Red;
        if (textBox1.ForeColor != textColor)
          textBox1.ForeColor = textColor;
      }
    }

    /// <summary>
    /// Enter (character 13) acts as OK only when there is no second box, and it follows the same
    /// item check as the OK button.
    /// </summary>
    private void textBox1_Enter(object sender, KeyPressEventArgs e)
    {
      if ((textBox2 == null) && (e.KeyChar == (char)13))
      {
        if (runControl != null)
        {
          if (runControl.GetTypOfItem(textBox1.Text) == PtNodeTyp.PT_NODE_KNOTEN)
            this.DialogResult = DialogResult.OK;
        }
        else
        {
          this.DialogResult = DialogResult.OK;
        }
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
      // The release runs after base.Dispose, and the field is then cleared so a second Dispose
      // does not release it again.
      if (runControl != null)
        runControl.ReleaseObject();
      runControl = null;
    }

    #region Windows Form Designer generated code
    private void InitializeComponent()
    {
      this.button1 = new System.Windows.Forms.Button();
      this.button2 = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // button1
      // 
      this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.button1.Location = new System.Drawing.Point(121, 27);
      this.button1.Name = "button1";
      this.button1.Size = new System.Drawing.Size(61, 23);
      this.button1.TabIndex = 2;
      this.button1.Text = "Ok";
      this.button1.UseVisualStyleBackColor = true;
      this.button1.Click += new System.EventHandler(this.button1_Click);
      // 
      // button2
      // 
      this.button2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.button2.Location = new System.Drawing.Point(200, 27);
      this.button2.Name = "button2";
      this.button2.Size = new System.Drawing.Size(61, 23);
      this.button2.TabIndex = 3;
      this.button2.Text = "Cancel";
      this.button2.UseVisualStyleBackColor = true;
      this.button2.Click += new System.EventHandler(this.button2_Click);
      // 
      // YesNo_Dialog
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(284, 75);
      this.ControlBox = false;
      this.Controls.Add(this.button2);
      this.Controls.Add(this.button1);
      this.Name = "YesNo_Dialog";
      this.Text = "YesNo_Dialog";
      this.ResumeLayout(false);

    }
    #endregion
  }
}
