/*
 * Shows an on-screen 4x4 keypad that is hidden until RunNumberGrid is called, and reports each key
 * press to one subscriber through the NumberGridKeyPress event. The constructor fills a character
 * table and lays out sixteen buttons. The right-hand column holds the BACK, SHIFT, PAGE and ENTER
 * buttons, and the other twelve show characters from the table. SHIFT and PAGE change which table
 * column ChangeButtonText copies onto those twelve buttons. ENTER sends a carriage return, hides
 * the panel and drops the subscriber, so each RunNumberGrid call serves one entry.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace FenreRel
{
	[ToolboxBitmap(typeof(NumberGrid), "Bitmap.NumberGrid"), DefaultEvent("KeyPress")]
	public class NumberGrid : System.Windows.Forms.Panel
	{
	  /// <summary> 
	  /// Required designer variable.
	  /// </summary>
	  private System.ComponentModel.Container components = null;

	  /// <summary>
	  /// Holds 0 or 1; ziffern_ClickShift toggles it, and it selects which half of the table's
	  /// eight columns is shown.
	  /// </summary>
	  private int shift;
	  /// <summary>
	  /// Runs from 0 to maxPage-1 and wraps to 0 in ziffern_ClickPage.
	  /// </summary>
	  private int page;
	  private int maxPage;
	  private int maxButton;

	  /// <summary>
	  /// Indexed by [button index, page + maxPage*shift], so columns 0-3 are the unshifted pages
	  /// and 4-7 the shifted ones.
	  /// </summary>
	  private String[,] keyTable;
		
		
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
	  protected override void Dispose( bool disposing )
	  {
		if( disposing )
		{
		  if (components != null) 
		  {
			components.Dispose();
		  }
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
			this.SuspendLayout();
			// 
			// NumberGrid
			// 
			this.Name = "NumberGrid";
			this.Size = new System.Drawing.Size(210, 210);
			this.ResumeLayout(false);
		}
	  #endregion


		//---------------------------------------------------------------
		// Constructor
		public NumberGrid()
		{
			
		  maxPage=4;
		  maxButton=16;
		  // Sixteen rows, one per button, and eight columns, which is maxPage times the two shift
		  // states.
		  keyTable = new String[maxButton, 8];
		
		  keyTable[0,0]="1";
		  keyTable[0,1]="A";
		  keyTable[0,2]="M";
		  keyTable[0,3]="Y";
		  keyTable[0,4]="!";
		  keyTable[0,5]="a";
		  keyTable[0,6]="m";
		  keyTable[0,7]="y";

		  keyTable[1,0]="2";
		  keyTable[1,1]="B";
		  keyTable[1,2]="N";
		  keyTable[1,3]="Z";
		  keyTable[1,4]="\"";
		  keyTable[1,5]="b";
		  keyTable[1,6]="n";
		  keyTable[1,7]="z";

		  keyTable[2,0]="3";
		  keyTable[2,1]="C";
		  keyTable[2,2]="O";
		  keyTable[2,3]="Ä";
		  keyTable[2,4]="§";
		  keyTable[2,5]="c";
		  keyTable[2,6]="o";
		  keyTable[2,7]="ä";

		  keyTable[3,0]=" ";
		  keyTable[3,1]=" ";
		  keyTable[3,2]=" ";
		  keyTable[3,3]=" ";
		  keyTable[3,4]=" ";
		  keyTable[3,5]=" ";
		  keyTable[3,6]=" ";
		  keyTable[3,7]=" ";

		  
		  keyTable[4,0]="4";
		  keyTable[4,1]="D";
		  keyTable[4,2]="P";
		  keyTable[4,3]="Ö";
		  keyTable[4,4]="$";
		  keyTable[4,5]="d";
		  keyTable[4,6]="p";
		  keyTable[4,7]="ö";

		  keyTable[5,0]="5";
		  keyTable[5,1]="E";
		  keyTable[5,2]="Q";
		  keyTable[5,3]="Ü";
		  keyTable[5,4]="%";
		  keyTable[5,5]="e";
		  keyTable[5,6]="q";
		  keyTable[5,7]="ü";

		  keyTable[6,0]="6";
		  keyTable[6,1]="F";
		  keyTable[6,2]="R";
		  keyTable[6,3]=":";
		  // A Button treats a single & as a mnemonic marker, so "&&" shows one ampersand, while a
		  // click still sends '&', the first character of the text.
		  keyTable[6,4]="&&";
		  keyTable[6,5]="f";
		  keyTable[6,6]="r";
		  keyTable[6,7]=";";

		  keyTable[7,0]=" ";
		  keyTable[7,1]=" ";
		  keyTable[7,2]=" ";
		  keyTable[7,3]=" ";
		  keyTable[7,4]=" ";
		  keyTable[7,5]=" ";
		  keyTable[7,6]=" ";
		  keyTable[7,7]=" ";

		  keyTable[8,0]="7";
		  keyTable[8,1]="G";
		  keyTable[8,2]="S";
		  keyTable[8,3]="*";
		  keyTable[8,4]="/";
		  keyTable[8,5]="g";
		  keyTable[8,6]="s";
		  keyTable[8,7]=">";

		  keyTable[9,0]="8";
		  keyTable[9,1]="H";
		  keyTable[9,2]="T";
		  keyTable[9,3]="?";
		  keyTable[9,4]="(";
		  keyTable[9,5]="h";
		  keyTable[9,6]="t";
		  keyTable[9,7]="<";

		  keyTable[10,0]="9";
		  keyTable[10,1]="I";
		  keyTable[10,2]="U";
		  keyTable[10,3]="_";
		  keyTable[10,4]=")";
		  keyTable[10,5]="i";
		  keyTable[10,6]="u";
		  keyTable[10,7]="'";

		  keyTable[11,0]=" ";
		  keyTable[11,1]=" ";
		  keyTable[11,2]=" ";
		  keyTable[11,3]=" ";
		  keyTable[11,4]=" ";
		  keyTable[11,5]=" ";
		  keyTable[11,6]=" ";
		  keyTable[11,7]=" ";

		  keyTable[12,0]="-";
		  keyTable[12,1]="J";
		  keyTable[12,2]="V";
		  keyTable[12,3]=" ";
		  keyTable[12,4]="+";
		  keyTable[12,5]="j";
		  keyTable[12,6]="v";
		  keyTable[12,7]=" ";

		  keyTable[13,0]="0";
		  keyTable[13,1]="K";
		  keyTable[13,2]="W";
		  keyTable[13,3]=" ";
		  keyTable[13,4]="=";
		  keyTable[13,5]="k";
		  keyTable[13,6]="w";
		  keyTable[13,7]=" ";

		  keyTable[14,0]=".";
		  keyTable[14,1]="L";
		  keyTable[14,2]="X";
		  keyTable[14,3]=" ";
		  keyTable[14,4]=",";
		  keyTable[14,5]="l";
		  keyTable[14,6]="x";
		  keyTable[14,7]=" ";

		  keyTable[15,0]=" ";
		  keyTable[15,1]=" ";
		  keyTable[15,2]=" ";
		  keyTable[15,3]=" ";
		  keyTable[15,4]=" ";
		  keyTable[15,5]=" ";
		  keyTable[15,6]=" ";
		  keyTable[15,7]=" ";
		
		  this.BackColor=System.Drawing.Color.LightGray;
		  this.ForeColor=System.Drawing.Color.LightGray;

		  InitializeComponent();
		  
		  System.Drawing.Size buttonSize = new Size();
		  System.Drawing.Point buttonLocation = new Point();

		  System.Drawing.Font buttonFont = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 14.0F);
		  System.Drawing.Font buttonFont2 = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 7.0F);

			this.Width=210;
			this.Height=210;

			buttonSize.Width=48;
			buttonSize.Height=48;

			
			
			// Fills the grid row by row, so button i sits at row i/4 and column i%4.
			for(int i=0; i<maxButton; i++)
			{
				int row=i/4;
				int col=i%4;
					
				Button newButton = new Button();
				newButton.BackColor=System.Drawing.Color.LightGray;
				newButton.ForeColor=System.Drawing.Color.Black;

				newButton.Font=buttonFont;
				newButton.Text=" ";

				// Each cell is 54 pixels, a 48-pixel button plus a 6-pixel gap, so four cells take
				// 216 pixels, a little more than the 210-pixel panel.
				buttonLocation.X=col*54;
				buttonLocation.Y=row*54;

				newButton.Location=buttonLocation;
				newButton.Size=buttonSize;

	
				// Indices 3, 7, 11 and 15 are the last button of each row, and ChangeButtonText
				// skips these same indices.
				switch(i)
				{
				  case 3: {
						newButton.Font=buttonFont2;
						newButton.Text="BACK";
						newButton.Click += new EventHandler(this.ziffern_ClickBackSpace);
						break;
					  }
				  case 7: {
						newButton.Font=buttonFont2;
						newButton.Text="SHIFT";
						newButton.Click += new EventHandler(this.ziffern_ClickShift);
						break;
					  }			
				  case 11: {
						newButton.Font=buttonFont2;
						newButton.Text="PAGE";
						newButton.Click += new EventHandler(this.ziffern_ClickPage);
						break;
					  }
				  case 15: {
						newButton.Font=buttonFont2;
						newButton.Text="ENTER";
						newButton.Click += new EventHandler(this.ziffern_ClickOk);
						break;
					  }
				  default: {
						newButton.Font=buttonFont;
						newButton.Click += new EventHandler(this.ziffern_Click);
						break;
					  }
				}

				// The order of adding matters, because ChangeButtonText looks up button i as
				// Controls[i].
				this.Controls.Add(newButton);		
			}

			// Fills in the labels for shift 0 and page 0, which means table column 0.
			ChangeButtonText();
			// Keeps the keypad hidden until RunNumberGrid shows it.
			Visible=false;
		}


		// ---------------------------------------------- 

		public delegate void NumberGridKeyPressEventHandler(object sender, KeyPressEventArgs e);
		public event NumberGridKeyPressEventHandler NumberGridKeyPress;

		protected void OnNumberGridKeyPress(KeyPressEventArgs e)
		{
			if(NumberGridKeyPress!=null)
				NumberGridKeyPress(this,e);
		}

		private void ziffern_Click(object sender, System.EventArgs e)
		{
			Button que=(Button) sender;
			// Sends the first character of the label. A blank key sends a space, because its label
			// is a single space.
			OnNumberGridKeyPress(new KeyPressEventArgs(que.Text.ToCharArray()[0]));
		}

		private void ziffern_ClickBackSpace(object sender, System.EventArgs e)
		{
			// Sends a backspace character, so the subscriber must handle deleting on its own.
			OnNumberGridKeyPress(new KeyPressEventArgs('\b')); 
		}

		private void ziffern_ClickShift(object sender, System.EventArgs e) 
		{
			// After a toggle the labels are refreshed right away. For example, shift 1 on page 2
			// reads column 6, so button 0 shows "m".
			if(shift==0) shift=1;
			else shift=0;
			ChangeButtonText();
		}

		private void ziffern_ClickPage(object sender, System.EventArgs e) 
		{
			// Pressing PAGE four times returns to page 0.
			page++;
			if(page>=maxPage)
				page=0;
			ChangeButtonText();
		}

		private void ziffern_ClickOk(object sender, System.EventArgs e)
		{
			// The subscriber gets the carriage return before the panel hides and the handler is
			// removed.
			OnNumberGridKeyPress(new KeyPressEventArgs('\r')); 
			Visible=false;
			// Clearing the event means later clicks reach no one until RunNumberGrid attaches a
			// new handler.
			NumberGridKeyPress=null;
		}

		private void ChangeButtonText()
		{
			for(int i=0; i<maxButton; i++)
			{
				Button que=(Button) Controls[i];

				switch(i)
				{
					case 3:
					case 7:
					case 11:
					case 15:
						break;
					// For example, page 1 with shift 0 reads column 1, so buttons 0, 1 and 2 show
					// "A", "B" and "C".
					default: que.Text=keyTable[i, page+maxPage*shift]; break;
				}
			}
		}


		public void RunNumberGrid(NumberGridKeyPressEventHandler handler)
		{
			// Removing earlier handlers first means only the handler given here hears this entry.
			NumberGridKeyPress=null;
			this.NumberGridKeyPress+=handler;	

			this.Visible=true;
		}
	}


}
