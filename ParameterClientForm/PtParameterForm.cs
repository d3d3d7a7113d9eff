/*
 * Builds a parameter dialog at run time from a table read through IControlTableAccess, and writes
 * the edited values back to that table. OpenParameterForm selects an item and reads each row's
 * screen info and current value. Each input row becomes labels, text boxes, combo boxes, check
 * boxes, group boxes, pictures or tab pages, placed by a moving cursor and recorded in objectList.
 * While the form is shown, checkBox_Click enables or disables dependent inputs, and
 * resultBox_Changed refreshes a computed preview through TermToInfo. On Ok, button1_Click checks
 * each text with the ConvertTo helpers, writes it with the matching SetValue call and then commits
 * once. Cancel and closing only hide the form, so each use needs OpenParameterForm first and then
 * Ok or Cancel, because both clear the shared pControl field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ParamAccess;
using System.Resources;

namespace ParameterClientForm
{
    public partial class PtParameterForm : Form
    {
        /// <summary>
        /// One entry per generated input, linking the table row to its controls. Label, edit, info
        /// and result objects stay null where the row type does not use them. Write-back on Ok
        /// walks these entries in the order they were added.
        /// </summary>
        public class RelationObjectTableElement
        {
            /// <summary>
            /// Row type copied from the screen info. button1_Click and checkBox_Click switch on it
            /// to decide which concrete control types the object fields hold.
            /// </summary>
            public PtParamTableType type;
            /// <summary>
            /// Table row index used for GetScreenInfo, GetValue and SetValue calls. For enum
            /// combos, Ok uses it to read the row's list again.
            /// </summary>
            public int tabelIndex;
            /// <summary>
            /// The control fields are typed object, so every use casts them to the control type
            /// that the row type creates, and a cast that does not match throws. Label and info
            /// objects are Labels, the result object is a TextBox, and the edit object varies by
            /// row type.
            /// </summary>
            public object labelObject;
            /// <summary>
            /// The control whose state is written back on Ok. For flag and radio rows it is the
            /// GroupBox, whose children hold the choices. checkBox_Click toggles its Enabled
            /// property.
            /// </summary>
            public object editObject;
            /// <summary>
            /// For numeric rows the text of this label is shown next to the edit box and is also
            /// passed to the ConvertTo helpers as the allowed range.
            /// </summary>
            public object infoObject;
            /// <summary>
            /// Only result box rows set this field. resultBox_Changed checks it for null before
            /// writing the computed text.
            /// </summary>
            public object resultObject;
            /// <summary>
            /// Comma-separated list of dependID values. checkBox_Click reads it only for check box
            /// rows, and the matching elements follow that box's checked state.
            /// </summary>
            public string dependString;
            /// <summary>
            /// Identity of this row for dependency lists. checkBox_Click compares whole strings, so
            /// " 12" with a leading space would not match "12".
            /// </summary>
            public string dependID;

            /// <summary>
            /// Copies the fields that every row type shares. OpenParameterForm then stores the row
            /// index and creates the controls for this type.
            /// </summary>
            public RelationObjectTableElement(PtParamScreenInfo _pInfo)
            {
                this.type = _pInfo.type;
                // Stays -1 until the builder stores the table row index. That index is the one
                // passed to every SetValue call on Ok.
                this.tabelIndex = -1;
                this.labelObject = null;
                this.editObject = null;
                this.infoObject = null;
                this.resultObject = null;
                this.dependString = _pInfo.dependString;
                // Decimal text of numberID, e.g. 12 becomes "12". It is compared as a string
                // against the entries of a check box's dependString in checkBox_Click.
                this.dependID = string.Format("{0:D}", _pInfo.numberID);
            }
        }

        /// <summary>
        /// Set by OpenParameterForm and cleared by Ok and Cancel. Until the next open, the handlers
        /// see null, and the Ok write-back checks for it in each case.
        /// </summary>
        private IControlTableAccess pControl;
        /// <summary>
        /// Created once in the constructor and shared by the double display in OpenParameterForm
        /// and the parsing in ConvertToDouble.
        /// </summary>
        private System.Globalization.NumberFormatInfo nfi;
        /// <summary>
        /// Rebuilt on every open, in table order. checkBox_Click, resultBox_Changed and Ok search
        /// or walk it from start to end.
        /// </summary>
        private List<RelationObjectTableElement> objectList;

        /// <summary>
        /// Inputs and result fields share this 12 px fixed-pitch font.
        /// </summary>
        private Font inputFont = new Font("Lucida Console", 12.0f, FontStyle.Regular, GraphicsUnit.Pixel);

        /// <summary>
        /// Prepares the number format and the element list, so that OpenParameterForm can be called
        /// any number of times on the same instance.
        /// </summary>
        public PtParameterForm()
        {
            InitializeComponent();

            // A German culture with '.' as decimal separator and no group separator makes doubles
            // display and parse as e.g. "1234.5" whatever the machine culture is. Passing false
            // ignores user overrides of the culture. The same nfi is used for formatting and
            // parsing, so values round-trip.
            System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("de-DE", false);
            // The culture is built with its constructor, so its NumberFormat can be changed. The
            // changes below would throw on a read-only culture such as
            // CultureInfo.InvariantCulture.
            nfi = ci.NumberFormat;
            nfi.NumberDecimalSeparator = ".";
            nfi.NumberGroupSeparator = "";

            // An empty list at construction, so a form that was never opened has nothing to write
            // back.
            this.objectList = new List<ParameterClientForm.PtParameterForm.RelationObjectTableElement>();
        }

        /// <summary>
        /// Rebuilds the whole form from the selected item's table. px and py form the placement
        /// cursor, while sumWidth and sumHeight collect the rightmost and lowest edges, with a
        /// minimum width of 180.
        /// </summary>
        public void OpenParameterForm(IControlTableAccess _pControl, string itemName)
        {
            // i is the table row. j and k are scratch values that hold right and bottom edges, and
            // serve as loop counters inside some cases.
            int i, j, k;
            int px, py;
            // Starting sumWidth at 180 gives the client area a minimum width of 200 once the 20 px
            // margin is added, which leaves room for the two buttons.
            int sumWidth = 180;
            int sumHeight = 10;
            
            // A Text row later in the table can replace this title.
            this.Text = itemName;

            // This local shadows the form's own Controls. A tab entry redirects it to that tab
            // page's collection, so every later item lands on that page. The Ok and Cancel buttons
            // use this.Controls to stay on the form itself.
            Control.ControlCollection Controls = this.Controls;
            // Clearing both lists lets the same form be reopened for another item without keeping
            // old controls or elements. The old controls are disposed, and with them their images.
            foreach (Control control in Controls.Cast<Control>().ToArray()) control.Dispose();
            // The ToArray copy above lets the loop dispose controls while the collection changes.
            // Clear then leaves the form empty before new controls are added.
            Controls.Clear();
            // Old elements refer to the disposed controls, so they must go before new rows are
            // added.
            this.objectList.Clear();

            // Stored before any reads, because the handlers and Ok use this field and not the
            // parameter.
            this.pControl = _pControl;
            // The item is selected before MaxTableItems and the screen rows are read.
            this.pControl.SelectItem(itemName);
            // Read after SelectItem, because it is the row count of the selected item and bounds
            // the loop below.
            int MaxTableItems = this.pControl.MaxTableItems;

            // Stays null until the first tab row. It also decides whether the tab control's height
            // and the extra 32 px below the content are applied at the end.
            TabControl pTabControl = null;
            // The cursor starts at the same 16 px left margin that each placed item resets px to.
            px = 16;
            py = 8;
            // Top of the most recently placed item. A Nextrow entry returns the cursor to it so
            // the next item sits beside it.
            int pyRow = py;

            // Each row is read once, in order. Layout rows only move the cursor, so row order
            // decides placement.
            for (i = 0; i < MaxTableItems; i++)
            {
                // The screen info carries the row's type, label, list text, position and size.
                // GetValue calls below read the current value of the same row.
                PtParamScreenInfo pInfo = this.pControl.GetScreenInfo(i);

                // Layout and input cases end with continue. Only the Text case falls out of the
                // switch to set the title.
                switch (pInfo.type)
                {
                    // End-of-table rows are skipped, not treated as a stop. The loop always runs
                    // to MaxTableItems.
                    case PtParamTableType.PtIoEndOfTable:
                        continue;
                    case PtParamTableType.PtIoPosition:
                        // posX and posY set the cursor absolutely, and -1 keeps it. sizX and sizY
                        // are then added as offsets. For example, posX -1, sizX 40 and a cursor at
                        // 16 give 56.
                        if (pInfo.posX != -1) px = pInfo.posX;
                        if (pInfo.posY != -1) py = pInfo.posY;
                        if (pInfo.sizX != 0) px += pInfo.sizX;
                        if (pInfo.sizY != 0) py += pInfo.sizY;
                        continue;
                    case PtParamTableType.PtIoPositionNewline:
                        // Back to the left margin with an extra 8 px gap.
                        px = 16;
                        py += 8;
                        continue;
                    case PtParamTableType.PtIoPositionNextrow:
                        // Starts a new column: the cursor moves right by posX and back up to the
                        // top of the last placed item.
                        px += pInfo.posX;
                        py = pyRow;
                        continue;
                    // An integer row shows its value in decimal in an edit box. Ok parses it back
                    // with Int32.Parse and checks it against the info text as a range.
                    case PtParamTableType.PtIoInt:
                        {
                            RelationObjectTableElement element = new RelationObjectTableElement(pInfo);
                            // Ties the element to table row i, so Ok writes to the same row that
                            // was read.
                            element.tabelIndex = i;

                            // Int rows need all three controls, because Ok casts infoObject to
                            // Label to read the range.
                            element.labelObject = new Label();
                            element.editObject = new TextBox();
                            element.infoObject = new Label();

                            // Layout: the label sits at the cursor, the edit box 16 px below it,
                            // and the info text 8 px right of and 8 px lower than the edit box.
                            // For the edit box, posX and posY are absolute positions and sizX is
                            // the width; -1 keeps the default.
                            int labelPx = px;
                            int labelPy = py;

                            //1. Label

                            ((Label)element.labelObject).AutoSize = true;
                            ((Label)element.labelObject).Text = pInfo.Label;
                            // With AutoSize on, the label's size follows its text, so this reads
                            // the space the label text needs.
                            int pWidth = ((Label)element.labelObject).Width;
                            int pHeight = ((Label)element.labelObject).Height;
                            ((Label)element.labelObject).SetBounds(labelPx, labelPy, pWidth, pHeight);
                            // Controls is the local collection, either the form's or the current
                            // tab page's.
                            Controls.Add((Label)element.labelObject);

                            // Puts the edit box 16 px below the top of the label.
                            labelPy += 16;

                            //2. Edit
                            ((TextBox)element.editObject).Font = inputFont;
                            ((TextBox)element.editObject).Text = string.Format("{0:D}", this.pControl.GetValueInt(i));
                            // The default TextBox width is kept unless sizX is given.
                            pWidth = ((TextBox)element.editObject).Width;
                            pHeight = ((TextBox)element.editObject).Height;
                            if (pInfo.posX != -1) labelPx = pInfo.posX;
                            if (pInfo.posY != -1) labelPy = pInfo.posY;
                            if (pInfo.sizX != -1) pWidth = pInfo.sizX;
                            ((TextBox)element.editObject).SetBounds(labelPx, labelPy, pWidth, pHeight);
                            Controls.Add((TextBox)element.editObject);

                            // Right edge of the edit box. The info text is placed from here.
                            labelPx = ((TextBox)element.editObject).Left + ((TextBox)element.editObject).Width;

                            //3. Info
                            labelPx += 8;
                            labelPy += 8;
                            ((Label)element.infoObject).AutoSize = true;
                            ((Label)element.infoObject).Text = pInfo.stringList;
                            pWidth = ((Label)element.infoObject).Width;
                            pHeight = ((Label)element.infoObject).Height;
                            ((Label)element.infoObject).SetBounds(labelPx, labelPy, pWidth, pHeight);
                            Controls.Add((Label)element.infoObject);

                            // Added once all the controls exist, so the list order matches the
                            // table order of the input rows.
                            this.objectList.Add(element);

                            // The label can be wider than the edit box and its info text, so its
                            // right edge counts toward the width too.
                            j = ((Label)element.labelObject).Left + ((Label)element.labelObject).Width;
                            if (j > sumWidth) sumWidth = j;

                            // The item's right and bottom edges come from the info text when it
                            // has any, otherwise from the edit box. The next item starts 8 px
                            // below that bottom.
                            if (((Label)element.infoObject).Text.Length > 0)
                            {
                                j = ((Label)element.infoObject).Left + ((Label)element.infoObject).Width;
                                k = ((Label)element.infoObject).Top + ((Label)element.infoObject).Height;
                            }
                            else 
                            {
                                j = ((TextBox)element.editObject).Left + ((TextBox)element.editObject).Width;
                                k = ((TextBox)element.editObject).Top + ((TextBox)element.editObject).Height;
                            }
                            if (j > sumWidth) sumWidth = j;
                            if (k > sumHeight) sumHeight = k;

                            // Keeps this item's top before py moves down, for a following Nextrow
                            // entry.
                            pyRow =py;
                            // The next item starts back at the left margin.
                            px = 16;
                            py = k + 8;
                            continue;
                        }
                    // Unsigned rows show and read their value as hexadecimal, with X4 giving at
                    // least four digits, so 255 shows as "00FF". Ok parses it with ConvertToUInt.
                    case PtParamTableType.PtIoUint:
                        {
                            RelationObjectTableElement element = new RelationObjectTableElement(pInfo);
                            // Same layout as the integer row. Only the format and the write-back
                            // differ.
                            element.tabelIndex = i;

                            element.labelObject = new Label();
                            element.editObject = new TextBox();
                            element.infoObject = new Label();

                            int labelPx = px;
                            int labelPy = py;

                            //1. Label
                            ((Label)element.labelObject).AutoSize = true;
                            ((Label)element.labelObject).Text = pInfo.Label;
                            int pWidth = ((Label)element.labelObject).Width;
                            int pHeight = ((Label)element.labelObject).Height;
                            ((Label)element.labelObject).SetBounds(labelPx, labelPy, pWidth, pHeight);
                            Controls.Add((Label)element.labelObject);

                            labelPy += 16;

                            //2. Edit
                            ((TextBox)element.editObject).Font = inputFont;
                            ((TextBox)element.editObject).Text = string.Format("{0:X4}", this.pControl.GetValueUInt(i));
                            pWidth = ((TextBox)element.editObject).Width;
                            pHeight = ((TextBox)element.editObject).Height;
                            if (pInfo.posX != -1) labelPx = pInfo.posX;
                            if (pInfo.posY != -1) labelPy = pInfo.posY;
                            if (pInfo.sizX != -1) pWidth = pInfo.sizX;
                            ((TextBox)element.editObject).SetBounds(labelPx, labelPy, pWidth, pHeight);
                            Controls.Add((TextBox)element.editObject);

                            labelPx = ((TextBox)element.editObject).Left + ((TextBox)element.editObject).Width;

                            //3. Info
                            labelPx += 8;
                            labelPy += 8;
                            ((Label)element.infoObject).AutoSize = true;
                            ((Label)element.infoObject).Text = pInfo.stringList;
                            pWidth = ((Label)element.infoObject).Width;
                            pHeight = ((Label)element.infoObject).Height;
                            ((Label)element.infoObject).SetBounds(labelPx, labelPy, pWidth, pHeight);
                            Controls.Add((Label)element.infoObject);

                            this.objectList.Add(element);

                            // The label's right edge counts toward the form width, as for integer
                            // rows.
                            j = ((Label)element.labelObject).Left + ((Label)element.labelObject).Width;
                            if (j > sumWidth) sumWidth = j;

                            if (((Label)element.infoObject).Text.Length > 0)
                            {
                                j = ((Label)element.infoObject).Left + ((Label)element.infoObject).Width;
                                k = ((Label)element.infoObject).Top + ((Label)element.infoObject).Height;
                            }
                            else
                            {
                                j = ((TextBox)element.editObject).Left + ((TextBox)element.editObject).Width;
                                k = ((TextBox)element.editObject).Top + ((TextBox)element.editObject).Height;
                            }
                            if (j > sumWidth) sumWidth = j;
                            if (k > sumHeight) sumHeight = k;

                            // Keeps the top of this item for a later Nextrow row.
                            pyRow = py;
                            px = 16;
                            py = k + 8;
                            continue;
                        }
                    // Double rows format with nfi, so 1234.5 shows as "1234.5". G gives the
                    // shortest form, and a large value can appear with an exponent, which
                    // ConvertToDouble accepts on Ok.
                    case PtParamTableType.PtIoDouble:
                        {
                            RelationObjectTableElement element = new RelationObjectTableElement(pInfo);
                            // Same layout as the integer row.
                            element.tabelIndex = i;

                            element.labelObject = new Label();
                            element.editObject = new TextBox();
                            element.infoObject = new Label();

                            int labelPx = px;
                            int labelPy = py;

                            //1. Label
                            ((Label)element.labelObject).AutoSize = true;
                            ((Label)element.labelObject).Text = pInfo.Label;
                            int pWidth = ((Label)element.labelObject).Width;
                            int pHeight = ((Label)element.labelObject).Height;
                            ((Label)element.labelObject).SetBounds(labelPx, labelPy, pWidth, pHeight);
                            Controls.Add((Label)element.labelObject);

                            labelPy += 16;

                            //2. Edit
                            ((TextBox)element.editObject).Font = inputFont;
                            ((TextBox)element.editObject).Text = string.Format(nfi, "{0:G}", this.pControl.GetValueDouble(i));
                            pWidth = ((TextBox)element.editObject).Width;
                            pHeight = ((TextBox)element.editObject).Height;
                            if (pInfo.posX != -1) labelPx = pInfo.posX;
                            if (pInfo.posY != -1) labelPy = pInfo.posY;
                            if (pInfo.sizX != -1) pWidth = pInfo.sizX;
                            ((TextBox)element.editObject).SetBounds(labelPx, labelPy, pWidth, pHeight);
                            Controls.Add((TextBox)element.editObject);

                            labelPx = ((TextBox)element.editObject).Left + ((TextBox)element.editObject).Width;

                            //3. Info
                            labelPx += 8;
                            labelPy += 8;
                            ((Label)element.infoObject).AutoSize = true;
                            ((Label)element.infoObject).Text = pInfo.stringList;
                            pWidth = ((Label)element.infoObject).Width;
                            pHeight = ((Label)element.infoObject).Height;
                            ((Label)element.infoObject).SetBounds(labelPx, labelPy, pWidth, pHeight);
                            Controls.Add((Label)element.infoObject);

                            this.objectList.Add(element);

                            // Width includes the label's right edge.
                            j = ((Label)element.labelObject).Left + ((Label)element.labelObject).Width;
                            if (j > sumWidth) sumWidth = j;

                            if (((Label)element.infoObject).Text.Length > 0)
                            {
                                j = ((Label)element.infoObject).Left + ((Label)element.infoObject).Width;
                                k = ((Label)element.infoObject).Top + ((Label)element.infoObject).Height;
                            }
                            else
                            {
                                j = ((TextBox)element.editObject).Left + ((TextBox)element.editObject).Width;
                                k = ((TextBox)element.editObject).Top + ((TextBox)element.editObject).Height;
                            }
                            if (j > sumWidth) sumWidth = j;
                            if (k > sumHeight) sumHeight = k;

                            // The cursor moves below the lower of the info text and the edit box.
                            pyRow = py;
                            px = 16;
                            py = k + 8;
                            continue;
                        }
                    // String rows are written back as typed, with no range check. The MaxLength of
                    // 127 set below limits only what can be typed into the box.
                    case PtParamTableType.PtIoString:
                        {
                            RelationObjectTableElement element = new RelationObjectTableElement(pInfo);
                            // Same layout as the integer row, with the info text as plain help
                            // text.
                            element.tabelIndex = i;

                            element.labelObject = new Label();
                            element.editObject = new TextBox();
                            element.infoObject = new Label();

                            int labelPx = px;
                            int labelPy = py;

                            //1. Label
                            ((Label)element.labelObject).AutoSize = true;
                            ((Label)element.labelObject).Text = pInfo.Label;
                            int pWidth = ((Label)element.labelObject).Width;
                            int pHeight = ((Label)element.labelObject).Height;
                            ((Label)element.labelObject).SetBounds(labelPx, labelPy, pWidth, pHeight);
                            Controls.Add((Label)element.labelObject);

                            labelPy += 16;

                            //2. Edit
                            ((TextBox)element.editObject).Font = inputFont;
                            ((TextBox)element.editObject).MaxLength = 127;
                            ((TextBox)element.editObject).Text = this.pControl.GetValueString(i);
                            // Default TextBox size unless sizX is given.
                            pWidth = ((TextBox)element.editObject).Width;
                            pHeight = ((TextBox)element.editObject).Height;
                            if (pInfo.posX != -1) labelPx = pInfo.posX;
                            if (pInfo.posY != -1) labelPy = pInfo.posY;
                            if (pInfo.sizX != -1) pWidth = pInfo.sizX;
                            ((TextBox)element.editObject).SetBounds(labelPx, labelPy, pWidth, pHeight);
                            Controls.Add((TextBox)element.editObject);

                            labelPx = ((TextBox)element.editObject).Left + ((TextBox)element.editObject).Width;

                            //3. Info
                            labelPx += 8;
                            labelPy += 8;
                            ((Label)element.infoObject).AutoSize = true;
                            ((Label)element.infoObject).Text = pInfo.stringList;
                            pWidth = ((Label)element.infoObject).Width;
                            pHeight = ((Label)element.infoObject).Height;
                            ((Label)element.infoObject).SetBounds(labelPx, labelPy, pWidth, pHeight);
                            Controls.Add((Label)element.infoObject);

                            this.objectList.Add(element);

                            // The label's right edge also counts toward the form width.
                            j = ((Label)element.labelObject).Left + ((Label)element.labelObject).Width;
                            if (j > sumWidth) sumWidth = j;

                            if (((Label)element.infoObject).Text.Length > 0)
                            {
                                j = ((Label)element.infoObject).Left + ((Label)element.infoObject).Width;
                                k = ((Label)element.infoObject).Top + ((Label)element.infoObject).Height;
                            }
                            else
                            {
                                j = ((TextBox)element.editObject).Left + ((TextBox)element.editObject).Width;
                                k = ((TextBox)element.editObject).Top + ((TextBox)element.editObject).Height;
                            }
                            if (j > sumWidth) sumWidth = j;
                            if (k > sumHeight) sumHeight = k;

                            // Keeps this item's top for a following Nextrow row.
                            pyRow = py;
                            px = 16;
                            py = k + 8;
                            continue;
                        }
                    // This row differs from the string row only by the PapayaWhip background set
                    // below. Ok writes its text back the same way.
                    case PtParamTableType.PtIoStringReadOnly:
                        {
                            RelationObjectTableElement element = new RelationObjectTableElement(pInfo);
                            // Row index used by Ok to write the text.
                            element.tabelIndex = i;

                            element.labelObject = new Label();
                            element.editObject = new TextBox();
                            element.infoObject = new Label();

                            int labelPx = px;
                            int labelPy = py;

                            //1. Label
                            ((Label)element.labelObject).AutoSize = true;
                            ((Label)element.labelObject).Text = pInfo.Label;
                            int pWidth = ((Label)element.labelObject).Width;
                            int pHeight = ((Label)element.labelObject).Height;
                            ((Label)element.labelObject).SetBounds(labelPx, labelPy, pWidth, pHeight);
                            Controls.Add((Label)element.labelObject);

                            labelPy += 16;

                            //2. Edit
                            ((TextBox)element.editObject).Font = inputFont;
                            ((TextBox)element.editObject).MaxLength = 127;
                            ((TextBox)element.editObject).BackColor = Color.PapayaWhip;
                            ((TextBox)element.editObject).Text = this.pControl.GetValueString(i);
                            // Default TextBox size unless sizX is given.
                            pWidth = ((TextBox)element.editObject).Width;
                            pHeight = ((TextBox)element.editObject).Height;
                            if (pInfo.posX != -1) labelPx = pInfo.posX;
                            if (pInfo.posY != -1) labelPy = pInfo.posY;
                            if (pInfo.sizX != -1) pWidth = pInfo.sizX;
                            ((TextBox)element.editObject).SetBounds(labelPx, labelPy, pWidth, pHeight);
                            Controls.Add((TextBox)element.editObject);

                            labelPx = ((TextBox)element.editObject).Left + ((TextBox)element.editObject).Width;

                            //3. Info
                            labelPx += 8;
                            labelPy += 8;
                            ((Label)element.infoObject).AutoSize = true;
                            ((Label)element.infoObject).Text = pInfo.stringList;
                            pWidth = ((Label)element.infoObject).Width;
                            pHeight = ((Label)element.infoObject).Height;
                            ((Label)element.infoObject).SetBounds(labelPx, labelPy, pWidth, pHeight);
                            Controls.Add((Label)element.infoObject);

                            this.objectList.Add(element);

                            // The label's right edge counts toward the form width.
                            j = ((Label)element.labelObject).Left + ((Label)element.labelObject).Width;
                            if (j > sumWidth) sumWidth = j;

                            if (((Label)element.infoObject).Text.Length > 0)
                            {
                                j = ((Label)element.infoObject).Left + ((Label)element.infoObject).Width;
                                k = ((Label)element.infoObject).Top + ((Label)element.infoObject).Height;
                            }
                            else
                            {
                                j = ((TextBox)element.editObject).Left + ((TextBox)element.editObject).Width;
                                k = ((TextBox)element.editObject).Top + ((TextBox)element.editObject).Height;
                            }
                            if (j > sumWidth) sumWidth = j;
                            if (k > sumHeight) sumHeight = k;

                            // Keeps this item's top for a following Nextrow row.
                            pyRow = py;
                            px = 16;
                            py = k + 8;
                            continue;
                        }
                    // Enum rows show a combo box of names and store an integer code. No info label
                    // is created, so the width and height below come from the combo box alone.
                    case PtParamTableType.PtIoEnumCombo:
                        {
                            RelationObjectTableElement element = new RelationObjectTableElement(pInfo);
                            // Ok reads the list again through this index to turn the chosen entry
                            // back into its code.
                            element.tabelIndex = i;

                            element.labelObject = new Label();
                            element.editObject = new ComboBox();

                            int labelPx = px;
                            int labelPy = py;

                            //1. Label
                            ((Label)element.labelObject).AutoSize = true;
                            ((Label)element.labelObject).Text = pInfo.Label;
                            int pWidth = ((Label)element.labelObject).Width;
                            int pHeight = ((Label)element.labelObject).Height;
                            ((Label)element.labelObject).SetBounds(labelPx, labelPy, pWidth, pHeight);
                            Controls.Add((Label)element.labelObject);

                            labelPy += 16;
                            
                            // The list has the form "Name=HexCode,Name=HexCode,...". Only the part
                            // before '=' is shown, and the entry whose hex code equals the current
                            // value is preselected. For example, "Off=0,On=1,Auto=A" with value 10
                            // selects index 2; a value that matches no code selects nothing. If no
                            // entry carries '=', the raw value itself is used as the index. If
                            // several codes match, the last one wins.
                            string[] StringList = pInfo.stringList.Split(',');
                            k = pInfo.stringList.Contains("=") ? -1 : this.pControl.GetValueInt(i);
                            // Each entry is handled on its own. An entry whose code does not parse
                            // keeps its name and is simply never matched.
                            for (j = 0; j < StringList.Count(); j++)
                            {
                                string[] dataList = StringList[j].Split('=');
                                if (dataList.Count() > 1)
                                {
                                    // The entry is replaced in place by its name, so the combo box
                                    // shows only names.
                                    StringList[j] = dataList[0];
                                    try
                                    {
                                        if (Int32.Parse(dataList[1], System.Globalization.NumberStyles.HexNumber) == this.pControl.GetValueInt(i))
                                            k = j;
                                    }
                                    catch (Exception eError)
                                    {
                                    }
                                }
                            }
                            // A value that maps to no entry index falls back to the first entry,
                            // so the combo never starts past the end of its list.
                            if (k >= StringList.Count()) k = 0;

                            //2. Edit
                            ((ComboBox)element.editObject).Items.AddRange(StringList);
                            ((ComboBox)element.editObject).SelectedIndex = k;
                            // The combo box keeps its default size unless sizX is given.
                            pWidth = ((ComboBox)element.editObject).Width;
                            pHeight = ((ComboBox)element.editObject).Height;
                            if (pInfo.posX != -1) labelPx = pInfo.posX;
                            if (pInfo.posY != -1) labelPy = pInfo.posY;
                            if (pInfo.sizX != -1) pWidth = pInfo.sizX;
                            ((ComboBox)element.editObject).SetBounds(labelPx, labelPy, pWidth, pHeight);
                            Controls.Add((ComboBox)element.editObject);

                            // Added so that Ok can write back the code of the chosen entry.
                            this.objectList.Add(element);

                            // The right and bottom edges come from the combo box, because no info
                            // text is placed for this type.
                            j = ((ComboBox)element.editObject).Left + ((ComboBox)element.editObject).Width;
                            k = ((ComboBox)element.editObject).Top + ((ComboBox)element.editObject).Height;
                            if (j > sumWidth) sumWidth = j;
                            if (k > sumHeight) sumHeight = k;

                            // Keeps this item's top for a following Nextrow row.
                            pyRow = py;
                            px = 16;
                            py = k + 8;
                            continue;
                        }
                    // String combo rows store the entry text itself, not an index or a code.
                    case PtParamTableType.PtIoStringCombo:
                        {
                            RelationObjectTableElement element = new RelationObjectTableElement(pInfo);
                            // Row index used by Ok to write the chosen text.
                            element.tabelIndex = i;

                            element.labelObject = new Label();
                            element.editObject = new ComboBox();

                            int labelPx = px;
                            int labelPy = py;

                            //1. Label
                            ((Label)element.labelObject).AutoSize = true;
                            ((Label)element.labelObject).Text = pInfo.Label;
                            int pWidth = ((Label)element.labelObject).Width;
                            int pHeight = ((Label)element.labelObject).Height;
                            ((Label)element.labelObject).SetBounds(labelPx, labelPy, pWidth, pHeight);
                            Controls.Add((Label)element.labelObject);

                            labelPy += 16;

                            // Entries are taken exactly as split, so spaces after commas stay part
                            // of the names and of the written value.
                            string[] StringList = pInfo.stringList.Split(',');

                            //2. Edit
                            ((ComboBox)element.editObject).Items.AddRange(StringList);
                            ((ComboBox)element.editObject).SelectedItem = this.pControl.GetValueString(i);
                            // SelectedItem is given the current string. If no entry equals it, the
                            // selection stays empty.
                            pWidth = ((ComboBox)element.editObject).Width;
                            pHeight = ((ComboBox)element.editObject).Height;
                            if (pInfo.posX != -1) labelPx = pInfo.posX;
                            if (pInfo.posY != -1) labelPy = pInfo.posY;
                            if (pInfo.sizX != -1) pWidth = pInfo.sizX;
                            ((ComboBox)element.editObject).SetBounds(labelPx, labelPy, pWidth, pHeight);
                            Controls.Add((ComboBox)element.editObject);

                            // Ok writes the combo box's Text. With the default ComboBox style the
                            // user can also type text into the box, and that text is written as
                            // well.
                            this.objectList.Add(element);

                            // The combo box alone sets the extents.
                            j = ((ComboBox)element.editObject).Left + ((ComboBox)element.editObject).Width;
                            k = ((ComboBox)element.editObject).Top + ((ComboBox)element.editObject).Height;
                            if (j > sumWidth) sumWidth = j;
                            if (k > sumHeight) sumHeight = k;

                            // Keeps this item's top for a following Nextrow row.
                            pyRow = py;
                            px = 16;
                            py = k + 8;
                            continue;
                        }
                    // Check box rows carry their label on the box itself, so labelObject stays
                    // null, which resultBox_Changed skips.
                    case PtParamTableType.PtIoCheckBox:
                        {
                            RelationObjectTableElement element = new RelationObjectTableElement(pInfo);
                            // Row index used by Ok to write 1 or 0.
                            element.tabelIndex = i;

                            element.editObject = new CheckBox();

                            int labelPx = px;
                            int labelPy = py;

                            //2. Edit
                            ((CheckBox)element.editObject).AutoSize = true;
                            ((CheckBox)element.editObject).Text = pInfo.Label;
                            // Only exactly 1 counts as checked, and Ok writes back 1 or 0.
                            if (this.pControl.GetValueInt(i) == 1)
                            {
                                ((CheckBox)element.editObject).Checked = true;
                            }
                            else
                            {
                                ((CheckBox)element.editObject).Checked = false;
                            }
                            
                            // Only check boxes with a dependency list get the handler. Others
                            // never change other controls after the initial pass.
                            if (element.dependString.Length > 0)
                            {
                                ((CheckBox)element.editObject).CheckedChanged += new System.EventHandler(this.checkBox_Click);
                            }

                            // Size after AutoSize has fitted the box to its text. sizX overrides
                            // only the width.
                            int pWidth = ((CheckBox)element.editObject).Width;
                            int pHeight = ((CheckBox)element.editObject).Height;
                            if (pInfo.posX != -1) labelPx = pInfo.posX;
                            if (pInfo.posY != -1) labelPy = pInfo.posY;
                            if (pInfo.sizX != -1) pWidth = pInfo.sizX;
                            ((CheckBox)element.editObject).SetBounds(labelPx, labelPy, pWidth, pHeight);
                            Controls.Add((CheckBox)element.editObject);

                            // Added so that Ok can write it back and so that checkBox_Click finds
                            // it by type.
                            this.objectList.Add(element);

                            // The box's own right and bottom edges set the extents.
                            j = ((CheckBox)element.editObject).Left + ((CheckBox)element.editObject).Width;
                            k = ((CheckBox)element.editObject).Top + ((CheckBox)element.editObject).Height;
                            if (j > sumWidth) sumWidth = j;
                            if (k > sumHeight) sumHeight = k;

                            // Keeps this item's top for a following Nextrow row.
                            pyRow = py;
                            px = 16;
                            py = k + 8;
                            continue;
                        }
                    // Flag rows show one check box per list entry inside a group box. The group's
                    // title is the row label.
                    case PtParamTableType.PtIoGroupBoxFlags:
                        {
                            RelationObjectTableElement element = new RelationObjectTableElement(pInfo);
                            // Row index used by Ok to write the combined bits.
                            element.tabelIndex = i;

                            element.editObject = new GroupBox();

                            int labelPx = px;
                            int labelPy = py;

                            //2. Edit
                            ((GroupBox)element.editObject).AutoSize = true;
                            ((GroupBox)element.editObject).Text = pInfo.Label;

                            // One check box is created per comma-separated entry. An empty list
                            // text still gives one entry, with an empty label.
                            String[] StringList = pInfo.stringList.Split(',');
                            // Current integer value, whose bits set the initial check states.
                            k = this.pControl.GetValueInt(i);
                            // The widest option decides the group's width.
                            int maxWidth = 0;
                            for (j = 0; j < StringList.Count(); j++)
                            {
                                CheckBox pCheckBox = new CheckBox();
                                pCheckBox.Text = StringList[j];
                                pCheckBox.AutoSize = true;
                                // The options sit 16 px in from the group's left edge, one row of
                                // 24 px each.
                                pCheckBox.Left = 16;
                                pCheckBox.Top = 24 + j * 24;
                                // Bit j of the value drives the j-th check box. For example, 5
                                // checks the first and third boxes. Write-back depends on the
                                // group's child order matching this order. The shift count is
                                // taken modulo 32, so only the first 32 entries have distinct
                                // bits.
                                pCheckBox.Checked = (((1 << j) & k) != 0);
                                ((GroupBox)element.editObject).Controls.Add(pCheckBox);
                                if (pCheckBox.Width > maxWidth) maxWidth = pCheckBox.Width;
                            }
                            // 16 px left inset plus a 16 px right margin around the widest option.
                            int pWidth = maxWidth + 32;
                            // j equals the entry count here. The rows are 24 px apart starting at
                            // 24, so 3 entries give a height of 80.
                            int pHeight = j * 24 + 8;

                            // posX and posY are absolute positions for the group box, and sizX
                            // replaces the computed width.
                            if (pInfo.posX != -1) labelPx = pInfo.posX;
                            if (pInfo.posY != -1) labelPy = pInfo.posY;
                            if (pInfo.sizX != -1) pWidth = pInfo.sizX;
                            ((GroupBox)element.editObject).SetBounds(labelPx, labelPy, pWidth, pHeight);
                            Controls.Add((GroupBox)element.editObject);

                            // Added so that Ok can rebuild the bits from the children.
                            this.objectList.Add(element);

                            // The group box sets the extents.
                            j = ((GroupBox)element.editObject).Left + ((GroupBox)element.editObject).Width;
                            k = ((GroupBox)element.editObject).Top + ((GroupBox)element.editObject).Height;
                            if (j > sumWidth) sumWidth = j;
                            if (k > sumHeight) sumHeight = k;

                            // Keeps this item's top for a following Nextrow row.
                            pyRow = py;
                            px = 16;
                            py = k + 8;
                            continue;
                        }
                    // Radio rows lay out like flag rows, with radio buttons in place of check
                    // boxes. Buttons that share a group box uncheck each other when the user
                    // clicks one.
                    case PtParamTableType.PtIoGroupBoxRadio:
                        {
                            RelationObjectTableElement element = new RelationObjectTableElement(pInfo);
                            // Row index used by Ok to write the value.
                            element.tabelIndex = i;

                            element.editObject = new GroupBox();

                            int labelPx = px;
                            int labelPy = py;

                            //2. Edit
                            ((GroupBox)element.editObject).AutoSize = true;
                            ((GroupBox)element.editObject).Text = pInfo.Label;

                            // One radio button is created per comma-separated entry.
                            String[] StringList = pInfo.stringList.Split(',');
                            // Current value, whose bits decide which buttons start checked.
                            k = this.pControl.GetValueInt(i);
                            int maxWidth = 0;
                            for (j = 0; j < StringList.Count(); j++)
                            {
                                RadioButton pRadioButton = new RadioButton();
                                pRadioButton.Text = StringList[j];
                                pRadioButton.AutoSize = true;
                                pRadioButton.Left = 16;
                                // Same 24 px row spacing as the flag group, starting 24 px below
                                // the group's top edge.
                                pRadioButton.Top = 24 + j * 24;
                                // Same bit mapping as the flag group. On Ok the value is the OR of
                                // the bits of the checked buttons, so choosing only the third
                                // option writes 4.
                                pRadioButton.Checked = (((1 << j) & k) != 0);
                                ((GroupBox)element.editObject).Controls.Add(pRadioButton);
                                if (pRadioButton.Width > maxWidth) maxWidth = pRadioButton.Width;
                            }
                            // 32 px wider than the widest button, as for the flag group.
                            int pWidth = maxWidth + 32;
                            int pHeight = j * 24 + 8;

                            if (pInfo.posX != -1) labelPx = pInfo.posX;
                            if (pInfo.posY != -1) labelPy = pInfo.posY;
                            if (pInfo.sizX != -1) pWidth = pInfo.sizX;
                            ((GroupBox)element.editObject).SetBounds(labelPx, labelPy, pWidth, pHeight);
                            Controls.Add((GroupBox)element.editObject);

                            // Added so that Ok can read the checked buttons back.
                            this.objectList.Add(element);

                            // The group box sets the extents.
                            j = ((GroupBox)element.editObject).Left + ((GroupBox)element.editObject).Width;
                            k = ((GroupBox)element.editObject).Top + ((GroupBox)element.editObject).Height;
                            if (j > sumWidth) sumWidth = j;
                            if (k > sumHeight) sumHeight = k;

                            pyRow = py;
                            px = 16;
                            py = k + 8;
                            continue;
                        }
                    // Result rows pair an editable term with a read-only field showing
                    // TermToInfo's output for it. The term text itself is what Ok writes back.
                    case PtParamTableType.PtIoResultBox:
                        {
                            RelationObjectTableElement element = new RelationObjectTableElement(pInfo);
                            // Row index used by Ok to write the term text.
                            element.tabelIndex = i;

                            element.labelObject = new Label();
                            element.editObject = new TextBox();
                            element.infoObject = new Label();
                            element.resultObject = new TextBox();

                            int labelPx = px;
                            int labelPy = py;

                            //1. Label
                            ((Label)element.labelObject).AutoSize = true;
                            ((Label)element.labelObject).Text = pInfo.Label;
                            int pWidth = ((Label)element.labelObject).Width;
                            int pHeight = ((Label)element.labelObject).Height;
                            ((Label)element.labelObject).SetBounds(labelPx, labelPy, pWidth, pHeight);
                            Controls.Add((Label)element.labelObject);

                            labelPy += 16;

                            //2. Edit
                            ((TextBox)element.editObject).Font = inputFont;
                            ((TextBox)element.editObject).MaxLength = 127;
                            ((TextBox)element.editObject).BackColor = Color.PapayaWhip;
                            ((TextBox)element.editObject).Text = this.pControl.GetValueString(i);
                            ((TextBox)element.editObject).TextChanged += new System.EventHandler(this.resultBox_Changed);
                            ((TextBox)element.editObject).Name = pInfo.Label;
                            // The TextChanged handler is attached after Text is set, so the
                            // initial fill does not trigger it, and the result field below is
                            // filled directly. Name is set to the label text, and
                            // resultBox_Changed uses it to find the element.
                            pWidth = ((TextBox)element.editObject).Width;
                            pHeight = ((TextBox)element.editObject).Height;
                            // posX and posY place the term box, and the info text and result field
                            // below follow its x position.
                            if (pInfo.posX != -1) labelPx = pInfo.posX;
                            if (pInfo.posY != -1) labelPy = pInfo.posY;
                            if (pInfo.sizX != -1) pWidth = pInfo.sizX;
                            ((TextBox)element.editObject).SetBounds(labelPx, labelPy, pWidth, pHeight);
                            Controls.Add((TextBox)element.editObject);

                            // The info text sits 24 px below the edit box and the result field 16
                            // px below that. Both use the edit box's x position, and the result
                            // field takes sizX as its width too.
                            labelPy += 24;
                            ((Label)element.infoObject).AutoSize = true;
                            ((Label)element.infoObject).Text = pInfo.stringList;
                            // The info text keeps its auto size.
                            pWidth = ((Label)element.infoObject).Width;
                            pHeight = ((Label)element.infoObject).Height;
                            ((Label)element.infoObject).SetBounds(labelPx, labelPy, pWidth, pHeight);
                            Controls.Add((Label)element.infoObject);

                            labelPy += 16;
                            ((TextBox)element.resultObject).Font = inputFont;
                            ((TextBox)element.resultObject).ReadOnly = true;
                            ((TextBox)element.resultObject).Text = this.pControl.TermToInfo(((TextBox)element.editObject).Text, 1, 0, 1);
                            // The initial fill passes 1 as the last TermToInfo argument, while
                            // later changes in resultBox_Changed pass 0.
                            pWidth = ((TextBox)element.resultObject).Width;
                            pHeight = ((TextBox)element.resultObject).Height;
                            if (pInfo.sizX != -1) pWidth = pInfo.sizX;
                            ((TextBox)element.resultObject).SetBounds(labelPx, labelPy, pWidth, pHeight);
                            Controls.Add((TextBox)element.resultObject);

                            // Added so that Ok writes the term and resultBox_Changed can find the
                            // result field.
                            this.objectList.Add(element);

                            // Here k holds the right edge and j the bottom, the other way round
                            // from the other cases.
                            k = ((TextBox)element.resultObject).Left + ((TextBox)element.resultObject).Width;
                            j = ((TextBox)element.resultObject).Top + ((TextBox)element.resultObject).Height;
                            if (k > sumWidth) sumWidth = k;
                            if (j > sumHeight) sumHeight = j;

                            // Keeps this item's top for a following Nextrow row.
                            pyRow = py;
                            px = 16;
                            py = j + 8;
                            continue;
                        }
                    // Static string rows show the label followed by the current value as plain
                    // text. The element is never added to objectList, so Ok writes nothing and the
                    // handlers never see it.
                    case PtParamTableType.PtIoStaticString:
                        {
                            RelationObjectTableElement element = new RelationObjectTableElement(pInfo);
                            element.tabelIndex = i;

                            // Only a label is created. The element object serves to hold it during
                            // layout.
                            element.labelObject = new Label();

                            int labelPx = px;
                            int labelPy = py;

                            //1. Label
                            ((Label)element.labelObject).AutoSize = true;
                            ((Label)element.labelObject).Text = pInfo.Label + this.pControl.GetValueString(i);
                            int pWidth = ((Label)element.labelObject).Width;
                            int pHeight = ((Label)element.labelObject).Height;
                            ((Label)element.labelObject).SetBounds(labelPx, labelPy, pWidth, pHeight);
                            Controls.Add((Label)element.labelObject);

                            // The label alone sets the extents.
                            j = ((Label)element.labelObject).Left + ((Label)element.labelObject).Width;
                            k = ((Label)element.labelObject).Top + ((Label)element.labelObject).Height;
                            if (j > sumWidth) sumWidth = j;
                            if (k > sumHeight) sumHeight = k;

                            // Keeps this item's top for a following Nextrow row.
                            pyRow = py;
                            px = 16;
                            py = k + 8;
                            continue;
                        }
                    // Picture rows show an image file and hold no value. Like static strings, they
                    // are not added to objectList.
                    case PtParamTableType.PtIoPicture:
                        {
                            RelationObjectTableElement element = new RelationObjectTableElement(pInfo);
                            element.tabelIndex = i;

                            // AutoSize is turned off below, and the size is set from the image.
                            element.editObject = new PictureBox();

                            int labelPx = px;
                            int labelPy = py;

                            //2. Edit
                            int pWidth = 1;
                            int pHeight = 1;
                            ((PictureBox)element.editObject).AutoSize = false;
                            try
                            {
                                // stringList holds the image file path here. A failure to load or
                                // cast is swallowed by the catch below.
                                Bitmap pImage = (Bitmap)Image.FromFile(pInfo.stringList);
                                // Pixels of exactly the Pink color become transparent in the
                                // loaded bitmap.
                                pImage.MakeTransparent(Color.Pink);
                                ((PictureBox)element.editObject).Image = pImage;
                                ((PictureBox)element.editObject).Disposed += delegate { pImage.Dispose(); };
                                pWidth = pImage.Width;
                                pHeight = pImage.Height;
                            }
                            catch (Exception eError)
                            {
                            }
                            
                            // Pictures take no sizX. Their size is always the image size, or 1 by
                            // 1.
                            if (pInfo.posX != -1) labelPx = pInfo.posX;
                            if (pInfo.posY != -1) labelPy = pInfo.posY;
                            ((PictureBox)element.editObject).SetBounds(labelPx, labelPy, pWidth, pHeight);
                            Controls.Add((PictureBox)element.editObject);

                            // The picture's edges set the extents.
                            j = ((PictureBox)element.editObject).Left + ((PictureBox)element.editObject).Width;
                            k = ((PictureBox)element.editObject).Top + ((PictureBox)element.editObject).Height;
                            if (j > sumWidth) sumWidth = j;
                            if (k > sumHeight) sumHeight = k;

                            // Keeps this item's top for a following Nextrow row.
                            pyRow = py;
                            px = 16;
                            py = k + 8;
                            continue;
                        }
                    case PtParamTableType.PtIoXTabControl:
                        {
                            // The first tab entry creates the tab control on the form itself,
                            // stretched to the current client width. Later tab entries only add
                            // pages.
                            if (pTabControl == null)
                            {
                                pTabControl = new TabControl();
                                pTabControl.Anchor = (AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top);
                                // The Left and Right anchors make the tab control follow later
                                // changes of the form width, including the ClientSize set at the
                                // end.
                                pTabControl.Width = this.ClientSize.Width;
                                // On the first tab row, Controls is still the form's own
                                // collection, so the tab control sits on the form.
                                Controls.Add(pTabControl);
                            }
                            if (pTabControl == null) continue;
                            
                            // The page title is the row label.
                            TabPage pTabPage = new TabPage(pInfo.Label);
                            pTabControl.TabPages.Add(pTabPage);
                            // All following items go into this page until the next tab entry. The
                            // cursor restarts at 16,8 for each page. The extents are kept across
                            // pages, so the tab control grows to fit the largest page.
                            Controls = pTabPage.Controls;

                            // Extents include the cursor on the page being left, before it is
                            // reset for the new page.
                            if (px > sumWidth) sumWidth = px;
                            if (py > sumHeight) sumHeight = py;

                            // Each page starts at the same origin as the form itself.
                            px =  16;
                            py = 8;
                            pyRow = py;

                            continue;
                        }
                    // Text rows are the only type that leaves the switch. They set the window
                    // title to their label, so the last one overrides itemName.
                    case PtParamTableType.PtIoText:
                        // Leaves the switch, so the statement after it runs.
                        break;
                    // Any other row type adds nothing.
                    default:
                        continue;
                }

                // Reached only from the Text case, because every other case ends with continue.
                this.Text = pInfo.Label;
            }
            // The final cursor also counts toward the extents, so trailing position rows can
            // enlarge the window.
            if (px > sumWidth) sumWidth = px;
            if (py > sumHeight) sumHeight = py;

            // The tab control gets the full content height plus room for its headers, because all
            // pages share the one sumHeight.
            if (pTabControl != null)
            {
                // 32 px more than the content leaves room for the tab headers.
                pTabControl.Height = sumHeight + 32;
            }
        
            // Client size comes from the collected extents plus margins.
            Size pSizeNew = new Size();
            // A 20 px right margin, so the rightmost control does not touch the edge.
            pSizeNew.Width = sumWidth + 20;
            // 70 px extra (102 with tabs) below the content holds the buttons. For example,
            // sumWidth 180 gives width 200, with Ok at x 43 and Cancel at x 119.
            pSizeNew.Height = sumHeight + ((pTabControl != null)? 102 : 70);
            // Setting ClientSize also stretches an anchored tab control to the new width.
            this.ClientSize = pSizeNew;

            Button pButton = new Button();
            pButton.Text = "Ok";
            // The buttons sit 48 px above the bottom edge, right-aligned. Ok spans from the width
            // minus 157 to the width minus 96, and Cancel from the width minus 81 to the width
            // minus 20.
            pButton.SetBounds(pSizeNew.Width - 157, pSizeNew.Height - 48, 61, 23);
            // The Ok button runs button1_Click, which writes and commits.
            pButton.Click += new System.EventHandler(this.button1_Click);
            // Added to the form, not the local collection, so the button stays below any tab
            // control.
            this.Controls.Add(pButton);

            // The variable is reused for the second button. The first button is already in the
            // form's Controls.
            pButton = new Button();
            pButton.Text = "Cancel";
            pButton.SetBounds(pSizeNew.Width - 81, pSizeNew.Height - 48, 61, 23);
            // The Cancel button runs button2_Click, which only hides the form.
            pButton.Click += new System.EventHandler(this.button2_Click);
            this.Controls.Add(pButton);

            // Plain empty arguments for the direct handler call below.
            System.EventArgs e = new System.EventArgs();
            // A null sender makes the handler apply every check box's dependency list, so
            // dependent controls start enabled or disabled to match the loaded values. It must run
            // after all elements are in objectList.
            this.checkBox_Click(null, e);
            // Shows the form without blocking. Values are written later by the Ok handler.
            this.Visible = true;
        }

        /// <summary>
        /// With a sender, only the element whose check box text equals the sender's text is
        /// handled, so check box labels act as keys. Each comma-separated entry of its dependString
        /// is matched against every element's dependID, and the matching edit controls are enabled
        /// exactly while the box is checked. Labels and info texts of those elements stay enabled.
        /// </summary>
        private void checkBox_Click(object sender, System.EventArgs e)
        {
            // Walks all elements. Only check box rows can change other controls.
            int i;
            for (i = 0; i < objectList.Count; i++)
            {
                string[] dependStringList = null;
                RelationObjectTableElement element = objectList[i];
                if (element.type == PtParamTableType.PtIoCheckBox)
                {
                    CheckBox checkBox = null;
                    // With a sender, only check boxes whose text equals the sender's text are
                    // handled, so two boxes with the same label both act on a click of either.
                    if (sender != null)
                    {
                        checkBox = (CheckBox)sender;
                        // CompareTo returning 0 means the two texts are equal.
                        if (checkBox.Text.CompareTo(((CheckBox)element.editObject).Text) == 0) dependStringList = element.dependString.Split(',');
                    }
                    else if (element.dependString != null)
                    {
                        dependStringList = element.dependString.Split(',');
                        // The element's own box supplies the checked state here. With a sender,
                        // the clicked box supplies it.
                        checkBox = (CheckBox)element.editObject;
                    }
                    
                    // Both must be set, which happens only for the sender's matching box or,
                    // without a sender, for every box with a dependency list.
                    if (dependStringList != null && checkBox != null)
                    {
                        // Each dependency entry is checked against every element, so one entry can
                        // enable several rows that share an ID.
                        for (int j = 0; j < objectList.Count; j++)
                        {
                            RelationObjectTableElement element2 = objectList[j];
                            for (int k = 0; k < dependStringList.Count(); k++)
                            {
                                // Only the edit control is toggled. For group boxes, disabling the
                                // box also disables its options, and labels and info texts keep
                                // their state.
                                if (dependStringList[k].CompareTo(element2.dependID) == 0)
                                {
                                    ((Control)element2.editObject).Enabled = checkBox.Checked;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on every change of a result box's text and refreshes the read-only result field of
        /// each element whose label text equals the box name.
        /// </summary>
        private void resultBox_Changed(object sender, System.EventArgs e)
        {
            // Attached only to the term boxes of result rows, so the sender is always a TextBox.
            TextBox pTextBox = (TextBox)sender;
            // The name holds the row label, set when the box was built.
            string textBoxName = pTextBox.Name;
            for (int i = 0; i < objectList.Count(); i++)
            {
                // labelObject is null for check box, combo label-less and group rows, and those
                // are skipped.
                Label pLabel = (Label)(objectList[i].labelObject);
                if (pLabel != null && textBoxName.CompareTo(pLabel.Text) == 0)
                {
                    TextBox pResultTextBox = (TextBox)(objectList[i].resultObject);
                    if (pResultTextBox != null)
                    {
                        // Recomputed on each keystroke, with 0 as the last argument, unlike the 1
                        // used for the first fill.
                        pResultTextBox.Text = this.pControl.TermToInfo(pTextBox.Text, 1, 0, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Cancel only hides the form and drops the access object, so nothing is written. The form
        /// must be opened again before it is used.
        /// </summary>
        private void button2_Click(object sender, System.EventArgs e)
        {
            // Hidden first, so the form disappears before the state is reset.
            this.Visible = false;
            this.pControl = null;
            // Restores a normal window state, so the next open is not shown minimized or
            // maximized.
            WindowState = FormWindowState.Normal;
        }

        /// <summary>
        /// Hides the form, writes each element in list order, then commits once. An entry whose
        /// text fails its range check is skipped silently while the others are still written.
        /// </summary>
        private void button1_Click(object sender, System.EventArgs e)
        {
            // Hidden before writing, so the user cannot edit while values are stored.
            this.Visible = false;
            WindowState = FormWindowState.Normal;
            // Elements are written in table order, each to its own row index.
            for (int i = 0; i < objectList.Count(); i++)
            {
                RelationObjectTableElement pElement = objectList[i];

                switch (pElement.type)
                {
                    // Position and text rows are never added to objectList, so these cases and the
                    // default never match an element.
                    case PtParamTableType.PtIoPosition:
                        break;
                    case PtParamTableType.PtIoPositionNewline:
                        break;
                    case PtParamTableType.PtIoPositionNextrow: 
                        break;
                    case PtParamTableType.PtIoText:
                        break;
                    case PtParamTableType.PtIoInt:
                        {
                            // Each write checks pControl, so the loop does nothing if the access
                            // object has been dropped.
                            if (this.pControl != null)
                            {
                                string valueText = ((TextBox)pElement.editObject).Text;
                                // Starts at 0, but SetValueInt runs only when the conversion
                                // succeeds, so a rejected text leaves the stored value unchanged.
                                int intValue = 0;
                                // The info text doubles as the allowed range, in the form
                                // "min...max".
                                if (ConvertToInt(valueText, ((Label)pElement.infoObject).Text, ref intValue))
                                {
                                    // Writes to the row the element was built from.
                                    this.pControl.SetValueInt(pElement.tabelIndex, intValue);
                                }
                            }
                            break;
                        }
                    case PtParamTableType.PtIoUint:
                        {
                            if (this.pControl != null)
                            {
                                // Parsed as hexadecimal, so "00FF" writes 255.
                                string valueText = ((TextBox)pElement.editObject).Text;
                                uint intValue = 0x00;
                                // The info text gives the range in hex as well.
                                if (ConvertToUInt(valueText, ((Label)pElement.infoObject).Text, ref intValue))
                                {
                                    this.pControl.SetValueUInt(pElement.tabelIndex, intValue);
                                }
                            }
                            break;
                        }
                    case PtParamTableType.PtIoDouble:
                        {
                            if (this.pControl != null)
                            {
                                // Parsed with nfi, so "2.5" is read as two and a half whatever the
                                // machine culture is.
                                string valueText = ((TextBox)pElement.editObject).Text;
                                double doubleValue = 0.0;
                                if (ConvertToDouble(valueText, ((Label)pElement.infoObject).Text, ref doubleValue))
                                {
                                    // Written only when the value is inside the info text's range,
                                    // if it has one.
                                    this.pControl.SetValueDouble(pElement.tabelIndex, doubleValue);
                                }
                            }
                            break;
                        }
                    case PtParamTableType.PtIoString:
                        {
                            if (this.pControl != null)
                            {
                                // Written as typed, with no check.
                                string valueText = ((TextBox)pElement.editObject).Text;
                                this.pControl.SetValueString(pElement.tabelIndex, valueText);
                            }
                            break;
                        }
                    case PtParamTableType.PtIoStringReadOnly:
                        {
                            if (this.pControl != null)
                            {
                                // Written like an ordinary string row.
                                string valueText = ((TextBox)pElement.editObject).Text;
                                this.pControl.SetValueString(pElement.tabelIndex, valueText);
                            }
                            break;
                        }
                    case PtParamTableType.PtIoEnumCombo:
                        {
                            if (this.pControl != null)
                            {
                                int selectedIndex;
                                // The combo holds only the names, so the list is read again from
                                // the table to map the chosen index back to its hex code. An entry
                                // without '=', or with a code that fails to parse, writes the
                                // index itself. This mirrors how the value was read when the form
                                // was built. With no entry selected the value stays as it was.
                                selectedIndex = ((ComboBox)pElement.editObject).SelectedIndex;
                                if (selectedIndex < 0) break;
                                PtParamScreenInfo pInfoComboBox = this.pControl.GetScreenInfo(pElement.tabelIndex);
                                string[] StringList = pInfoComboBox.stringList.Split(',');
                                // Guards the index against the list that has just been read again.
                                if (selectedIndex < StringList.Count())
                                {
                                    string[] dataList = StringList[selectedIndex].Split('=');
                                    if (dataList.Count() > 1)
                                    {
                                        try
                                        {
                                            // The hex code replaces the index, so with
                                            // "Off=0,On=1,Auto=A" choosing the third entry writes
                                            // 10.
                                            selectedIndex = Int32.Parse(dataList[1], System.Globalization.NumberStyles.HexNumber);
                                        }
                                        catch (Exception eError)
                                        {
                                        }
                                    }
                                }

                                // Writes the code, or the index itself when no code applied.
                                this.pControl.SetValueInt(pElement.tabelIndex, selectedIndex);
                            }
                            break;
                        }
                    case PtParamTableType.PtIoStringCombo:
                        {
                            if (this.pControl != null)
                            {
                                // Text, not SelectedItem, so typed text is written as well.
                                string stringIdx = ((ComboBox)pElement.editObject).Text;
                                this.pControl.SetValueString(pElement.tabelIndex, stringIdx);
                            }
                            break;
                        }
                    case PtParamTableType.PtIoCheckBox:
                        {
                            if (this.pControl != null)
                            {
                                // The checked state becomes exactly 1 or 0.
                                if (((CheckBox)pElement.editObject).Checked) this.pControl.SetValueInt(pElement.tabelIndex, 1);
                                else                                       this.pControl.SetValueInt(pElement.tabelIndex, 0);
                            }
                            break;
                        }
                    case PtParamTableType.PtIoGroupBoxFlags:
                        {
                            if (this.pControl != null)
                            {
                                int j;
                                int intValue;
                                // Bits start cleared, so unchecked options end up as 0 bits.
                                intValue = 0 ;
                                // Child index j is taken as bit j, which relies on the children
                                // staying in the order they were added.
                                for (j = 0; j < ((GroupBox)pElement.editObject).Controls.Count; j++)
                                {
                                    // Each child is one of the check boxes created for this group,
                                    // so the cast matches.
                                    if (((CheckBox)((GroupBox)pElement.editObject).Controls[j]).Checked)
                                        intValue |= (1 << j);
                                }
                                this.pControl.SetValueInt(pElement.tabelIndex, intValue);
                            }
                            break;
                        }
                    case PtParamTableType.PtIoGroupBoxRadio:
                        {
                            if (this.pControl != null)
                            {
                                int j;
                                int intValue;
                                intValue = 0;
                                // With the third button checked, the value becomes 1 << 2, which
                                // is 4. With none checked it stays 0.
                                for (j = 0; j < ((GroupBox)pElement.editObject).Controls.Count; j++)
                                {
                                    // Every child of a radio group is a RadioButton created for
                                    // it.
                                    if (((RadioButton)((GroupBox)pElement.editObject).Controls[j]).Checked)
                                        intValue |= (1 << j);
                                }
                                this.pControl.SetValueInt(pElement.tabelIndex, intValue);
                            }
                            break;
                        }
                    case PtParamTableType.PtIoResultBox:
                        {
                            if (this.pControl != null)
                            {
                                // The term text is written, not the computed result.
                                string valueText = ((TextBox)pElement.editObject).Text;
                                this.pControl.SetValueString(pElement.tabelIndex, valueText);
                            }
                            break;
                        }
                    default:
                        break;
                }
            }

            // A single commit after all values are set.
            this.pControl.Update(true, PtRcDataSetFlag.PtRcBitCommit);
            // Cleared after the commit, so later handler calls and writes see null until the next
            // open.
            this.pControl = null;
        }

        /// <summary>
        /// Returns true and sets intValue only when the value parses and passes the range check.
        /// A range whose bounds do not parse rejects every value.
        /// </summary>
        private bool ConvertToInt(string text, string range, ref int intValue)
        {
            // pValu1 is filled only by the range parse below.
            int pValu1=0;
            int pValu2, pValue;
            bool bRangeCheckOk = false;
            String[] dataRange;
            // Both "..." and spaces act as separators, so bounds may be written with or without
            // spaces around the dots.
            String[] splitPattern = new String[] { "...", " " };

            try
            {
                // Int32.Parse with the current culture allows a sign and surrounding spaces, so "
                // -7 " gives -7. Empty or non-numeric text throws and is turned into false.
                pValue = Int32.Parse(text);
            }
            catch (Exception eError)
            {
                // intValue is left unchanged on failure.
                return false;
            }

            /* range check*/
            if (range.Contains("..."))
            {
                // Splitting on "..." and on spaces, with empties removed, turns "-5...5" or "-5
                // ... 5" into the two bounds. Any words before the bounds make the parse fail.
                dataRange = range.Split(splitPattern, System.StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    // A range with only one bound, such as "5...", has a single part, so reading
                    // the second throws, the catch swallows it and the value is refused.
                    pValu1 = Int32.Parse(dataRange[0]);
                    pValu2 = Int32.Parse(dataRange[1]);
                    // Both bounds are inclusive, so "-5...5" accepts -5 and 5 but refuses 6.
                    if (pValue >= pValu1 && pValue <= pValu2) bRangeCheckOk = true;
                }
                catch (Exception eError)
                {
                }
            }
            else
            {
                // An info text without "..." sets no limits, so any parsed value passes, including
                // when the info text is empty.
                bRangeCheckOk = true;
            }

            // The caller's variable changes only when the check passes.
            if (bRangeCheckOk) intValue = pValue;

            return (bRangeCheckOk);
        }

        /// <summary>
        /// Value and bounds are all hex, so "0...FF" allows 0 to 255. Unparsable text is refused,
        /// as for integers.
        /// </summary>
        private bool ConvertToUInt(string text, string range, ref UInt32 intValue)
        {
            // pValu1 is filled only by the range parse below.
            UInt32 pValu1=0;
            UInt32 pValu2, pValue;
            bool bRangeCheckOk = false;
            String[] dataRange;
            // The same separators as for integers.
            String[] splitPattern = new String[] { "...", " " };

            try
            {
                // HexNumber allows only hex digits and surrounding spaces, so "1F" parses to 31,
                // while a "0x" prefix or a sign makes the parse fail.
                pValue = UInt32.Parse(text, System.Globalization.NumberStyles.HexNumber);
            }
            catch (Exception eError)
            {
                // intValue is left unchanged on failure.
                return false;
            }

            /* range check*/
            if (range.Contains("..."))
            {
                dataRange = range.Split(splitPattern, System.StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    // Bounds are hex too, and a missing second bound refuses the value, as for
                    // integers.
                    pValu1 = UInt32.Parse(dataRange[0], System.Globalization.NumberStyles.HexNumber);
                    pValu2 = UInt32.Parse(dataRange[1], System.Globalization.NumberStyles.HexNumber);
                    // Inclusive bounds. With "0...FF", the value "100" (256) is refused.
                    if (pValue >= pValu1 && pValue <= pValu2) bRangeCheckOk = true;
                }
                catch (Exception eError)
                {
                }
            }
            else
            {
                // No "..." in the info text means no limits.
                bRangeCheckOk = true;
            }

            // The caller's variable changes only when the check passes.
            if (bRangeCheckOk) intValue = pValue;

            return (bRangeCheckOk);
        }

        /// <summary>
        /// Value and bounds are parsed with nfi, so "0.5...2.5" uses '.' as the decimal separator.
        /// Unparsable text is refused.
        /// </summary>
        private bool ConvertToDouble(string text, string range, ref double doubleValue)
        {
            // pValu1 is filled only by the range parse below.
            double pValu1 = 0;
            double pValu2, pValue;
            bool bRangeCheckOk = false;
            String[] dataRange;
            // The same separators as for integers.
            String[] splitPattern = new String[] { "...", " " };

            try
            {
                // The default style for this overload accepts a sign, a decimal point and an
                // exponent, so "1.5e3" gives 1500.
                pValue = double.Parse(text, nfi);
            }
            catch (Exception eError)
            {
                // doubleValue is left unchanged on failure.
                return false;
            }

            /* range check*/
            if (range.Contains("..."))
            {
                dataRange = range.Split(splitPattern, System.StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    // Bounds use nfi as well, so "0.5...2.5" is read with '.' as the decimal
                    // separator.
                    pValu1 = double.Parse(dataRange[0], nfi);
                    pValu2 = double.Parse(dataRange[1], nfi);
                    // Both bounds are inclusive.
                    if (pValue >= pValu1 && pValue <= pValu2) bRangeCheckOk = true;
                }
                catch (Exception eError)
                {
                }
            }
            else
            {
                // No "..." in the info text means no limits.
                bRangeCheckOk = true;
            }

            // The caller's variable changes only when the check passes.
            if (bRangeCheckOk) doubleValue = pValue;

            return (bRangeCheckOk);
        }

        /// <summary>
        /// Closing is turned into hiding so the instance stays usable. Nothing is written back on
        /// this path.
        /// </summary>
        private void PtParameterForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancelling the close keeps the window object alive, so OpenParameterForm can show it
            // again.
            e.Cancel = true;
            this.Visible = false;
            // Restores a normal window state, as Ok and Cancel do.
            WindowState = FormWindowState.Normal;
        }
    }
}
