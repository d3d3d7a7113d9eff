/*
 * Shows a script-like listing of a PtRunControl's items in a fixed-width character grid and lets
 * the user edit it with keys, mouse drag selection, clipboard, undo and pop-up completion lists.
 * FillEditorWin turns the item list and each item's parameter table into text, and ScanEditorText
 * rebuilds the items from that text, stopping at the first faulty entry and marking it with a red
 * arrow. All text lives in one StringBuilder whose lines FormatText re-indents and ends with
 * "\r\n"; an item's parameter lines may be folded into its header line, with '\t' standing where
 * '\n' would be. Most methods find lines through GetLineInfo, which caches its last hit in the
 * shared lInfo, so each call overwrites what the caller read before. Drawing goes straight to
 * CreateGraphics line by line, and edits record undo snapshots through ContentChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using ParameterClientForm;
using ParamAccess;
using Pt2dClient;

namespace Pt2Dcheck
{
    public class EditorForm : ScrollableControl
    {
        /// <summary>
        /// Monospaced font used to measure the character grid in the constructor, to draw every
        /// character and to size the tool tip box.
        /// </summary>
        private Font font;
        private Brush[] brushTab;
        private I18N i18n;
        /// <summary>
        /// Number format with '.' as decimal separator and no group separator. AddParams writes
        /// doubles with it and ConvertToDouble reads them back with it, so the text round-trips
        /// whatever the system culture is.
        /// </summary>
        private NumberFormatInfo nfi;

        /// <summary>
        /// Widest line in characters after the last FormatText, counting the indentation spaces.
        /// </summary>
        private int maxCharInLine;
        /// <summary>
        /// Number of parts FormatText got by splitting on '\n', including the empty part after the
        /// final '\n'; for "a\r\nb\r\n" this is 3.
        /// </summary>
        private int maxLines;

        /// <summary>
        /// The whole editor text. Lines end in "\r\n"; a folded item line holds its parameter lines
        /// after "\r\t" separators instead. Character offsets into it are computed from lInfo.start
        /// plus a cursor column, so any edit shifts the offsets of all later lines.
        /// </summary>
        private StringBuilder content;
        /// <summary>
        /// Pixels by which each glyph is drawn left of its grid cell, one eighth of the cell width.
        /// </summary>
        private int textShift;
        /// <summary>
        /// Size of one character cell, used to fill cell backgrounds.
        /// </summary>
        private Size charField;

        private string[] varList;
        // Empty until a tip file is read, so highlighting and completion work without one.
        private ToolTipStruct[] toolTipList = new ToolTipStruct[0];
        /// <summary>
        /// Counts ticks of toolTipTimer since the list selection last changed; the tip appears at 2
        /// ticks and hides at 30.
        /// </summary>
        private int toolTipTimerTick;
        private string[] funcTab = new string[0];

        private string[] extTab_de = { "wert", "x", "y", "punkt", "r", "gerade",
                "kreis", "daten", "tabelle", "winkel", "string", "vektor", "a", "b",
                "c", "d", "e", "f", "g", "h", "ellipse", "marke", "liste", "index",
                "linie", "l", "rval", "arc_s", "arc_e" };

        private string[] extTab_en = { "value", "x", "y", "point", "r", "straight",
                "circle", "data", "table", "angle", "string", "vector", "a", "b",
                "c", "d", "e", "f", "g", "h", "ellipse", "mark", "list", "index",
                "line", "l", "rval", "arc_s", "arc_e" };
        /// <summary>
        /// Active member name table, the German one until SetLanguage chooses otherwise.
        /// </summary>
        private string[] extTab;
        /// <summary>
        /// Cell width and height in pixels; 8 only until the constructor measures the font.
        /// </summary>
        int incX = 8;
        int incY = 8;

        /// <summary>
        /// Text cursor, selection range and drag state, all in grid coordinates: X is the column, Y
        /// the line.
        /// </summary>
        TextCursor tCursor = new TextCursor();
        /// <summary>
        /// Top-left pixel of the text area before scrolling. The 20 pixels left of it form the
        /// margin where fold icons and the error arrow are drawn and where mouse clicks toggle
        /// folding.
        /// </summary>
        Point startPos = new Point(20, 8);
        /// <summary>
        /// Index of the faulty entry in ScanEditorText's split of the text, not a display line; -1
        /// means no error arrow.
        /// </summary>
        int lineWithError = -1;
        /// <summary>
        /// Shared result and cache of GetLineInfo. Most methods read it right after calling
        /// GetLineInfo, and RedisplayLine rewrites it, so a value read before a redraw is stale
        /// afterwards.
        /// </summary>
        LineInfo lInfo = new LineInfo();
        /// <summary>
        /// Completion list shown below the cursor; while it is visible, mouse clicks in the editor
        /// are ignored and typed keys go to its handlers.
        /// </summary>
        ListBox listBox = new ListBox();
        /// <summary>
        /// Characters typed since the completion list opened. They are kept in content right after
        /// the cursor, and the list handlers remove and reinsert them as the user types.
        /// </summary>
        string storedChar = "";
        /// <summary>
        /// Drives the delayed tool tip for the selected list entry.
        /// </summary>
        System.Windows.Forms.Timer toolTipTimer = new System.Windows.Forms.Timer();
        TextBox toolTipBox = new TextBox();
        /// <summary>
        /// Text snapshots for undo and redo; undoIndex points at the snapshot that matches the
        /// current text.
        /// </summary>
        List<string> undoList = new List<string>();
        int undoIndex;

        /// <summary>
        /// Draws glyphs without antialiasing, snapped to the pixel grid, the same hint in every
        /// drawing path so a single redrawn cell matches its neighbours.
        /// </summary>
        TextRenderingHint textRenderHint = TextRenderingHint.SingleBitPerPixelGridFit;

        public EditorForm()
        {
            extTab = this.extTab_de;

            // A fixed culture with its separators overridden, so parsing and formatting do not
            // depend on the user's settings.
            nfi = new CultureInfo("de-DE", false).NumberFormat;
            nfi.NumberDecimalSeparator = ".";
            nfi.NumberGroupSeparator = "";

            font = new Font("Courier New", 10, FontStyle.Regular, GraphicsUnit.Point);
            i18n = new I18N();
            content = new StringBuilder(32000);

            // brushTab is still null here, so this block runs once per instance and sets up all 17
            // color indices.
            if (brushTab == null)
            {
                brushTab = new Brush[17];
                brushTab[0] = new SolidBrush(Color.FromArgb(0x00, 0x00, 0x00));
                brushTab[1] = new SolidBrush(Color.FromArgb(0x00, 0x00, 0x80));
                brushTab[2] = new SolidBrush(Color.SteelBlue);
                brushTab[3] = new SolidBrush(Color.FromArgb(0x00, 0x80, 0x80));
                brushTab[4] = new SolidBrush(Color.FromArgb(0x80, 0x00, 0x00));
                brushTab[5] = new SolidBrush(Color.FromArgb(0x80, 0x00, 0x80));
                brushTab[6] = new SolidBrush(Color.FromArgb(0x80, 0x80, 0x00));
                brushTab[7] = new SolidBrush(Color.FromArgb(0xC0, 0xC0, 0xC0));
                brushTab[8] = new SolidBrush(Color.YellowGreen);
                brushTab[9] = new SolidBrush(Color.FromArgb(0x00, 0x00, 0xFF));
                brushTab[10] = new SolidBrush(Color.FromArgb(0x00, 0xFF, 0x00));
                brushTab[11] = new SolidBrush(Color.FromArgb(0x00, 0xFF, 0xFF));
                brushTab[12] = new SolidBrush(Color.LightCoral);
                brushTab[13] = new SolidBrush(Color.FromArgb(0xFF, 0x00, 0xFF));
                brushTab[14] = new SolidBrush(Color.FromArgb(0xFF, 0xFF, 0x00));
                brushTab[15] = new SolidBrush(Color.FromArgb(0xFF, 0xFF, 0xFF));
                brushTab[16] = new SolidBrush(Color.FromArgb(0xE0, 0xE0, 0xE0));
            }

            // The grid is measured once: a character's advance is the width difference between
            // "H0123456789" and "H" divided by the ten digits, which removes the padding
            // MeasureString adds. With widths 92.3 and 14.6 this gives 7.77, truncated to 7 and
            // raised to 8.
            Graphics measureGraph = CreateGraphics();
            SizeF sf1 = measureGraph.MeasureString("H", font);
            SizeF sf2 = measureGraph.MeasureString("H0123456789", font);
            measureGraph.Dispose();
            incX = (int) ((sf2.Width - sf1.Width) / 10) + 1;
            incY = font.Height + 2;
            charField = new Size(incX, incY);
            // With an 8-pixel cell this shift is 1 pixel.
            textShift = incX / 8;
            AutoScroll = true;

            // The cursor starts at the first column of the first line with no selection, since
            // start and stop ranges are both (0,0).
            tCursor.textPosition.X = 0;
            tCursor.textPosition.Y = 0;
            tCursor.visible = false;
            tCursor.suppress = false;
            tCursor.pen = new Pen(Color.Black);

            lInfo.lastLine = 0;
            // index -1 tells GetLineInfo that nothing is cached yet.
            lInfo.index = -1;

            // The list is a child control, so its Location is relative to this control and moves
            // with the scroll offset added in OnKeyPress.
            listBox.Visible = false;
            listBox.MouseDoubleClick += new MouseEventHandler(ListBoxSelectEvent);
            listBox.KeyUp += new KeyEventHandler(ListBoxSelectKey);
            listBox.KeyPress += new KeyPressEventHandler(ListBoxKeyPressEvent);
            listBox.SelectedIndexChanged += new EventHandler(ListBoxSelectionChanged);
            Controls.Add(listBox);

            // With 500 ms per tick, the tip appears about one second after a selection settles and
            // hides about fifteen seconds after it.
            toolTipTimer.Enabled = false;
            toolTipTimer.Interval = 500;
            toolTipTimer.Tick += new EventHandler(ListBoxTipTimer);
            toolTipBox.Font = font;
            toolTipBox.Visible = false;
            toolTipBox.Multiline = true;
            toolTipBox.WordWrap = false;
            toolTipBox.BorderStyle = BorderStyle.FixedSingle;
            toolTipBox.ForeColor = Color.Black;
            toolTipBox.BackColor = Color.Gainsboro;
            Controls.Add(toolTipBox);
        }

        /// <summary>
        /// Holds the blinking caret state and the selection; startRange is where the selection
        /// begins and stopRange where the mouse or keyboard ended it.
        /// </summary>
        private class TextCursor
        {
            public Point textPosition;
            public Point startRange;
            public Point stopRange;
            public Point currPosition;
            public bool visible;
            public bool suppress;
            public Pen pen;

            /// <summary>
            /// Tests the half-open range from startRange to stopRange in reading order: a cell is
            /// marked when it is at or after startRange and before stopRange. With start (3,1) and
            /// stop (2,2), cells (3..end,1) and (0..1,2) are marked; when stopRange lies before
            /// startRange, nothing is marked.
            /// </summary>
            public bool InHeighlightRange(Point currentPosition)
            {
                bool mark = false;
                // True on the start line from the start column on, and on every later line.
                if ((currentPosition.X >= startRange.X) && (currentPosition.Y >= startRange.Y)
                            || (currentPosition.Y > startRange.Y)) {
                    mark = true;
                }
                // Cells at or after stopRange leave the range again, so the stop cell itself is
                // not marked.
                if ((currentPosition.X >= stopRange.X) && (currentPosition.Y >= stopRange.Y)
                            || (currentPosition.Y > stopRange.Y)) {
                    mark = false;
                }
                return mark;
            }

            /// <summary>
            /// True whenever the two ends differ, also when stopRange lies before startRange; the
            /// edit methods compute a character count from the ends and act only when it is
            /// positive.
            /// </summary>
            public bool IsHeighlighted {
                get {
                    return ((startRange.X != stopRange.X) || (startRange.Y != stopRange.Y));
                }
            }
        }

        /// <summary>
        /// Result of GetLineInfo and its resume point for the next lookup.
        /// </summary>
        private class LineInfo
        {
            /// <summary>
            /// Offset in content of the line's first character, -1 when the line was not found.
            /// </summary>
            public int start;
            /// <summary>
            /// Characters of the line before the '\r' that ends it, or before the first "\r\t" when
            /// only the folded header is asked for. "ab\r\n" gives 2, "\r\n" gives 0.
            /// </summary>
            public int length;
            /// <summary>
            /// Offset just past the line's '\n', -1 when the line was not found or RedisplayLine
            /// drew below the clip area. Redraw loops stop when it turns negative.
            /// </summary>
            public int index;
            public int line;
            /// <summary>
            /// -1 for a plain line, 1 when the line holds a '\t' and so is folded, 0 when the last
            /// relevant mark was a single quote, as in an unfolded item header. It selects the
            /// margin icon and what a margin click does.
            /// </summary>
            public int extendStatus;
            /// <summary>
            /// True when the first non-blank character is '.', which marks a parameter line.
            /// </summary>
            public bool lineStartWithDot;
            /// <summary>
            /// Copy of maxLines from the last FormatText; the Right key uses it as the line limit.
            /// </summary>
            public int lastLine;
        }

        /// <summary>
        /// One signature from the tip file: the text before and after '=' on a signature line, plus
        /// its comment lines.
        /// </summary>
        public class FunctionInfo
        {
            public string result;
            public string parameter;
            public string[] comments;

            public FunctionInfo()
            {
                result = "";
                parameter = "";
                comments = null;
            }
        }

        /// <summary>
        /// Tip file entry for one function: its name, a description line and its signatures.
        /// </summary>
        [Serializable()]
        private class ToolTipStruct
        {
            public string key;
            public string description;
            public FunctionInfo[] functionInfos;

            public ToolTipStruct()
            {
                key = "";
                description = "";
                functionInfos = null;
            }
        }

        /// <summary>
        /// Colors the whole line as comment when "//" occurs anywhere in it. The stop marker goes
        /// before the final character, which is the line's '\r' in the copy RedisplayLine passes
        /// in. Returning true makes RedisplayLine skip string, variable and keyword marking for the
        /// line.
        /// </summary>
        private bool MarkComments(StringBuilder sb)
        {
            bool hit = false;
            string mStart = "@07";
            string mStop = "@00";

            if (sb.ToString().Contains("//")) {
                sb.Insert(0, mStart);
                sb.Insert(sb.Length - 1, mStop);
                hit = true;
            }
            return hit;
        }

        private void MarkStrings(StringBuilder sb)
        {
            int i = 0;
            string mStart = "@12";
            string mStop = "@00";

            while (i < sb.Length) {
                if (sb[i] == '\x22') {
                    int j = 1;
                    while (((i + j) < sb.Length) &&
                            (sb[i + j] != '\x22' && (sb[i + j] != '\n'))) {
                        j++;
                    }
                    // For "x = \"ab\"" the opening quote is at 4 and j ends at 3. After "@12" goes
                    // in, the jump 3 + 3 + 1 lands just past the closing quote, now at 10, where
                    // "@00" is inserted.
                    if ((i + j) < sb.Length) {
                        sb.Insert(i, mStart);
                        i += mStart.Length + j + 1;
                        sb.Insert(i, mStop);
                        i += mStop.Length;
                    }
                }
                i++;
            }
        }

        private void MarkLocalVars(StringBuilder sb)
        {
            int i = 0;
            string mStart = "@08";
            string mStop = "@00";

            while (i < sb.Length) {
                if (sb[i] == '%') {
                    int j = 1;
                    while (((i + j) < sb.Length) &&
                            (Char.IsLetterOrDigit(sb[i + j]) && (sb[i + j] != '\n'))) {
                        j++;
                    }
                    if ((i + j) < sb.Length) {
                        sb.Insert(i, mStart);
                        // For "%ab+" j is 3, so the stop marker goes right after 'b', before '+'.
                        i += mStart.Length + j;
                        sb.Insert(i, mStop);
                        i += mStop.Length;
                    }
                }
                i++;
            }
        }

        private void HeighlightIt(StringBuilder sb, string[] keyWords, string rtfColor,
                bool expectLeadingDot, bool noLeadingDot)
        {
            int i = 0;
            int j;
            int anz = keyWords.Count();
            string mStop = "@00";
            bool quoted = false;
            bool singleQuoted = false;

            // The quote flags are toggled before the keyword test at the same position, so a quote
            // character itself never starts a match.
            while (i < sb.Length) {
                if (sb[i] == '\x22') {
                    if (quoted) {
                        quoted = false;
                    }
                    else {
                        quoted = true;
                    }
                }
                if (sb[i] == '\x27') {
                    if (singleQuoted) {
                        singleQuoted = false;
                    }
                    else {
                        singleQuoted = true;
                    }
                }
                // Keywords are tried in table order at each position; after a match i has moved
                // past the inserted markers, so later keywords are tested at the new position.
                for (j = 0; j < anz; j++) {
                    if (!quoted & !singleQuoted) {
                        if (sb[i] == keyWords[j][0]) {
                            int len = keyWords[j].Length;
                            // The keyword needs at least one character after it; the trailing '\r'
                            // of a line copy provides it for a word at the end of the line.
                            if ((sb.Length > (i + len))
                                   && (sb.ToString(i, len).CompareTo(keyWords[j]) == 0)) {
                                int mark = 1;
                                // A match counts only as a whole word: a letter, digit or '_' on
                                // either side cancels it, so "xpos" gives no match for "x".
                                if (i > 0 && Char.IsLetterOrDigit(sb[i - 1])) {
                                    mark = 0;
                                }
                                if (i > 0 && sb[i - 1] == '_') {
                                    mark = 0;
                                }
                                if (expectLeadingDot && (i > 0) && (sb[i - 1] != '.')) {
                                    mark = 0;
                                }
                                if (noLeadingDot && (i > 0) && (sb[i - 1] == '.')) {
                                    mark = 0;
                                }
                                if ((i + len < sb.Length) && Char.IsLetterOrDigit(sb[i + len])) {
                                    mark = 0;
                                }
                                if ((i + len < sb.Length) && sb[i + len] == '_') {
                                    mark = 0;
                                }
                                // After inserting the color marker, i skips the marker and the
                                // keyword, then the stop marker, so the inserted text is not
                                // searched again.
                                if (mark == 1) {
                                    sb.Insert(i, rtfColor);
                                    i += rtfColor.Length + len;
                                    sb.Insert(i, mStop);
                                    i += mStop.Length;
                                }
                            }
                        }
                    }
                }
                i++;
            }
        }

        /// <summary>
        /// Appends one line per parameter of itemName, each indented 4 spaces per tabLevel,
        /// starting with '.' and ending in "\r\t", so the parameters stay folded into the header
        /// that the caller already ended with "\r\t". Finally the last '\t' is replaced by '\n'.
        /// Two parameters give "Cam 'camera'\r\t    .gain = 3\r\t    .mode = 1\r\n".
        /// </summary>
        private void AddParams(PtRcParamControl paramControl, StringBuilder sb,
                string itemName, int tabLevel)
        {
            if (paramControl != null) {
                paramControl.SelectItem(itemName);
                int maxItems = paramControl.MaxTableItems;
                for (int i = 0; i < maxItems; i++) {
                    // Each table type picks the getter that matches its value; file and strike-out
                    // entries are written with " ~ " instead of " = ", which ScanEditorText
                    // accepts as separator as well.
                    switch (paramControl.GetScreenInfo(i).type) {
                        case PtParamTableType.PtParamTableStrList:
                            sb.Append(' ', 4 * tabLevel);
                            sb.Append(".");
                            sb.Append(paramControl.GetScreenInfo(i).Label);
                            sb.Append(" = ");
                            sb.Append(paramControl.GetValueInt(i).ToString());
                            sb.Append("\r\t");
                            break;
                        case PtParamTableType.PtParamTableUInt:
                            sb.Append(' ', 4 * tabLevel);
                            sb.Append(".");
                            sb.Append(paramControl.GetScreenInfo(i).Label);
                            sb.Append(" = ");
                            sb.Append(paramControl.GetValueUInt(i).ToString());
                            sb.Append("\r\t");
                            break;
                        case PtParamTableType.PtParamTableDouble:
                            sb.Append(' ', 4 * tabLevel);
                            sb.Append(".");
                            sb.Append(paramControl.GetScreenInfo(i).Label);
                            sb.Append(" = ");
                            // Written with nfi so ConvertToDouble reads the value back with the
                            // same '.' separator.
                            sb.Append(paramControl.GetValueDouble(i).ToString(nfi));
                            sb.Append("\r\t");
                            break;
                        case PtParamTableType.PtParamTableString:
                            sb.Append(' ', 4 * tabLevel);
                            sb.Append(".");
                            sb.Append(paramControl.GetScreenInfo(i).Label);
                            sb.Append(" = ");
                            sb.Append(paramControl.GetValueString(i));
                            sb.Append("\r\t");
                            break;
                        case PtParamTableType.PtParamTableFile:
                            sb.Append(' ', 4 * tabLevel);
                            sb.Append(".");
                            sb.Append(paramControl.GetScreenInfo(i).Label);
                            sb.Append(" ~ ");
                            sb.Append(paramControl.GetValueString(i));
                            sb.Append("\r\t");
                            break;
                        case PtParamTableType.PtParamTableWatch:
                            sb.Append(' ', 4 * tabLevel);
                            sb.Append(".");
                            sb.Append(paramControl.GetScreenInfo(i).Label);
                            sb.Append(" = ");
                            sb.Append(paramControl.GetValueInt(i).ToString());
                            sb.Append("\r\t");
                            break;
                        case PtParamTableType.PtParamTablePlotFile:
                            sb.Append(' ', 4 * tabLevel);
                            sb.Append(".");
                            sb.Append(paramControl.GetScreenInfo(i).Label);
                            sb.Append(" = ");
                            sb.Append(paramControl.GetValueString(i));
                            sb.Append("\r\t");
                            break;
                        case PtParamTableType.PtParamTableJointFile:
                            sb.Append(' ', 4 * tabLevel);
                            sb.Append(".");
                            sb.Append(paramControl.GetScreenInfo(i).Label);
                            sb.Append(" = ");
                            sb.Append(paramControl.GetValueInt(i).ToString());
                            sb.Append("\r\t");
                            break;
                        case PtParamTableType.PtParamTableGraph:
                            sb.Append(' ', 4 * tabLevel);
                            sb.Append(".");
                            sb.Append(paramControl.GetScreenInfo(i).Label);
                            sb.Append(" = ");
                            sb.Append(paramControl.GetValueInt(i).ToString());
                            sb.Append("\r\t");
                            break;
                        case PtParamTableType.PtParamTablePicture:
                            sb.Append(' ', 4 * tabLevel);
                            sb.Append(".");
                            sb.Append(paramControl.GetScreenInfo(i).Label);
                            sb.Append(" = ");
                            sb.Append(paramControl.GetValueInt(i).ToString());
                            sb.Append("\r\t");
                            break;
                        case PtParamTableType.PtParamTableStrikeOut:
                            sb.Append(' ', 4 * tabLevel);
                            sb.Append(".");
                            sb.Append(paramControl.GetScreenInfo(i).Label);
                            sb.Append(" ~ ");
                            sb.Append(paramControl.GetValueString(i));
                            sb.Append("\r\t");
                            break;
                    }
                }
                // Drops the '\t' of the last "\r\t" written, or of the header's "\r\t" when the
                // item has no parameters, so the line ends in "\r\n".
                if (sb.Length > 0) {
                    sb.Remove(sb.Length - 1, 1);
                }
                sb.Append("\n");
            }
        }

        /// <summary>
        /// Rebuilds the editor text from the run control's item list: blocks become name lines with
        /// braces, camera, filter, result and display items become header lines with their
        /// parameters folded in, relations become "name = expression" and comment items "//" lines.
        /// Variables go to varList instead of the text. Afterwards the text is formatted and drawn,
        /// and the undo history restarts with it as the only snapshot.
        /// </summary>
        public void FillEditorWin(PtRunControl runControl, PtRcParamControl paramControl,
                PtLanguageCode lCode)
        {
            PtNameInstance instructItem = new PtNameInstance();
            string[] delimiter = { "\n" };
            List<string> cmdStack = new List<string>();
            int i, j, level;

            // Clears any error arrow from a previous scan.
            lineWithError = -1;
            content.Clear();
            runControl.GetListOf(PtListTyp.PT_LIST_TYP_ITEM, instructItem.ListHandle);
            level = 0;
            StringBuilder sbVar = new StringBuilder();
            for (i = 0; i < instructItem.MaxIndex; i++) {
                instructItem.Index((uint)i);
                // Item Text is compared with the names of the open blocks on cmdStack; blocks are
                // closed from the innermost until one matches. Closing the outermost block also
                // adds a blank line between top-level blocks.
                if (instructItem.Text != null) {
                    while (level > 0 && (instructItem.Text.CompareTo(cmdStack.ElementAt(level - 1)) != 0)) {
                        if (level > 0) {
                            level--;
                            cmdStack.RemoveAt(level);
                            content.Append(' ', 4 * level);
                            content.Append("}\n");
                            if (level == 0) {
                                content.Append("\n");
                            }
                        }
                    }
                }
                // The node type decides the line format; unknown types write nothing.
                switch ((PtNodeTyp) instructItem.Attr) {
                    case PtNodeTyp.PT_NODE_NONE:
                        break;
                    case PtNodeTyp.PT_NODE_KAMERA:
                        content.Append(' ', 4 * level);
                        content.Append(instructItem.Name);
                        // The header ends in "\r\t" so AddParams can fold the parameter lines into
                        // it.
                        content.Append(" 'camera'\r\t");
                        AddParams(paramControl, content, instructItem.Name, level + 1);
                        break;
                    case PtNodeTyp.PT_NODE_M_BOX:
                        content.Append(' ', 4 * level);
                        content.Append(instructItem.Name);
                        content.Append(" 'filter:");
                        content.Append(instructItem.Comment);
                        content.Append("'\r\t");
                        AddParams(paramControl, content, instructItem.Name, level + 1);
                        break;
                    case PtNodeTyp.PT_NODE_RELATION:
                        content.Append(' ', 4 * level);
                        content.Append(instructItem.Name);
                        content.Append(" = ");
                        // The relation's expression is read from parameter 2 of the item;
                        // ScanEditorText writes it back to the same index.
                        paramControl.SelectItem(instructItem.Name);
                        content.Append(paramControl.GetValueString(2));
                        content.Append("\n");
                        break;
                    case PtNodeTyp.PT_NODE_RESULT:
                        content.Append(' ', 4 * level);
                        content.Append(instructItem.Name);
                        content.Append(" 'result'\r\t");
                        AddParams(paramControl, content, instructItem.Name, level + 1);
                        break;
                    // Block-like nodes open a brace block and push their name, so later items are
                    // nested until the item Text check above closes the block.
                    case PtNodeTyp.PT_NODE_KNOTEN:
                        content.Append(' ', 4 * level);
                        content.Append(instructItem.Name);
                        content.Append("\n");
                        content.Append(' ', 4 * level);
                        content.Append("{\n");
                        level++;
                        cmdStack.Add(instructItem.Name);
                        break;
                    case PtNodeTyp.PT_NODE_SUBR:
                        content.Append(' ', 4 * level);
                        content.Append(instructItem.Name);
                        content.Append(" (subroutine)");
                        content.Append("\n");
                        content.Append(' ', 4 * level);
                        content.Append("{\n");
                        level++;
                        cmdStack.Add(instructItem.Name);
                        break;
                    // Variables do not appear in the text; they are only highlighted.
                    case PtNodeTyp.PT_NODE_VARIABLE:
                        sbVar.Append(instructItem.Name);
                        sbVar.Append("\n");
                        break;
                    // Top-level headers are written translated through I18N; ScanEditorText
                    // recognizes them by the same translated text.
                    case PtNodeTyp.PT_NODE_TOP_PP:
                        content.Append(' ', 4 * level);
                        content.Append(i18n.GetI18Text(instructItem.Name, lCode));
                        content.Append("\n");
                        content.Append(' ', 4 * level);
                        content.Append("{\n");
                        level++;
                        cmdStack.Add(instructItem.Name);
                        break;
                    case PtNodeTyp.PT_NODE_TOP_SUBR:
                        content.Append(' ', 4 * level);
                        content.Append(i18n.GetI18Text(instructItem.Name, lCode));
                        content.Append("\n");
                        content.Append(' ', 4 * level);
                        content.Append("{\n");
                        level++;
                        cmdStack.Add(instructItem.Name);
                        break;
                    case PtNodeTyp.PT_NODE_DISPLAY:
                        content.Append(' ', 4 * level);
                        content.Append(instructItem.Name);
                        content.Append(" 'display'\r\t");
                        AddParams(paramControl, content, instructItem.Name, level + 1);
                        break;
                    // The comment text is parameter 0 of the comment item; ScanEditorText stores
                    // it there again.
                    case PtNodeTyp.PT_NODE_COMMENT:
                        content.Append(' ', 4 * level);
                        content.Append("//");
                        paramControl.SelectItem(instructItem.Name);
                        content.Append(paramControl.GetValueString(0));
                        content.Append("\n");
                        break;
                }
            }
            // Closes the blocks still open at the end of the list in the same way as above.
            while (level > 0) {
                level--;
                content.Append(' ', 4 * level);
                content.Append("}\n");
                if (level == 0) {
                    content.Append("\n");
                }
            }
            // One name per '\n'; empty parts are dropped so no empty keyword reaches HeighlightIt.
            varList = sbVar.ToString().Split(delimiter, StringSplitOptions.RemoveEmptyEntries);

            instructItem.Dispose();
            // FormatText normalizes indentation and "\r\n" endings before the first drawing; the
            // scroll size is then set from the resulting line count.
            FormatText();
            AdjustScrollSizeToVisibleLines();
            using (Graphics paintGraph = CreateGraphics()) OnPaint(new PaintEventArgs(paintGraph, ClientRectangle));
            // The freshly loaded text becomes the base state, so undo cannot go back past it.
            undoList.Clear();
            undoList.Add(content.ToString());
            undoIndex = 0;
        }

        /// <summary>
        /// Rebuilds content with fresh indentation: each line is trimmed at the start and its '\r'
        /// removed, then indented 4 spaces per open brace level, plus one level when it starts with
        /// '.'. A '}' is placed one level lower and a '{' raises the level for the lines after it.
        /// "a\n{\n.x = 1\n}\n" becomes "a", "{", "        .x = 1", "}", each ending "\r\n". Also a
        /// bare '\n' from pasted text ends up as "\r\n".
        /// </summary>
        private void FormatText()
        {
            int i;
            int pos = 0;
            char[] delimiter = { '\n' };
            char[] charRemove = { '\n', '\r' };
            string[] line = content.ToString().Split(delimiter);

            content.Clear();
            maxLines = line.Count();
            maxCharInLine = 0;
            for (i = 0; i < maxLines; i++) {
                // The empty entry after the final '\n' is no line of its own.
                if (i == maxLines - 1 && line[i].Length == 0) {
                    break;
                }
                int additive = 0;
                int indent = 0;
                int neaten;
                // Only the start of the whole part is trimmed, so the parameter lines inside a
                // folded line keep their own indentation after each "\r\t".
                string tmpl = line[i].TrimStart(new char[0]).TrimEnd(charRemove);

                if (tmpl.Length > 0) {
                    if (tmpl[0] == '.') {
                        additive = 1;
                    }
                    // The level is never lowered below zero, so extra closing braces stay at
                    // column 0.
                    if ((tmpl[0] == '}') && (pos > 0)) {
                        pos--;
                    }
                    if (tmpl[0] == '{') {
                        indent = 1;
                    }
                }
                // The line gets its indentation plus its text; its width is measured for
                // maxCharInLine.
                content.Append(' ', 4 * (pos + additive));
                content.Append(tmpl);
                content.Append("\r\n");
                neaten = 4 * (pos + additive) + tmpl.Length;
                if (neaten > maxCharInLine) {
                    maxCharInLine = neaten;
                }
                pos = pos + indent;
            }
            // GetLineInfo results from before the rewrite no longer match; lastLine is refreshed
            // here, and later lookups rescan from the start or from a cached '\n'.
            lInfo.lastLine = maxLines;
        }

        /// <summary>
        /// Draws one character into its grid cell when the cell meets the clip area: selected cells
        /// get the selection brush, others a background fill only when drawBack is set, then the
        /// glyph shifted left by textShift.
        /// </summary>
        private void DrawChar(Graphics graphic, string zeichen, int lineNumber, int posCount,
                int colorIndex, Rectangle clipRegion, bool drawBack)
        {
            Point vpos;

            if (graphic != null && font != null) {
                vpos = startPos;
                vpos.X += AutoScrollPosition.X + posCount * incX;
                vpos.Y += AutoScrollPosition.Y + lineNumber * incY;

                if ((vpos.X + incX > clipRegion.Left && vpos.X < clipRegion.Right) &&
                        (vpos.Y + incY > clipRegion.Top && vpos.Y < clipRegion.Bottom)) {

                    if (tCursor.InHeighlightRange(new Point(posCount, lineNumber))) {
                        graphic.FillRectangle(brushTab[7], new Rectangle(vpos, charField));
                    }
                    else {
                        if (drawBack) {
                            graphic.FillRectangle(brushTab[15], new Rectangle(vpos, charField));
                        }
                    }
                    graphic.TextRenderingHint = textRenderHint;
                    graphic.DrawString(zeichen, font, brushTab[colorIndex], vpos.X - textShift, vpos.Y);
                }
            }
        }

        /// <summary>
        /// Finds line lineNumber by scanning content for '\n' and fills info with its start,
        /// length, end and fold state. With onlyUntilTab the length stops at the first '\t', so a
        /// folded line reports only its header. A line counts only once its '\n' is passed, so text
        /// after the last '\n' is never found; FormatText keeps a "\r\n" after every line.
        /// </summary>
        private void GetLineInfo(int lineNumber, ref LineInfo info, bool onlyUntilTab)
        {
            int i = 0;
            int lStart = 0;
            int lMiddle = 0;
            int lNumber = -1;
            bool line = true;
            bool search = true;
            bool forStart = true;

            info.length = 0;
            // Resumes from the cached result instead of offset 0: for a later line from
            // info.index, for the same line from info.start. The character before the cached
            // position must be '\n' so the scan resumes on a line boundary.
            if (info.index >= 0 && info.start >= 0 && info.line >= 0) {
                if ((lineNumber > info.line) && (info.index > 0) && (content[info.index - 1] == '\n')) {
                    i = info.index;
                    lNumber = info.line;
                }
                // info.start > 0 excludes the first line, which is simply rescanned from offset 0.
                if ((lineNumber == info.line) && (info.start > 0) && (content[info.start - 1] == '\n')) {
                    i = info.start;
                    lNumber = info.line - 1;
                }
            }
            // Marks the result as not found until the scan reaches the line.
            info.index = -1;
            info.start = -1;

            while (i < content.Length && lNumber != lineNumber) 
            {
                char akt = content[i];

                // At each line start the per-line state is reset, so extendStatus and
                // lineStartWithDot describe only the line that is finally returned.
                if (line) {
                    lStart = i;
                    line = false;
                    info.extendStatus = -1;
                    info.lineStartWithDot = false;
                    search = true;
                    forStart = true;
                }
                // Only the first non-blank character decides lineStartWithDot.
                if (akt != ' ' && forStart) {
                    forStart = false;
                    if (akt == '.') {
                        info.lineStartWithDot = true;
                    }
                }
                // Any '\t' before the end of the measured part marks the line as folded; with
                // onlyUntilTab the measured part ends at the first '\t'.
                if (search) {
                    if (akt == '\t') {
                        if (onlyUntilTab && search) {
                            lMiddle = i;
                            search = false;
                        }
                        info.extendStatus = 1;
                    }
                }
                // A single quote, as in "Cam1 'camera'", sets state 0 whenever it comes; in a
                // folded header the '\t' after the quote sets 1 again.
                if (akt == '\'') {
                    info.extendStatus = 0;
                }
                // The '\n' ends the measured part when no '\t' ended it, and completes the line
                // count; the loop stops once the count reaches lineNumber.
                if (akt == '\n') {
                    if (search) {
                        lMiddle = i;
                        search = false;
                    }
                    lNumber++;
                    line = true;
                }
                i++;
            }

            if (lNumber == lineNumber) {
                info.start = lStart;
                // lMiddle points at the '\t' or '\n', and the extra 1 drops the '\r' before it:
                // for "ab\r\n" at offset 0 the length is 3 - 0 - 1 = 2.
                info.length = lMiddle - lStart - 1;
                info.index = i;
                info.line = lNumber;
            }
        }

        private void RedisplayLine(Graphics graphic, int lineNumber, int charNumber, int count,
                Rectangle clipRegion, bool drawBack)
        {
            StringBuilder sbLine = new StringBuilder();
            int colorCode = 0;
            Point pos;

            graphic.TextRenderingHint = textRenderHint;
            // A full redraw without selection clears the margin and the whole row once and then
            // draws glyphs without per-cell fills; with a selection each cell gets its own fill so
            // selected cells show brush 7.
            if (count == -1 && drawBack && !tCursor.IsHeighlighted) {
                pos = new Point(0, startPos.Y);
                pos.X += AutoScrollPosition.X;
                pos.Y += AutoScrollPosition.Y + lineNumber * incY;
                graphic.FillRectangle(brushTab[16], new Rectangle(pos.X, pos.Y, startPos.X, incY));
                pos = startPos;
                pos.X += AutoScrollPosition.X;
                pos.Y += AutoScrollPosition.Y + lineNumber * incY;
                graphic.FillRectangle(brushTab[15], new Rectangle(pos.X, pos.Y, ClientRectangle.Width, incY));
                drawBack = false;
            }
            // Fetched with onlyUntilTab, so length is the visible header part of a folded line.
            GetLineInfo(lineNumber, ref lInfo, true);
            if (lInfo.line == lineNumber && lInfo.start != -1) {
                int i = 0;
                int k = 0;
                int cCount = 0;
                string tmpl;
                Point zielpos;

                // Clamps the request to the line: length + 1 columns include the cell after the
                // last character, where the cursor stands at the end of a line, so erasing the
                // cursor there redraws a blank cell.
                if (count < 0 || (charNumber + count) > (lInfo.length + 1)) {
                    count = lInfo.length + 1 - charNumber;
                }
                // Takes length + 1 characters so the copy ends with the line's '\r'. The markers
                // rely on that extra character. An '@' of the text is held as '\x01' meanwhile, so
                // only the markers start with '@'.
                sbLine.Append(content.ToString(lInfo.start, lInfo.length + 1).Replace('@', '\x01'));
                // Comment lines get one color and skip the other markers; variables are marked on
                // every line.
                if (!MarkComments(sbLine)) {
                    MarkStrings(sbLine);
                    MarkLocalVars(sbLine);
                    HeighlightIt(sbLine, extTab, "@09", true, false);
                    HeighlightIt(sbLine, funcTab, "@02", false, false);
                }
                // Variables are marked only when not preceded by '.', so a member name after a dot
                // keeps the member color.
                if (varList != null) {
                    HeighlightIt(sbLine, varList, "@08", false, true);
                }
                // i walks the marked copy, k counts real text columns; marker characters advance i
                // without advancing k.
                while (i < sbLine.Length) {
                    // A marker is '@' and two digits. Unparsable codes and codes of 16 or more
                    // fall back to 0; after "i += 2" the loop's i++ skips the third marker
                    // character.
                    if (sbLine[i] == '@') {
                        try {
                            colorCode = Int32.Parse(sbLine.ToString(i + 1, 2));
                            if (colorCode >= 16) {
                                colorCode = 0;
                            }
                        }
                        catch (Exception) {
                            colorCode = 0;
                        }
                        i += 2;
                    }
                    else {
                        // Only the requested columns are drawn; the '\x01' placeholder turns back
                        // into the '@' the text held.
                        if (k >= charNumber && cCount < count) {
                            tmpl = sbLine.ToString(i, 1).Replace('\x01', '@');
                            if (graphic != null && font != null) {
                                zielpos = startPos;
                                zielpos.X += AutoScrollPosition.X + k * incX;
                                zielpos.Y += AutoScrollPosition.Y + lineNumber * incY;

                                if ((zielpos.X + incX > clipRegion.Left && zielpos.X < clipRegion.Right) &&
                                        (zielpos.Y + incY > clipRegion.Top && zielpos.Y < clipRegion.Bottom)) {
                                    if (tCursor.InHeighlightRange(new Point(k, lineNumber))) {
                                        graphic.FillRectangle(brushTab[7], new Rectangle(zielpos, charField));
                                    }
                                    else {
                                        if (drawBack) {
                                            graphic.FillRectangle(brushTab[15], new Rectangle(zielpos, charField));
                                        }
                                    }
                                    graphic.DrawString(tmpl, font, brushTab[colorCode], zielpos.X - textShift, zielpos.Y);
                                }
                                else if (zielpos.Y > clipRegion.Bottom) {
                                    lInfo.index = -1;
                                }
                            }
                            cCount++;
                        }
                        k++;
                    }
                    i++;
                }
                // State 0 shows the fold icon and 1 the unfold icon at x = 3 in the margin; plain
                // lines get none.
                switch (lInfo.extendStatus) {
                    case -1:
                        break;
                    case 0:
                        pos = new Point(3, startPos.Y);
                        pos.X += AutoScrollPosition.X;
                        pos.Y += AutoScrollPosition.Y + lineNumber * incY;
                        graphic.DrawImage(Resource1.hideIcon, pos);
                        break;
                    case 1:
                        pos = new Point(3, startPos.Y);
                        pos.X += AutoScrollPosition.X;
                        pos.Y += AutoScrollPosition.Y + lineNumber * incY;
                        graphic.DrawImage(Resource1.expandIcon, pos);
                        break;
                }
            }
        }

        /// <summary>
        /// Toggles the caret: when hidden it draws a one-pixel vertical line at the left edge of
        /// the cursor cell, when shown it erases it by redrawing that single cell. Callers
        /// therefore call it once to erase before moving the cursor and once to draw afterwards.
        /// Nothing happens while suppress is set, which the completion list does.
        /// </summary>
        public void DrawScreenPositionOfCursor()
        {
            if (!tCursor.suppress) {
                Graphics gr = CreateGraphics();

                if (gr != null) {
                    if (!tCursor.visible) {
                        Point zielpos = new Point(startPos.X + AutoScrollPosition.X +
                                tCursor.textPosition.X * incX, startPos.Y + AutoScrollPosition.Y +
                                tCursor.textPosition.Y * incY);
                        tCursor.visible = true;
                        gr.DrawLine(tCursor.pen, zielpos.X, zielpos.Y, zielpos.X, zielpos.Y + incY - 1);
                    }
                    else {
                        tCursor.visible = false;
                        RedisplayLine(gr, tCursor.textPosition.Y, tCursor.textPosition.X, 1,
                            ClientRectangle, true);
                    }
                }
                gr.Dispose();
            }
        }

        /// <summary>
        /// Counts all lines, folded parameters not counted separately, and sets the scroll height
        /// to lines times incY, keeping the scroll width. Three lines give a height of 3 * incY.
        /// </summary>
        private void AdjustScrollSizeToVisibleLines()
        {
            int i = -1;

            // line -1 and index 0 defeat the cache, so the first lookup scans from offset 0; the
            // following ones resume from each previous line.
            lInfo.line = -1;
            lInfo.index = 0;
            while (lInfo.index >= 0) {
                GetLineInfo(++i, ref lInfo, false);
            }
            if (i >= 0) {
                AutoScrollMinSize = new Size(AutoScrollMinSize.Width, i * incY);
            }
        }

        /// <summary>
        /// Repaints the margin and text area and then redraws lines from just above the first
        /// visible one until the text ends or drawing passes the clip bottom. When an error is
        /// pending, the arrow goes onto the display line that holds the faulty entry.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // The first visible line is the scroll offset divided by the line height, minus one
            // for a partly visible line: at offset -100 with incY 17 that is 100 / 17 - 1 = 4.
            int lNumber = (0 - AutoScrollPosition.Y) / incY - 1;
            Rectangle mouseArea = new Rectangle(AutoScrollPosition.X, 0,
                    startPos.X, ClientRectangle.Height);
            Rectangle rect = e.ClipRectangle;
            Point pos;

            if (lNumber < 0) {
                lNumber = 0;
            }            
            // A visible caret is erased first so the repaint does not leave a stale line; the next
            // key or click redraws it.
            if (tCursor.visible) {
                DrawScreenPositionOfCursor();
            }

            base.OnPaint(e);

            // The margin fill covers only the clip area, and the text background starts right of
            // the margin so the margin fill is not painted over.
            mouseArea.Intersect(e.ClipRectangle);
            e.Graphics.FillRectangle(brushTab[16], mouseArea);
            if (rect.X < AutoScrollPosition.X + startPos.X) {
                int offset = AutoScrollPosition.X + startPos.X - rect.X;
                rect.X = AutoScrollPosition.X + startPos.X;
                rect.Width -= offset;
            }
            e.Graphics.FillRectangle(brushTab[15], rect);

            // Primes lInfo for the first line; each RedisplayLine call advances it, and the loop
            // ends when it reports index -1.
            GetLineInfo(lNumber, ref lInfo, true);
            while (lInfo.index >= 0) 
            {
                RedisplayLine(e.Graphics, lNumber++, 0, -1, e.ClipRectangle, true);
            }

            if (lineWithError != -1) {
                int j = -1;
                char[] cTab = { '\t', '\n' };
                string[] sTab;

                lNumber = -1;
                lInfo.line = -1;
                while (j < lineWithError) {
                    GetLineInfo(++lNumber, ref lInfo, false);
                    if (lInfo.start >= 0) {
                        sTab = content.ToString(lInfo.start, lInfo.length).Split(cTab);
                        j = j + sTab.Count();
                    }
                    else {
                        // The text has become shorter than the faulty line: no arrow.
                        lineWithError = -1;
                        lNumber = -1;
                    }
                }
                if (lNumber >= 0) {
                    pos = new Point(2 + AutoScrollPosition.X, lNumber * incY +
                       startPos.Y + AutoScrollPosition.Y);
                    e.Graphics.DrawImage(Resource1.redArrow, pos);
                }
            }
        }

        /// <summary>
        /// A left click in the text area moves the cursor there, clamped to the line's visible
        /// length, and clears any selection. A click in the margin folds or unfolds the item line
        /// at that height. Clicks are ignored while the completion list is open.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left) {
                if (!listBox.Visible) {
                    Point pos = e.Location;

                    // AutoScrollPosition is negative when scrolled, so subtracting it gives
                    // coordinates relative to the whole text.
                    pos.X = pos.X - AutoScrollPosition.X;
                    pos.Y = pos.Y - AutoScrollPosition.Y;
                    if (pos.X >= startPos.X) {
                        if (tCursor.visible) {
                            DrawScreenPositionOfCursor();
                        }
                        tCursor.textPosition.X = (pos.X - startPos.X) / incX;
                        tCursor.textPosition.Y = (pos.Y - startPos.Y) / incY;
                        // A click below the last line leaves start -1 and length 0, so the column
                        // clamps to 0.
                        GetLineInfo(tCursor.textPosition.Y, ref lInfo, true);
                        if (tCursor.textPosition.X > lInfo.length) {
                            tCursor.textPosition.X = lInfo.length;
                        }
                        // The old selection is cleared first and its rows redrawn, from its start
                        // line down until the text ends or drawing leaves the client area.
                        if (tCursor.IsHeighlighted) {
                            int lineNr = tCursor.startRange.Y;

                            tCursor.startRange = tCursor.textPosition;
                            tCursor.stopRange = tCursor.textPosition;
                            tCursor.currPosition = tCursor.textPosition;
                            Graphics vGraph = CreateGraphics();
                            while (lInfo.index >= 0) {
                                RedisplayLine(vGraph, lineNr++, 0, -1, ClientRectangle, true);
                            }
                            vGraph.Dispose();
                        }
                        tCursor.startRange = tCursor.textPosition;
                        tCursor.stopRange = tCursor.textPosition;
                        tCursor.currPosition = tCursor.textPosition;
                    }
                    else {
                        // Margin click: the row under the mouse is looked up over its full length,
                        // including folded parameters.
                        int posY = (pos.Y - startPos.Y) / incY;
                        int j, lastPos = -1;

                        if (tCursor.visible) {
                            DrawScreenPositionOfCursor();
                        }
                        tCursor.textPosition.X = 0;
                        GetLineInfo(posY, ref lInfo, false);
                        switch (lInfo.extendStatus) {
                            // Folding: searches from the line start for the first '\n' whose next
                            // line, after leading spaces, does not begin with '.'. lastPos is the
                            // '\r' before it, and every '\n' up to there becomes '\t', joining the
                            // following dotted lines into the header. For "A 'camera'\r\n    .x =
                            // 1\r\n    .y = 2\r\nB\r\n" the two '\n' before the dotted lines are
                            // replaced.
                            case 0:
                                // for at the start of a new line search for a non blank char
                                for (j = lInfo.start; j < content.Length && lastPos < 0; j++) {
                                    if (content[j] == '\n') {
                                        int k = j + 1;

                                        while (k < content.Length && content[k] == ' ') {
                                            k++;
                                        }
                                        if (content[k] != '.') {
                                            lastPos = j - 1;
                                        }
                                    }
                                }
                                if ((lastPos > 0) && (lastPos - lInfo.start > 0)) {
                                    content.Replace('\n', '\t', lInfo.start, lastPos - lInfo.start);
                                }
                                break;
                            // Unfolding: every '\t' in the line becomes '\n' again, since the
                            // full-length lookup covers all folded parameters.
                            case 1:
                                content.Replace('\t', '\n', lInfo.start, lInfo.length);
                                break;
                            case -1:
                                break;
                        }
                        // Only foldable rows change the text; it is re-indented, the scroll size
                        // updated and everything from the clicked row down redrawn. The selection
                        // is cleared because folding moves the text under it.
                        if (lInfo.start != -1 && lInfo.extendStatus >= 0) {
                            Graphics vGraph = CreateGraphics();
                            tCursor.startRange = tCursor.stopRange;
                            FormatText();
                            AdjustScrollSizeToVisibleLines();
                            GetLineInfo(posY, ref lInfo, false);
                            while (lInfo.index >= 0) {
                                RedisplayLine(vGraph, posY++, 0, -1, ClientRectangle, true);
                            }
                            // A fold makes the text shorter, so the area below the last drawn row
                            // is filled with margin and background colors.
                            pos = AutoScrollPosition;
                            int ySize = posY * incY + pos.Y;
                            if (ySize < Height) {
                                pos = AutoScrollPosition;
                                Point zielpos = new Point(pos.X, ySize);
                                vGraph.FillRectangle(brushTab[16], new Rectangle(zielpos.X, zielpos.Y,
                                        startPos.X, Height - zielpos.Y));
                                zielpos.X += startPos.X;
                                vGraph.FillRectangle(brushTab[15], new Rectangle(zielpos.X, zielpos.Y,
                                        ClientRectangle.Width, Height - zielpos.Y));
                            }
                            vGraph.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// While the left button is held, the selection end and the cursor follow the mouse,
        /// clamped to the line's visible length. Rows between the previous and new end are redrawn
        /// only when the end moved to another cell.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Button == MouseButtons.Left) {
                Point pos = e.Location;
                int lastLine = 0;

                pos.X -= AutoScrollPosition.X;
                pos.Y -= AutoScrollPosition.Y;
                if (pos.X > startPos.X) {
                    if (tCursor.visible) {
                        DrawScreenPositionOfCursor();
                    }
                    tCursor.stopRange.X = (pos.X - startPos.X) / incX;
                    tCursor.stopRange.Y = (pos.Y - startPos.Y) / incY;
                    // A fresh LineInfo holds zeros, which the cache check treats as no usable
                    // resume point, so this lookup scans from the text start.
                    LineInfo vInfo = new LineInfo();
                    GetLineInfo(tCursor.stopRange.Y, ref vInfo, true);
                    if (tCursor.stopRange.X > vInfo.length) {
                        tCursor.stopRange.X = vInfo.length;
                    }
                    if (tCursor.currPosition.X != tCursor.stopRange.X ||
                            tCursor.currPosition.Y != tCursor.stopRange.Y) {
                        int lineStart = tCursor.stopRange.Y;
                        int lineStop = tCursor.stopRange.Y;

                        // When the end moved to another row, all rows between old and new end are
                        // redrawn, since the selection grew or shrank on each of them.
                        if (tCursor.currPosition.Y != tCursor.stopRange.Y) {
                            lineStart = Math.Min(tCursor.stopRange.Y, tCursor.currPosition.Y);
                        }
                        if (tCursor.currPosition.Y != tCursor.stopRange.Y) {
                            lineStop = Math.Max(tCursor.stopRange.Y, tCursor.currPosition.Y);
                        }
                        // Each redraw refreshes lInfo, so the loop skips rows once a lookup has
                        // reported index -1.
                        Graphics dragGraph = CreateGraphics();
                        GetLineInfo(lineStart, ref lInfo, true);
                        for (lastLine = lineStart; lastLine <= lineStop; lastLine++) {
                            if (lInfo.index >= 0) {
                                RedisplayLine(dragGraph, lastLine, 0, -1, ClientRectangle, true);
                            } 
                        }
                        dragGraph.Dispose();
                        tCursor.currPosition = tCursor.stopRange;
                        tCursor.textPosition = tCursor.stopRange;
                    }
                }
            }
        }

        /// <summary>
        /// Arrow keys would otherwise move focus between controls; marking them as input keys makes
        /// them reach OnKeyDown.
        /// </summary>
        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            switch (e.KeyCode) {
                case Keys.Left:
                    e.IsInputKey = true;
                    break;
                case Keys.Right:
                    e.IsInputKey = true;
                    break;
                case Keys.Down:
                    e.IsInputKey = true;
                    break;
                case Keys.Up:
                    e.IsInputKey = true;
                    break;
            }
        }

        /// <summary>
        /// Handles cursor movement, Backspace, Delete and paging. The caret is erased first and
        /// drawn again at the end. Cursor moves and single-character deletions also clear any
        /// selection; with a selection, Backspace and Delete remove it instead.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            bool doInvalidate = false;

            base.OnKeyDown(e);
            if (tCursor.visible) {
                DrawScreenPositionOfCursor();
            }
            // cursor left
            if (e.KeyCode == Keys.Left) {
                if (tCursor.textPosition.X > 0) {
                    tCursor.textPosition.X--;
                }
                else {
                    // At column 0 the cursor moves to the end of the previous line's visible part.
                    if (tCursor.textPosition.Y > 0) {
                        tCursor.textPosition.Y--;
                        GetLineInfo(tCursor.textPosition.Y, ref lInfo, true);
                        tCursor.textPosition.X = lInfo.length;
                    }
                }
                doInvalidate = true;
            }

            // cursor right
            if (e.KeyCode == Keys.Right) {
                if (tCursor.textPosition.X >= 0) {
                    GetLineInfo(tCursor.textPosition.Y, ref lInfo, true);
                    if (tCursor.textPosition.X < lInfo.length) {
                        tCursor.textPosition.X++;
                    }
                    else {
                        // At the end of a line the cursor wraps to column 0 of the next line,
                        // bounded by lastLine from the last FormatText.
                        if (tCursor.textPosition.Y < lInfo.lastLine - 1) {
                            tCursor.textPosition.Y++;
                            tCursor.textPosition.X = 0;
                        }
                    }
                }
                doInvalidate = true;
            }

            // cursor up
            if (e.KeyCode == Keys.Up) {
                if (tCursor.textPosition.Y > 0) {
                    tCursor.textPosition.Y--;
                    GetLineInfo(tCursor.textPosition.Y, ref lInfo, true);
                    if (tCursor.textPosition.X > lInfo.length) {
                        tCursor.textPosition.X = lInfo.length;
                    }
                }
                doInvalidate = true;
            }

            // cursor down
            if (e.KeyCode == Keys.Down) {
                if (tCursor.textPosition.Y >= 0) {
                    // Moves down only when the next line exists, clamping the column to that
                    // line's visible length.
                    GetLineInfo(tCursor.textPosition.Y + 1, ref lInfo, true);
                    if (lInfo.start != -1) {
                        tCursor.textPosition.Y++;
                        if (tCursor.textPosition.X > lInfo.length) {
                            tCursor.textPosition.X = lInfo.length;
                        }
                    }
                }
                doInvalidate = true;
            }

            // backspace
            if (e.KeyCode == Keys.Back) {
                // Without a selection one character before the cursor goes; at the very start of
                // the text nothing happens.
                if (!tCursor.IsHeighlighted) {
                    GetLineInfo(tCursor.textPosition.Y, ref lInfo, true);
                    if (lInfo.start > 0 || tCursor.textPosition.X > 0) {
                        tCursor.textPosition.X--;
                        // After stepping back, tPos is the character to delete. At column 0 this
                        // is start - 1, the '\n' of the previous line.
                        int tPos = lInfo.start + tCursor.textPosition.X;
                        if (content[tPos] != '\n') {
                            if (tPos >= 0) {
                                content.Remove(tPos, 1);
                            }
                            using (Graphics lineGraph = CreateGraphics()) RedisplayLine(lineGraph, tCursor.textPosition.Y, 0, -1,
                                    ClientRectangle, true);
                        }
                        else {
                            // Joining lines: the cursor goes to the end of the previous line, and
                            // "\r\n" before that line's start is removed. For "abc\r\nde" with the
                            // cursor at (0,1), tPos is 4, the cursor moves to (3,0) and offsets 3
                            // and 4 are removed.
                            if (tCursor.textPosition.Y > 0) {
                                tCursor.textPosition.Y--;
                            }
                            GetLineInfo(tCursor.textPosition.Y, ref lInfo, true);
                            tCursor.textPosition.X = lInfo.length;
                            if (tPos > 0) {
                                content.Remove(tPos - 1, 2);
                            }
                            // A join shifts all later lines up, so the whole view is repainted
                            // instead of one line.
                            using (Graphics paintGraph = CreateGraphics()) OnPaint(new PaintEventArgs(paintGraph, ClientRectangle));
                        }
                    }
                    doInvalidate = true;
                }
                else {
                    EditDelete();
                }
                ContentChanged();
            }

            // delete
            if (e.KeyCode == Keys.Delete) {
                if (!tCursor.IsHeighlighted) {
                    GetLineInfo(tCursor.textPosition.Y, ref lInfo, true);
                    if (lInfo.start != -1) {
                        // At the end of a line the character under the cursor is its '\r', and the
                        // following separator goes along with it, joining the next line or the
                        // next folded parameter.
                        if (content[lInfo.start + tCursor.textPosition.X] != '\r') {
                            content.Remove(lInfo.start + tCursor.textPosition.X, 1);
                            using (Graphics lineGraph = CreateGraphics()) RedisplayLine(lineGraph, tCursor.textPosition.Y, 0, -1,
                                    ClientRectangle, true);
                        }
                        else {
                            content.Remove(lInfo.start + tCursor.textPosition.X, 2);
                            using (Graphics paintGraph = CreateGraphics()) OnPaint(new PaintEventArgs(paintGraph, ClientRectangle));
                        }
                    }
                    doInvalidate = true;
                }
                else {
                    EditDelete();
                }
                ContentChanged();
            }

            // page up
            if (e.KeyCode == Keys.Prior) {
                int moveY = ClientRectangle.Height * 3 / 4;
                // The getter returns negative offsets and the setter expects positive ones, hence
                // the sign flips; a page moves three quarters of the visible height.
                AutoScrollPosition = new Point(AutoScrollPosition.X * -1, AutoScrollPosition.Y * -1 - moveY);
            }

            // page down
            if (e.KeyCode == Keys.Next) {
                int moveY = ClientRectangle.Height * 3 / 4;
                AutoScrollPosition = new Point(AutoScrollPosition.X * -1, AutoScrollPosition.Y * -1 + moveY);
            }

            // Clearing works by setting stopRange to startRange and redrawing the rows from start
            // to old stop line.
            if (tCursor.IsHeighlighted & doInvalidate) {
                int minY = tCursor.startRange.Y;
                int maxY = tCursor.stopRange.Y;

                tCursor.stopRange = tCursor.startRange;
                while (minY <= maxY) {
                    using (Graphics lineGraph = CreateGraphics()) RedisplayLine(lineGraph, minY++, 0, -1, ClientRectangle, true);
                }
            }
            // The caret was erased at the beginning, so this call draws it at the new position.
            DrawScreenPositionOfCursor();
        }

        /// <summary>
        /// Handles typed characters: Enter splits a line, printable characters are inserted and may
        /// open a completion list, and Ctrl+C, Ctrl+X, Ctrl+V and Ctrl+Y run copy, cut, paste and
        /// delete. Backspace (8) is left to OnKeyDown.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            bool doInvalidate = true;

            base.OnKeyPress(e);

            if (tCursor.visible) {
                DrawScreenPositionOfCursor();
            }

            if (e.KeyChar != 8) {
                GetLineInfo(tCursor.textPosition.Y, ref lInfo, true);
                if (e.KeyChar == '\r') {
                    if (tCursor.IsHeighlighted) {
                        EditDelete();
                    }
                    if (lInfo.start != -1) {
                        Graphics zielGraph = CreateGraphics();
                        int posY = tCursor.textPosition.Y;

                        GetLineInfo(tCursor.textPosition.Y, ref lInfo, false);
                        // Enter splits only plain lines that do not start with '.', or foldable
                        // lines when the cursor is at column 0; in a parameter line or inside an
                        // item header it inserts nothing.
                        if ((!lInfo.lineStartWithDot && lInfo.extendStatus == -1) ||
                                (lInfo.extendStatus != -1 && tCursor.textPosition.X == 0)) {
                            if (lInfo.start >= 0) {
                                content.Insert(lInfo.start + tCursor.textPosition.X, "\r\n");
                            }
                            // The new line is re-indented by FormatText, so the cursor is placed
                            // after the leading spaces of the next line.
                            FormatText();
                            AdjustScrollSizeToVisibleLines();
                            GetLineInfo(tCursor.textPosition.Y, ref lInfo, true);
                            while (lInfo.index >= 0) {
                                RedisplayLine(zielGraph, posY++, 0, -1, ClientRectangle, true);
                            }
                            tCursor.textPosition.X = 0;
                            tCursor.textPosition.Y++;
                            GetLineInfo(tCursor.textPosition.Y, ref lInfo, true);
                            while (content[lInfo.start + tCursor.textPosition.X] == ' ') {
                                tCursor.textPosition.X++;
                            }
                            ContentChanged();
                        }
                        zielGraph.Dispose();
                    }
                }
                else {
                    // Printable characters; an active selection is deleted first and replaced by
                    // the typed character.
                    if (e.KeyChar >= ' ') {
                        char[] cArr = { e.KeyChar };
                        int i;

                        // einfuegen eines keys (alles bis auf Backspace)
                        if (tCursor.IsHeighlighted) {
                            EditDelete();
                        }
                        if (lInfo.start != -1) {
                            Graphics zielGraph = CreateGraphics();
                            int posY = tCursor.textPosition.Y;

                            // An uppercase letter after a non-word character other than '_' starts
                            // a function name: the sorted function list opens with the first entry
                            // starting with that letter selected. The letter is written to content
                            // after the cursor without moving it and kept in storedChar, which
                            // makes the plain insert below skip it.
                            storedChar = "";
                            // ListBox for Functions - - - - - - - - - - - - - - - - - - - - - - - - -
                            if (tCursor.textPosition.X > 0 &&
                                    !Char.IsLetterOrDigit(content[lInfo.start +
                                        tCursor.textPosition.X - 1]) && Char.IsUpper(e.KeyChar) &&
                                    (content[lInfo.start + tCursor.textPosition.X - 1] != '_')) {
                                // The list is sorted on a copy, so funcTab keeps the order of the
                                // tip file.
                                List<string> tmpTab = funcTab.ToList();
                                int foundIndex = -1;
                                
                                listBox.Items.Clear();
                                tmpTab.Sort();
                                for (i = 0; i < tmpTab.Count; i++) {
                                    if (tmpTab[i][0] == e.KeyChar && foundIndex == -1) {
                                        foundIndex = i;
                                    }
                                    listBox.Items.Add(tmpTab[i]);
                                }
                                if (foundIndex != -1) {
                                    listBox.SelectedIndex = foundIndex;
                                }
                                // Placed one column right and two rows below the cursor, shifted
                                // by the current scroll offset.
                                listBox.Location = new Point((tCursor.textPosition.X + 1) * incX + AutoScrollPosition.X,
                                        (tCursor.textPosition.Y + 2) * incY + AutoScrollPosition.Y);
                                toolTipTimerTick = 0;
                                toolTipTimer.Enabled = true;
                                listBox.Visible = true;
                                listBox.Focus();
                                storedChar = Convert.ToString(e.KeyChar);
                                // Records the text as it is before the letter goes in.
                                ContentChanged();
                                content.Insert(lInfo.start + tCursor.textPosition.X, e.KeyChar);
                                RedisplayLine(zielGraph, posY, 0, -1, ClientRectangle, true);
                                tCursor.suppress = true;
                            }
                            // ListBox for Variables - - - - - - - - - - - - - - - - - - - - - - - - -
                            if (e.KeyChar == '.') {
                                List<string> tmpTab = extTab.ToList();
                                
                                listBox.Items.Clear();
                                tmpTab.Sort();
                                for (i = 0; i < tmpTab.Count; i++) {
                                    listBox.Items.Add(tmpTab[i]);
                                }
                                listBox.Location = new Point((tCursor.textPosition.X + 1) * incX + AutoScrollPosition.X,
                                        (tCursor.textPosition.Y + 2) * incY + AutoScrollPosition.Y);
                                toolTipTimerTick = 0;
                                toolTipTimer.Enabled = true;
                                listBox.Visible = true;
                                listBox.Focus();
                                tCursor.suppress = true;
                            }
                            // Plain insertion at the cursor, which then moves one column right.
                            if (storedChar.Length == 0) {
                                content.Insert(lInfo.start + tCursor.textPosition.X++, e.KeyChar);
                                if (e.KeyChar != '{' && e.KeyChar != '}') {
                                    RedisplayLine(zielGraph, posY, 0, -1, ClientRectangle, true);
                                }
                                else {
                                    // A brace changes the indentation, so the text is reformatted.
                                    // typedLength is the line length after the insert; the cursor
                                    // moves by the length change: typing '}' at column 8 of "
                                    // " gives length 9, reformatting yields "    }" of length 5,
                                    // and the cursor goes from 9 to 5.
                                    int typedLength = lInfo.length + 1;
                                    FormatText();
                                    GetLineInfo(posY, ref lInfo, true);
                                    // The indentation before the cursor may have changed.
                                    tCursor.textPosition.X += lInfo.length - typedLength;
                                    while (lInfo.index >= 0) {
                                        RedisplayLine(zielGraph, posY++, 0, -1, ClientRectangle, true);
                                    }
                                }
                                ContentChanged();
                            }
                            zielGraph.Dispose();
                        }
                    }
                    else {
                        // Ctrl+C keeps the selection, since copying does not change the text.
                        if (e.KeyChar == 3) {
                            EditCopy();
                            doInvalidate = false;
                        }
                        if (e.KeyChar == 24) {
                            EditCut();
                        }
                        if (e.KeyChar == 22) {
                            EditPaste();
                        }
                        if (e.KeyChar == 25) {
                            EditDelete();
                        }
                    }
                }
            }
            // As in OnKeyDown, a remaining selection is cleared and its rows redrawn.
            if (tCursor.IsHeighlighted & doInvalidate) {
                int minY = tCursor.startRange.Y;
                int maxY = tCursor.stopRange.Y;

                tCursor.stopRange = tCursor.startRange;
                while (minY <= maxY) {
                    using (Graphics lineGraph = CreateGraphics()) RedisplayLine(lineGraph, minY++, 0, -1, ClientRectangle, true);
                }
            }
        }

        /// <summary>
        /// Handles typing while the completion list has focus. Each printable key or Backspace
        /// updates storedChar, and the entry matching it as a prefix is selected. When no entry
        /// matches, the list closes and the typed characters stay in the text.
        /// </summary>
        public void ListBoxKeyPressEvent(object sender, KeyPressEventArgs e)
        {
            int i, foundIndex = -1;

            // Control characters other than Backspace are left to ListBoxSelectKey, which runs on
            // key up.
            if (!Char.IsControl(e.KeyChar) || e.KeyChar == '\x08') {
                // The earlier storedChar is removed from content before it changes and inserted
                // again afterwards, so the text always shows what was typed.
                if (storedChar.Length > 0) {
                    GetLineInfo(tCursor.textPosition.Y, ref lInfo, true);
                    content.Remove(lInfo.start + tCursor.textPosition.X, storedChar.Count());
                }
                if (e.KeyChar == '\x08') {
                    if (storedChar.Count() > 0) {
                        storedChar = storedChar.Remove(storedChar.Count() - 1);
                    }
                }
                else {
                    storedChar = storedChar + (Char)e.KeyChar;
                }
                e.Handled = true;
                // Each matching entry overwrites foundIndex, so the last match in the sorted list
                // is selected: with Abs, Add and Avg, "A" selects Avg and "Ab" selects Abs.
                if (storedChar.Length > 0) {
                    for (i = 0; i < listBox.Items.Count; i++) {
                        int j = 0;
                        if (listBox.Items[i].ToString().Length >= storedChar.Length) {
                            while (j < storedChar.Length && storedChar[j] == listBox.Items[i].ToString()[j]) {
                                j++;
                            }
                            if (j == storedChar.Length) { 
                                foundIndex = i;
                            }
                        }
                    }
                }
                // On a match the typed text goes back after the cursor while the list stays open;
                // the cursor column does not move.
                if (foundIndex != -1) {
                    listBox.SelectedIndex = foundIndex;
                    if (storedChar.Length > 0) {
                        Graphics vGraph = CreateGraphics();
                        int lineNr = tCursor.textPosition.Y;

                        GetLineInfo(tCursor.textPosition.Y, ref lInfo, true);
                        content.Insert(lInfo.start + tCursor.textPosition.X, storedChar);
                        RedisplayLine(vGraph, lineNr, 0, -1, ClientRectangle, true);
                        vGraph.Dispose();
                    }
                }
                else {
                    // No entry fits: the list and tip close, the caret is shown again and the
                    // cursor moves past the typed text.
                    toolTipBox.Visible = false;
                    toolTipTimer.Enabled = false;
                    tCursor.suppress = false;
                    listBox.Visible = false;
                    Focus();
                    if (storedChar.Length > 0) {
                        Graphics vGraph = CreateGraphics();
                        int lineNr = tCursor.textPosition.Y;

                        GetLineInfo(tCursor.textPosition.Y, ref lInfo, true);
                        content.Insert(lInfo.start + tCursor.textPosition.X, storedChar);
                        RedisplayLine(vGraph, lineNr, 0, -1, ClientRectangle, true);
                        vGraph.Dispose();
                        tCursor.textPosition.X += storedChar.Length;
                    }
                    ContentChanged();
                }
            }
        }

        /// <summary>
        /// Double click on an entry: closes the list and replaces the typed characters with the
        /// entry. For a function, where storedChar starts uppercase, "()" is appended and the
        /// cursor lands between the parentheses.
        /// </summary>
        public void ListBoxSelectEvent(object sender, MouseEventArgs e)
        {
            if (((ListBox)sender).SelectedItem == null) {
                return;
            }
            string selectedText = (((ListBox)sender).SelectedItem).ToString();

            toolTipBox.Visible = false;
            toolTipTimer.Enabled = false;
            tCursor.suppress = false;
            listBox.Visible = false;
            Focus();
            if (tCursor.visible) {
                DrawScreenPositionOfCursor();
            }
            if (selectedText.Length > 0) {
                Graphics vGraph = CreateGraphics();
                int lineNr = tCursor.textPosition.Y;
                // The function list is the only one opened with an uppercase storedChar; the
                // member list starts with an empty storedChar.
                string extString = storedChar.Length > 0 && Char.IsUpper(storedChar[0]) ? "()" : "";

                GetLineInfo(tCursor.textPosition.Y, ref lInfo, true);
                if (storedChar.Length > 0 && lInfo.start + tCursor.textPosition.X >= 0) {
                    content.Remove(lInfo.start + tCursor.textPosition.X, storedChar.Count());
                }
                content.Insert(lInfo.start + tCursor.textPosition.X, selectedText + extString);
                RedisplayLine(vGraph, lineNr, 0, -1, ClientRectangle, true);
                // Half of "()" is one character, so with "Abs" inserted at column 5 the cursor
                // goes to column 9, inside the parentheses.
                tCursor.textPosition.X += selectedText.Length + extString.Length / 2;
                vGraph.Dispose();
            }
            ContentChanged();
        }

        /// <summary>
        /// Escape and Enter on the completion list, handled on key up. Escape keeps the typed
        /// characters and moves the cursor past them; Enter inserts the selected entry like a
        /// double click.
        /// </summary>
        public void ListBoxSelectKey(object sender, KeyEventArgs e)
        {
            if (tCursor.visible) {
                DrawScreenPositionOfCursor();
            }
            if (e.KeyCode == Keys.Escape) {
                toolTipBox.Visible = false;
                toolTipTimer.Enabled = false;
                tCursor.suppress = false;
                listBox.Visible = false;
                Focus();
                // Removing and reinserting the same storedChar leaves the text as it was and just
                // redraws the line.
                if (storedChar.Length > 0) {
                    Graphics vGraph = CreateGraphics();
                    int lineNr = tCursor.textPosition.Y;

                    GetLineInfo(tCursor.textPosition.Y, ref lInfo, true);
                    if (storedChar.Length > 0 && lInfo.start + tCursor.textPosition.X >= 0) {
                        content.Remove(lInfo.start + tCursor.textPosition.X, storedChar.Count());
                    }
                    content.Insert(lInfo.start + tCursor.textPosition.X, storedChar);
                    RedisplayLine(vGraph, lineNr, 0, -1, ClientRectangle, true);
                    vGraph.Dispose();
                    tCursor.textPosition.X += storedChar.Length;
                }
                ContentChanged();
            }
            // Same replacement as ListBoxSelectEvent, including "()" for functions.
            if (e.KeyCode == Keys.Enter) {
                if (listBox.SelectedItem != null) {
                    string selectedText = (listBox.SelectedItem).ToString();

                    toolTipBox.Visible = false;
                    toolTipTimer.Enabled = false;
                    tCursor.suppress = false;
                    listBox.Visible = false;
                    Focus();
                    if (selectedText.Length > 0) {
                        Graphics vGraph = CreateGraphics();
                        int lineNr = tCursor.textPosition.Y;
                        string extString = storedChar.Length > 0 && Char.IsUpper(storedChar[0]) ? "()" : "";

                        GetLineInfo(tCursor.textPosition.Y, ref lInfo, true);
                        if (storedChar.Length > 0 && lInfo.start + tCursor.textPosition.X >= 0) {
                            content.Remove(lInfo.start + tCursor.textPosition.X, storedChar.Count());
                        }
                        content.Insert(lInfo.start + tCursor.textPosition.X, selectedText + extString);
                        RedisplayLine(vGraph, lineNr, 0, -1, ClientRectangle, true);
                        tCursor.textPosition.X += selectedText.Length + extString.Length / 2;
                        vGraph.Dispose();
                    }
                }
                ContentChanged();
            }
        }

        /// <summary>
        /// Restarts the tip delay for the new selection and hides the tip of the old one.
        /// </summary>
        public void ListBoxSelectionChanged(object sender, EventArgs e)
        {
            toolTipTimerTick = 0;
            toolTipBox.Visible = false;
        }

        /// <summary>
        /// Counts timer ticks: at tick 2 the tip for the selected entry is built and shown right of
        /// the list, at tick 30 it is hidden. The timer keeps running until the list closes.
        /// </summary>
        public void ListBoxTipTimer(object sender, EventArgs e)
        {
            toolTipTimerTick++;
            // Since the count only passes 2 once per selection, the tip is built once per
            // selection.
            if (toolTipTimerTick == 2 && listBox.SelectedItem != null && toolTipBox != null) {
                string selectedText = (listBox.SelectedItem).ToString();

                for (int i = 0; i < toolTipList.Count(); i++) {
                    if (toolTipList[i] != null && selectedText.CompareTo(toolTipList[i].key.Trim()) == 0) {
                        StringBuilder sb = new StringBuilder();
                        sb.Append(toolTipList[i].description + "\r\n");
                        if (toolTipList[i].functionInfos != null) {
                            for (int j = 0; j < toolTipList[i].functionInfos.Count(); j++) {                       
                                sb.Append(toolTipList[i].functionInfos[j].result);
                                sb.Append("=" + toolTipList[i].functionInfos[j].parameter);
                                if (toolTipList[i].functionInfos[j].comments != null) {
                                    for (int k = 0; k < toolTipList[i].functionInfos[j].comments.Count(); k++) {
                                        // The first comment follows the signature after ';',
                                        // further comments each get their own line: result "r",
                                        // parameter "Abs(x)" and comments "abs value" and " more"
                                        // give "r=Abs(x);abs value" and " more".
                                        sb.Append((k == 0 ? ";" : "") + toolTipList[i].functionInfos[j].comments[k]);
                                        sb.Append("\r\n");
                                    }
                                }
                                else {
                                    sb.Append("\r\n");
                                }
                            }
                        }
                        sb.Append(" \r\n");
                        char[] delim = { '\n' };
                        toolTipBox.Lines = sb.ToString().Split(delim);

                        Graphics vGraph = CreateGraphics();
                        SizeF sf = vGraph.MeasureString(sb.ToString(), toolTipBox.Font);

                        vGraph.Dispose();
                        // The box is sized by measuring the whole tip text in its own font.
                        toolTipBox.SetBounds((int) (listBox.Right + 5), listBox.Top,
                                (int) sf.Width, (int) (sf.Height));
                        toolTipBox.Visible = true;
                    }
                }
            }
            // Hides the tip about fifteen seconds after the selection settled, given the 500 ms
            // interval.
            if (toolTipTimerTick == 30) {
                toolTipBox.Visible = false;
            }
        }

        /// <summary>
        /// Copies the selection to the clipboard as text. The range runs from the start cell to the
        /// stop cell in content offsets; a selection made backwards gives a non-positive count and
        /// copies nothing.
        /// </summary>
        public void EditCopy()
        {
            if (tCursor.IsHeighlighted) {
                GetLineInfo(tCursor.startRange.Y, ref lInfo, false);
                if (lInfo.start >= 0) {
                    int anf, ende;

                    anf = lInfo.start + tCursor.startRange.X;
                    GetLineInfo(tCursor.stopRange.Y, ref lInfo, false);
                    if (lInfo.start >= 0) {
                        ende = lInfo.start + tCursor.stopRange.X - anf;
                        if (ende > 0) {
                            string text = content.ToString(anf, ende);

                            // The clipboard can be held by another process, which
                            // Clipboard.SetText reports with an ExternalException.
                            try {
                                Clipboard.SetText(text);
                            }
                            catch (ExternalException) {
                                MessageBox.Show("clipboard in use. text not copied");
                            }
                        }
                    }
                }
                ContentChanged();
            }
        }

        /// <summary>
        /// Replaces a selection with the clipboard text: a forward selection is deleted first and
        /// the cursor clamped, then the clipboard text is inserted at the cursor and the whole text
        /// reformatted. The cursor stays before the pasted text.
        /// </summary>
        public void EditPaste()
        {
            // Same removal as EditDelete, but without redrawing; the repaint comes once at the
            // end.
            if (tCursor.IsHeighlighted) {
                GetLineInfo(tCursor.startRange.Y, ref lInfo, false);
                if (tCursor.visible) {
                    DrawScreenPositionOfCursor();
                }
                tCursor.textPosition.X = tCursor.startRange.X;
                tCursor.textPosition.Y = tCursor.startRange.Y;
                if (lInfo.start >= 0) {
                    int anf, ende;

                    anf = lInfo.start + tCursor.startRange.X;
                    GetLineInfo(tCursor.stopRange.Y, ref lInfo, false);
                    if (lInfo.start >= 0) {
                        ende = lInfo.start + tCursor.stopRange.X - anf;
                        if (ende > 0) {
                            if (anf >= 0) {
                                content.Remove(anf, ende);
                            }
                            // The selection is gone, so stopRange joins startRange and the cursor
                            // moves to the start of the deleted range.
                            tCursor.stopRange = tCursor.startRange;
                            FormatText();
                            GetLineInfo(tCursor.textPosition.Y, ref lInfo, true);
                            if (lInfo.start != -1) {
                                if (tCursor.textPosition.X > lInfo.length) {
                                    tCursor.textPosition.X = lInfo.length;
                                }
                            }
                            else {
                                tCursor.textPosition.X = 0;
                                tCursor.textPosition.Y = 0;
                            }
                        }
                    }
                }
            }
            if (Clipboard.ContainsText()) {
                GetLineInfo(tCursor.textPosition.Y, ref lInfo, false);
                if (lInfo.start >= 0) {
                    int pos = lInfo.start + tCursor.textPosition.X;

                    // FormatText after the insert re-indents the pasted lines and turns their bare
                    // '\n' into "\r\n".
                    content.Insert(pos, Clipboard.GetText());
                    FormatText();
                }
                ContentChanged();
            }
            // Pasting may add lines, so the scroll size is updated before the full repaint.
            AdjustScrollSizeToVisibleLines();
            using (Graphics paintGraph = CreateGraphics()) OnPaint(new PaintEventArgs(paintGraph, ClientRectangle));
        }

        /// <summary>
        /// Copies a forward selection to the clipboard and removes it from the text, then
        /// reformats, repaints and clamps the cursor. The text is removed even when the clipboard
        /// could not be written.
        /// </summary>
        public void EditCut()
        {
            if (tCursor.IsHeighlighted) {
                GetLineInfo(tCursor.startRange.Y, ref lInfo, false);
                if (tCursor.visible) {
                    DrawScreenPositionOfCursor();
                }
                tCursor.textPosition.X = tCursor.startRange.X;
                tCursor.textPosition.Y = tCursor.startRange.Y;
                if (lInfo.start >= 0) {
                    int anf, ende;

                    anf = lInfo.start + tCursor.startRange.X;
                    GetLineInfo(tCursor.stopRange.Y, ref lInfo, false);
                    if (lInfo.start >= 0) {
                        ende = lInfo.start + tCursor.stopRange.X - anf;
                        if (ende > 0) {
                            string text = content.ToString(anf, ende);

                            try {
                                Clipboard.SetText(text);
                            }
                            catch (ExternalException) {
                                MessageBox.Show("clipboard in use. text not copied");
                            }
                            // The removal makes later offsets shift, so everything after it,
                            // including scroll size and the view, is rebuilt.
                            if (anf >= 0) {
                                content.Remove(anf, ende);
                            }
                            tCursor.stopRange = tCursor.startRange;
                            FormatText();
                            AdjustScrollSizeToVisibleLines();
                            using (Graphics paintGraph = CreateGraphics()) OnPaint(new PaintEventArgs(paintGraph, ClientRectangle));
                            GetLineInfo(tCursor.textPosition.Y, ref lInfo, true);
                            if (lInfo.start != -1) {
                                if (tCursor.textPosition.X > lInfo.length) {
                                    tCursor.textPosition.X = lInfo.length;
                                }
                            }
                            else {
                                tCursor.textPosition.X = 0;
                                tCursor.textPosition.Y = 0;
                            }
                        }
                    }
                }
                // Called also when nothing was cut; ContentChanged records a snapshot only if the
                // text differs.
                ContentChanged();
            }
        }

        /// <summary>
        /// Removes a forward selection, puts the cursor at its start and reformats. When the cursor
        /// line no longer exists the cursor goes to (0,0), otherwise its column is clamped to the
        /// line length.
        /// </summary>
        public void EditDelete()
        {
            if (tCursor.IsHeighlighted) {
                GetLineInfo(tCursor.startRange.Y, ref lInfo, false);
                if (tCursor.visible) {
                    DrawScreenPositionOfCursor();
                }
                tCursor.textPosition.X = tCursor.startRange.X;
                tCursor.textPosition.Y = tCursor.startRange.Y;
                if (lInfo.start >= 0) {
                    int anf, ende;

                    anf = lInfo.start + tCursor.startRange.X;
                    GetLineInfo(tCursor.stopRange.Y, ref lInfo, false);
                    if (lInfo.start >= 0) {
                        ende = lInfo.start + tCursor.stopRange.X - anf;
                        if (ende > 0) {
                            if (anf >= 0) {
                                content.Remove(anf, ende);
                            }
                            tCursor.stopRange = tCursor.startRange;
                            FormatText();
                            AdjustScrollSizeToVisibleLines();
                            using (Graphics paintGraph = CreateGraphics()) OnPaint(new PaintEventArgs(paintGraph, ClientRectangle));
                            GetLineInfo(tCursor.textPosition.Y, ref lInfo, true);
                            if (lInfo.start != -1) {
                                if (tCursor.textPosition.X > lInfo.length) {
                                    tCursor.textPosition.X = lInfo.length;
                                }
                            }
                            else {
                                tCursor.textPosition.X = 0;
                                tCursor.textPosition.Y = 0;
                            }
                        }
                    }
                }
                ContentChanged();
            }
        }

        /// <summary>
        /// Replaces every occurrence of alt by neu, in the whole text without a selection or only
        /// inside a forward selection. The text is then reformatted and repainted and the cursor
        /// clamped to its line.
        /// </summary>
        public void EditReplace(string alt, string neu)
        {
            if (!tCursor.IsHeighlighted) {
                content.Replace(alt, neu);
            }
            else {
                GetLineInfo(tCursor.startRange.Y, ref lInfo, false);
                if (lInfo.start >= 0) {
                    int anf, ende;

                    anf = lInfo.start + tCursor.startRange.X;
                    GetLineInfo(tCursor.stopRange.Y, ref lInfo, false);
                    if (lInfo.start >= 0) {
                        ende = lInfo.start + tCursor.stopRange.X - anf;
                        if (ende > 0) {
                            // The selected part is cut out, replaced in a separate builder and
                            // inserted back, so the matches outside the selection stay untouched.
                            StringBuilder sb = new StringBuilder(content.ToString(anf, ende));

                            if (anf >= 0) {
                                content.Remove(anf, ende);
                                sb.Replace(alt, neu);
                                content.Insert(anf, sb.ToString());
                            }
                        }
                    }
                }
            }
            // The snapshot is taken before FormatText, so it holds the replaced but not yet
            // re-indented text.
            ContentChanged();
            FormatText();
            using (Graphics paintGraph = CreateGraphics()) OnPaint(new PaintEventArgs(paintGraph, ClientRectangle));
            GetLineInfo(tCursor.textPosition.Y, ref lInfo, true);
            if (lInfo.start != -1) {
                if (tCursor.textPosition.X > lInfo.length) {
                    tCursor.textPosition.X = lInfo.length;
                }
            }
            else {
                tCursor.textPosition.X = 0;
                tCursor.textPosition.Y = 0;
            }
        }

        /// <summary>
        /// Rebuilds the run control's items from the text. The text is split into entries at '\n'
        /// and '\t', so folded parameters become entries of their own. Entries are read in order
        /// until the first fault, whose entry index goes to lineWithError; the view then scrolls to
        /// it. Returns true when every entry was accepted.
        /// </summary>
        public bool ScanEditorText(PtRunControl runControl, PtRcParamControl paramControl,
                PtLanguageCode lCode)
        {
            PtNameInstance instructItem = new PtNameInstance();
            int i, itemCnt = 1;
            char[] delimiter = { '\n', '\t' };
            // Empty entries are dropped, but a blank line still gives "\r", so blank lines count
            // as entries, as OnPaint's arrow lookup expects.
            string[] lines = content.ToString().Split(delimiter, StringSplitOptions.RemoveEmptyEntries);
            List<string> cmdStack = new List<string>();
            int level = 0;
            string itemName = "";
            string itemString = "";
            string entryName = "";

            lineWithError = -1;
            // The run control is emptied before the items are recreated from the text.
            runControl.SetMpToEmpty();
            runControl.GetListOf(PtListTyp.PT_LIST_TYP_ITEM, instructItem.ListHandle);
            i = 0;
            // Camera items still listed after the reset are cut one by one before new items are
            // created.
            while (i < instructItem.MaxIndex) {
                instructItem.Index((uint)i);
                if (instructItem.Attr == (int)PtNodeTyp.PT_NODE_KAMERA) {
                    runControl.CutItem(instructItem.Name, false);
                }
                i++;
            }
            instructItem.Dispose();
            i = 0;
            // itemCnt drops to 0 on the first fault, which ends the loop.
            while (i < lines.Count() && itemCnt == 1) {
                PtNodeTyp itemTyp = PtNodeTyp.PT_NODE_NONE;
                char[] charTrenn = { '=', '~' };
                // A '=' or '~' anywhere in the entry makes it an assignment; otherwise strArr
                // holds its words split at spaces, ':' and single quotes.
                string[] strSplit = lines[i].Split(charTrenn), strArr = { "" };
                char[] delim = { ' ', ':', '\x27' };
                bool includeParam = false;

                // Any entry containing "//" is a comment; its text without the "//" is stored in a
                // new comment item.
                if (!lines[i].Contains("//")) {
                    int cnt = strSplit.Count();
                    
                    if (cnt != 0) {
                        if (cnt == 1) {
                            strArr = strSplit[0].Split(delim, StringSplitOptions.RemoveEmptyEntries);
                            if (strArr.Count() > 0) {
                                // "{" opens a block named after the I18N name ID of the most
                                // recent itemName; "}" closes the innermost block. Without a "{"
                                // after it, a name stays a node at the current level.
                                if (strArr[0].Trim().CompareTo("{") == 0) {
                                    cmdStack.Add(i18n.GetI18NameID(itemName, lCode));
                                    level++;
                                }
                                else {
                                    if (strArr[0].Trim().CompareTo("}") == 0) {
                                        if (level > 0) {
                                            cmdStack.RemoveAt(--level);
                                        }
                                    }
                                    else {
                                        itemName = strArr[0].Trim();
                                        if (itemName.Length > 0) {
                                            itemTyp = PtNodeTyp.PT_NODE_KNOTEN;
                                        }
                                    }
                                }
                            }
                            // The translated top-level headers create no item themselves; they
                            // only name the block the following "{" opens.
                            if (itemName.CompareTo(i18n.GetI18Text("PtTopInstructions", lCode)) == 0) {
                                itemTyp = PtNodeTyp.PT_NODE_TOP_PP;
                            }
                            if (itemName.CompareTo(i18n.GetI18Text("PtSubroutines", lCode)) == 0) {
                                itemTyp = PtNodeTyp.PT_NODE_TOP_SUBR;
                            }
                            // The second word picks the item type: "Cam1 'camera'" yields "Cam1"
                            // and "camera". For "F1 'filter:Median'" the third word "Median" is
                            // later written to the item's "filter :" parameter.
                            if (strArr.Count() > 1) {
                                if (strArr[1].Trim().CompareTo("camera") == 0) {
                                    itemTyp = PtNodeTyp.PT_NODE_KAMERA;
                                }
                                if (strArr[1].Trim().CompareTo("filter") == 0) {
                                    itemTyp = PtNodeTyp.PT_NODE_M_BOX;
                                }
                                if (strArr[1].Trim().CompareTo("result") == 0) {
                                    itemTyp = PtNodeTyp.PT_NODE_RESULT;
                                }
                                if (strArr[1].Trim().CompareTo("(subroutine)") == 0) {
                                    itemTyp = PtNodeTyp.PT_NODE_SUBR;
                                }
                                if (strArr[1].Trim().CompareTo("display") == 0) {
                                    itemTyp = PtNodeTyp.PT_NODE_DISPLAY;
                                }
                            }
                        }
                        else {
                            // The text right after the first '=' or '~' is the value, so an
                            // expression may itself contain '=': "r1 = a == b" gives entryName
                            // "r1" and itemString "a == b".
                            entryName = strSplit[0].Trim();
                            itemString = lines[i].Substring(strSplit[0].Length + 1);
                            itemString = itemString.Trim();
                            // A name without a leading dot is an assignment item. A dotted name is
                            // a parameter of the most recent itemName. A line without a name before
                            // the '=' or '~' is faulty.
                            if (entryName.Length == 0) {
                                lineWithError = i;
                                itemCnt = 0;
                            }
                            else if (entryName[0] != '.') {
                                itemName = entryName; 
                                itemTyp = PtNodeTyp.PT_NODE_RELATION;
                            }
                            else {
                                entryName = entryName.TrimStart(new[] { '.' });
                                includeParam = true;
                            }
                        }
                    }
                }
                else {
                    itemTyp = PtNodeTyp.PT_NODE_COMMENT;
                    itemName = runControl.GetNextCommentName();
                    itemString = lines[i].Replace("//", "").Trim();
                }

                // Top-level headers and unclassified entries create nothing. Every other type must
                // sit inside a block and is created under the innermost one; failure or level 0 is
                // a fault.
                switch (itemTyp) {
                    case PtNodeTyp.PT_NODE_NONE:
                        break;
                    case PtNodeTyp.PT_NODE_TOP_PP:
                        break;
                    case PtNodeTyp.PT_NODE_TOP_SUBR:
                        break;
                    default:
                        if (level > 0) {
                            if (runControl.NewItem(itemTyp, itemName, cmdStack[level - 1]) != 1) {
                                lineWithError = i;
                                itemCnt = 0;
                            }
                        }
                        else {
                            lineWithError = i;
                            itemCnt = 0;
                        }
                        if (itemCnt == 1) {
                            // The filter name is written to the parameter labelled "filter :" when
                            // the header had a third word.
                            if (itemTyp == PtNodeTyp.PT_NODE_M_BOX && paramControl != null) {
                                paramControl.SelectItem(itemName);
                                int itemIndex = paramControl.IndexFromLabel("filter :");

                                if (itemIndex >= 0 && strArr.Count() > 2) {
                                    paramControl.SetValueString(itemIndex, strArr[2].Trim());
                                    paramControl.Update(false, PtRcDataSetFlag.PtRcDataSetInit);
                                }
                            }
                            // The expression goes to parameter 2, the index FillEditorWin reads it
                            // from. 128 characters or more stop the scan with a message.
                            if (itemTyp == PtNodeTyp.PT_NODE_RELATION && paramControl != null) {
                                if (itemString.Length < 128) {
                                    paramControl.SelectItem(itemName);
                                    paramControl.SetValueString(2, itemString);
                                    paramControl.Update(false, PtRcDataSetFlag.PtRcDataSetNormal);
                                }
                                else {
                                    YesNo_Dialog localDialog;

                                    localDialog = new YesNo_Dialog {
                                        Title = "Error",
                                        TextOfLabel = "For item \"" + itemName + "\" : size of expression to long"
                                    };
                                    localDialog.OkButtonOnly();
                                    localDialog.ShowDialog();
                                    itemCnt = 0;
                                    lineWithError = i;
                                }
                            }
                            // Comment text goes to parameter 0, the index FillEditorWin reads it
                            // from, with the same length limit.
                            if (itemTyp == PtNodeTyp.PT_NODE_COMMENT && paramControl != null) {
                                if (itemString.Length < 128) {
                                    paramControl.SelectItem(itemName);
                                    paramControl.SetValueString(0, itemString);
                                    paramControl.Update(false, PtRcDataSetFlag.PtRcDataSetNormal);
                                }
                                else {
                                    YesNo_Dialog localDialog;

                                    localDialog = new YesNo_Dialog {
                                        Title = "Error",
                                        TextOfLabel = "For item \"" + itemName + "\" : size of expression to long"
                                    };
                                    localDialog.OkButtonOnly();
                                    localDialog.ShowDialog();
                                    itemCnt = 0;
                                    lineWithError = i;
                                }
                            }
                        }
                        break;
                }
                // A dotted entry sets the parameter with that label on the most recent itemName.
                // The value is converted by the parameter's type and checked against the range in
                // its stringList; a value that fails conversion or range is skipped silently and
                // the scan goes on.
                if (includeParam && paramControl != null) {
                    uint uValue = 0;
                    int iValue = 0;
                    double fValue = 0;

                    paramControl.SelectItem(itemName);
                    // An unknown label is a fault and stops the scan.
                    int itemIndex = paramControl.IndexFromLabel(entryName);
                    if (itemIndex >= 0) {
                        PtParamScreenInfo tmpInfo = paramControl.GetScreenInfo(itemIndex);

                        switch (tmpInfo.type) {
                            case PtParamTableType.PtParamTableStrList:
                                if (paramControl != null) {
                                    if (ConvertToInt(itemString, tmpInfo.stringList, ref iValue)) {
                                        paramControl.SetValueInt(itemIndex, iValue);
                                    }
                                }
                                break;
                            case PtParamTableType.PtParamTableUInt:
                                if (paramControl != null) {
                                    if (ConvertToUInt(itemString, tmpInfo.stringList, ref uValue)) {
                                        paramControl.SetValueUInt(itemIndex, uValue);
                                    }
                                }
                                break;
                            case PtParamTableType.PtParamTableDouble:
                                if (paramControl != null) {
                                    if (ConvertToDouble(itemString, tmpInfo.stringList, ref fValue)) {
                                        paramControl.SetValueDouble(itemIndex, fValue);
                                    }
                                }
                                break;
                            case PtParamTableType.PtParamTableString:
                                if (paramControl != null) {
                                    paramControl.SetValueString(itemIndex, itemString);
                                }
                                break;
                            case PtParamTableType.PtParamTableFile:
                                if (paramControl != null) {
                                    paramControl.SetValueString(itemIndex, itemString);
                                }
                                break;
                            case PtParamTableType.PtParamTableWatch:
                                if (paramControl != null) {
                                    if (ConvertToInt(itemString, tmpInfo.stringList, ref iValue)) {
                                        paramControl.SetValueInt(itemIndex, iValue);
                                    }
                                }
                                break;
                            case PtParamTableType.PtParamTablePlotFile:
                                if (paramControl != null) {
                                    paramControl.SetValueString(itemIndex, itemString);
                                }
                                break;
                            case PtParamTableType.PtParamTableJointFile:
                                if (paramControl != null) {
                                    if (ConvertToInt(itemString, tmpInfo.stringList, ref iValue)) {
                                        paramControl.SetValueInt(itemIndex, iValue);
                                    }
                                }
                                break;
                            case PtParamTableType.PtParamTableGraph:
                                if (paramControl != null) {
                                    if (ConvertToInt(itemString, tmpInfo.stringList, ref iValue)) {
                                        paramControl.SetValueInt(itemIndex, iValue);
                                    }
                                }
                                break;
                            case PtParamTableType.PtParamTablePicture:
                                if (paramControl != null) {
                                    if (ConvertToInt(itemString, tmpInfo.stringList, ref iValue)) {
                                        paramControl.SetValueInt(itemIndex, iValue);
                                    }
                                }
                                break;
                            case PtParamTableType.PtParamTableStrikeOut:
                                if (paramControl != null) {
                                    paramControl.SetValueString(itemIndex, itemString);
                                }
                                break;
                        }
                        // The update runs after every known label, also when the value was
                        // rejected and nothing was set.
                        paramControl.Update(false, PtRcDataSetFlag.PtRcDataSetUpdate);
                    }
                    else {
                        itemCnt = 0;
                        lineWithError = i;
                    }
                }
                i++;
            }
            // Maps the faulty entry index back to a display line the same way OnPaint does, then
            // scrolls so that line sits mid-view and repaints, which draws the arrow.
            if (itemCnt == 0) {
                int j = -1;
                char[] cTab = { '\t', '\n' };
                string[] sTab;
                int lineNumber = -1;

                lInfo.line = -1;
                while (j < lineWithError) {
                    GetLineInfo(++lineNumber, ref lInfo, false);
                    if (lInfo.start >= 0) {
                        sTab = content.ToString(lInfo.start, lInfo.length).Split(cTab);
                        j = j + sTab.Count();
                    }
                }
                // The line's pixel offset minus half the client height puts the faulty line near
                // the middle.
                int yPos = lineNumber * incY;

                AutoScrollPosition = new Point(0, yPos - ClientRectangle.Height / 2);
                using (Graphics paintGraph = CreateGraphics()) OnPaint(new PaintEventArgs(paintGraph, ClientRectangle));
            }
            return (itemCnt == 1);
        }

        /// <summary>
        /// Parses text and accepts it only if it lies within a range given as "from...to", for
        /// example "0...255". Without "..." in range any value is accepted. Unparsable text and an
        /// unparsable range reject the value. intValue is only written on success.
        /// </summary>
        private bool ConvertToInt(string text, string range, ref int intValue)
        {
            int intVal = 0, intFrom, intTo;
            bool paramOk = false;
            string[] strSplit;
            string[] strSplitter = { "...", " " };

            try {
                intVal = Int32.Parse(text);
            }
            catch (Exception) {
                return false;
            }
            if (range.Contains("...")) {
                // Splitting "0...255" yields "0" and "255"; only the first two parts are read, so
                // "1...10 mm" is accepted as the range 1 to 10.
                strSplit = range.Split(strSplitter, StringSplitOptions.None);
                try {
                    intFrom = Int32.Parse(strSplit[0]);
                    intTo = Int32.Parse(strSplit[1]);
                    if (intVal >= intFrom && intVal <= intTo) {
                        paramOk = true;
                    }
                }
                catch (Exception) {
                }
            }
            else {
                paramOk = true;
            }
            if (paramOk) {
                intValue = intVal;
            }
            return paramOk;
        }

        /// <summary>
        /// Same checks as ConvertToInt for unsigned values; text with a minus sign fails to parse
        /// and rejects the value.
        /// </summary>
        private bool ConvertToUInt(string text, string range, ref uint intValue)
        {
            uint intVal = 0, intFrom, intTo;
            bool paramOk = false;
            string[] strSplit;
            string[] strSplitter = { "...", " " };

            try {
                intVal = UInt32.Parse(text);
            }
            catch (Exception) {
                return false;
            }
            if (range.Contains("...")) {
                strSplit = range.Split(strSplitter, StringSplitOptions.None);
                try {
                    intFrom = UInt32.Parse(strSplit[0]);
                    intTo = UInt32.Parse(strSplit[1]);
                    if (intVal >= intFrom && intVal <= intTo) {
                        paramOk = true;
                    }
                }
                catch (Exception) {
                }
            }
            else {
                paramOk = true;
            }
            if (paramOk) {
                intValue = intVal;
            }
            return paramOk;
        }

        /// <summary>
        /// Same checks as ConvertToInt for doubles. Value and range bounds are parsed with nfi, so
        /// "1.5" means one and a half whatever the system culture.
        /// </summary>
        private bool ConvertToDouble(string text, string range, ref double doubleValue)
        {
            double doubleVal = 0, doubleFrom, doubleTo;
            bool paramOk = false;
            string[] strSplit;
            string[] strSplitter = { "...", " " };

            try {
                doubleVal = Double.Parse(text, nfi);
            }
            catch (Exception) {
                return false;
            }
            if (range.Contains("...")) {
                strSplit = range.Split(strSplitter, StringSplitOptions.None);
                try {
                    doubleFrom = Double.Parse(strSplit[0], nfi);
                    doubleTo = Double.Parse(strSplit[1], nfi);
                    if (doubleVal >= doubleFrom && doubleVal <= doubleTo) {
                        paramOk = true;
                    }
                }
                catch (Exception) {
                }
            }
            else {
                paramOk = true;
            }
            if (paramOk) {
                doubleValue = doubleVal;
            }
            return paramOk;
        }

        /// <summary>
        /// Reads the tip file into toolTipList and funcTab. Entries are separated by '#'; in each,
        /// the key comes before '$', the description before '~', and the remaining lines are
        /// signatures. A line "r=Abs(x);returns x" sets result "r", parameter "Abs(x)" and a first
        /// comment; a following line starting with '+' adds a comment with '+' turned into a space.
        /// Any exception ends loading silently.
        /// </summary>
        private void LoadLanguageTipFile(string funcTipFileName)
        {
            try {
                StreamReader aStreamReader;
                StringBuilder sb = new StringBuilder(32000);
                string akt;

                aStreamReader = new StreamReader(funcTipFileName, Encoding.UTF8);
                akt = aStreamReader.ReadLine();
                // Reading stops at the end of the file or at the first empty line.
                while (akt != null && akt.Length > 0) {
                    sb.Append(akt);
                    // Lines with '$' or '#' are not ended with '\n', so they join the line that
                    // follows them.
                    if (!akt.Contains("$") && !akt.Contains("#")) {
                        sb.Append("\n");
                    }
                    akt = aStreamReader.ReadLine();
                }
                aStreamReader.Close();
                char[] dTab = { '#' };
                char[] dTab2 = { '$' };
                char[] dTab3 = { '~' };
                char[] dTab4 = { '=' };
                char[] dTab5 = { ';', '+' };
                string[] sTab;
                int anz;
                char[] delim = { '\n' };

                // Both tables are replaced by arrays sized to the number of entries before any
                // entry is parsed.
                sTab = sb.ToString().Split(dTab, StringSplitOptions.RemoveEmptyEntries);
                anz = sTab.Count();
                toolTipList = new ToolTipStruct[anz];
                funcTab = new string[anz];
                for (int i = 0; i < anz; i++) {
                    // An entry without '$' keeps "no entry" as its name and a null tip, which
                    // ListBoxTipTimer skips.
                    string[] sTab1 = sTab[i].Split(dTab2);

                    funcTab[i] = "no entry";
                    if (sTab1.Count() > 1) {
                        toolTipList[i] = new ToolTipStruct();
                        toolTipList[i].key = sTab1[0];
                        funcTab[i] = toolTipList[i].key.Trim();
                        // Text before '~' is the description; without '~' the entry gets a name
                        // and an empty description but no signatures.
                        string[] sTab2 = sTab1[1].Split(dTab3);
                        if (sTab2.Count() > 1) {
                            toolTipList[i].description = sTab2[0].Trim();

                            string[] sTab3;

                            // A first pass counts signature lines, those with '=' before any ';'
                            // or '+', so functionInfos can be sized exactly.
                            sTab3 = sTab2[1].Split(delim, StringSplitOptions.RemoveEmptyEntries);
                            int anz1 = 0;
                            for (int k = 0; k < sTab3.Count(); k++) {
                                string[] sTab4 = sTab3[k].Split(dTab5);

                                if (sTab4[0].Contains("=")) {
                                    anz1++;
                                }
                            }
                            int o1 = -1;
                            toolTipList[i].functionInfos = new FunctionInfo[anz1];
                            for (int p1 = 0; p1 < anz1; p1++) {
                                toolTipList[i].functionInfos[p1] = new FunctionInfo();
                            }
                            for (int k = 0; k < sTab3.Count(); k++) {
                                string[] sTab4 = sTab3[k].Split(dTab5);

                                if (sTab4[0].Contains("=")) {
                                    // The comment is the text after the first ';'; the parameter
                                    // is only the text between the first and second '='.
                                    string[] sSemi = sTab3[k].Split(';');
                                    string[] sEqu = sSemi[0].Split(dTab4);
                                    string c = "";
                                    bool okParsed = false;

                                    if (sSemi.Count() > 1) {
                                        c = sSemi[1];
                                        okParsed = true;
                                    }
                                    if (sEqu.Count() > 1) {
                                        o1++;
                                        if (o1 >= 0 && o1 < anz1) {
                                            toolTipList[i].functionInfos[o1].result = sEqu[0];
                                            toolTipList[i].functionInfos[o1].parameter = sEqu[1];
                                            if (okParsed) {
                                                toolTipList[i].functionInfos[o1].comments = new string[1];
                                                toolTipList[i].functionInfos[o1].comments[0] = c;
                                            }
                                        }
                                    }
                                }
                                else {
                                    string[] sSemi = sTab3[k].Split(';');

                                    // A comment continuation line is appended to the most recent
                                    // signature, but only when that signature already has a first
                                    // comment.
                                    if (sSemi[0].Contains("+")) {
                                        if (o1 >= 0 && o1 < anz1 && toolTipList[i].functionInfos[o1].comments != null) {
                                            int p;
                                            string[] cmt = new string[toolTipList[i].functionInfos[o1].comments.Count() + 1];
                                            for (p = 0; p < toolTipList[i].functionInfos[o1].comments.Count(); p++) {
                                                cmt[p] = toolTipList[i].functionInfos[o1].comments[p];
                                            }
                                            cmt[p] = sTab3[k].Replace('+', ' ');
                                            toolTipList[i].functionInfos[o1].comments = cmt;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Picks the member name table and the tip file from the script and surface language pair,
        /// then loads the tips from workPath. Five pairs are known; for any other pair extTab stays
        /// as it was and the file name stays empty, so the combined path names the folder itself,
        /// reading fails and LoadLanguageTipFile leaves the tip tables unchanged.
        /// </summary>
        public void SetLanguage(PtScriptLanguageCode instructionLanguage, PtLanguageCode surfaceLanguage,
                string workPath)
        {
            string funcTipFileName = "";

            if (instructionLanguage == PtScriptLanguageCode.LCODE_DE &&
                    surfaceLanguage == PtLanguageCode.LCODE_DE) {
                extTab = this.extTab_de;
                funcTipFileName = "functips_de_de.txt";
            }
            if (instructionLanguage == PtScriptLanguageCode.LCODE_EN &&
                    surfaceLanguage == PtLanguageCode.LCODE_DE) {
                extTab = this.extTab_en;
                funcTipFileName = "functips_en_de.txt";
            }
            if (instructionLanguage == PtScriptLanguageCode.LCODE_EN &&
                    surfaceLanguage == PtLanguageCode.LCODE_EN) {
                extTab = this.extTab_en;
                funcTipFileName = "functips_en_en.txt";
            }
            if (instructionLanguage == PtScriptLanguageCode.LCODE_EN &&
                    surfaceLanguage == PtLanguageCode.LCODE_FR) {
                extTab = this.extTab_en;
                funcTipFileName = "functips_en_fr.txt";
            }
            if (instructionLanguage == PtScriptLanguageCode.LCODE_EN &&
                    surfaceLanguage == PtLanguageCode.LCODE_ES) {
                extTab = this.extTab_en;
                funcTipFileName = "functips_en_es.txt";
            }
            LoadLanguageTipFile(Path.Combine(workPath, funcTipFileName));
        }

        /// <summary>
        /// Records a snapshot after an edit. Redo states after the current one are discarded, and
        /// at most 100 snapshots are kept, dropping the oldest. A call without a change, as after a
        /// copy, records nothing and keeps the redo states.
        /// </summary>
        public void ContentChanged()
        {
            // An unchanged text records nothing, so repeated calls after a copy or selection add
            // no duplicate snapshots.
            if (undoIndex < undoList.Count && undoList[undoIndex] == content.ToString()) {
                return;
            }
            // A new edit after undo drops the redo states: with five snapshots and undoIndex 2,
            // entries 3 and 4 are removed and the new one becomes entry 3.
            if (undoIndex < undoList.Count - 1) {
                undoList.RemoveRange(undoIndex + 1, undoList.Count - 1 - undoIndex);
            }
            undoList.Add(content.ToString());
            // Beyond 100 snapshots the oldest are removed, so undo reaches back at most 99 steps.
            while (undoList.Count > 100) {
                undoList.RemoveAt(0);
            }
            undoIndex = undoList.Count - 1;
        }

        /// <summary>
        /// Steps back to the previous snapshot and repaints. The snapshot is used as stored,
        /// without FormatText, and the cursor keeps its row and moves to that row's end in the
        /// restored text.
        /// </summary>
        public void ContentUndo()
        {
            string akt;

            if (undoIndex > 0) {
                undoIndex--;
                akt = undoList.ElementAt(undoIndex);
                if (akt != null) {
                    content.Clear();
                    content.Append(akt);
                }
                if (tCursor.visible) {
                    DrawScreenPositionOfCursor();
                }
                // The row may no longer exist in the restored text; then length is 0 and the
                // cursor goes to column 0.
                GetLineInfo(tCursor.textPosition.Y, ref lInfo, true);
                tCursor.textPosition.X = lInfo.length;
                AdjustScrollSizeToVisibleLines();
                using (Graphics paintGraph = CreateGraphics()) OnPaint(new PaintEventArgs(paintGraph, ClientRectangle));
            }
        }

        /// <summary>
        /// Steps forward to the next snapshot after an undo, with the same cursor handling as
        /// ContentUndo.
        /// </summary>
        public void ContentRedo()
        {
            string akt;

            if (undoIndex >= 0 && undoIndex < undoList.Count - 1) {
                undoIndex++;
                akt = undoList.ElementAt(undoIndex);
                if (akt != null) {
                    content.Clear();
                    content.Append(akt);
                }
                if (tCursor.visible) {
                    DrawScreenPositionOfCursor();
                }
                GetLineInfo(tCursor.textPosition.Y, ref lInfo, true);
                tCursor.textPosition.X = lInfo.length;
                AdjustScrollSizeToVisibleLines();
                using (Graphics paintGraph = CreateGraphics()) OnPaint(new PaintEventArgs(paintGraph, ClientRectangle));
            }
        }

        /// <summary>
        /// True when ContentUndo has an earlier snapshot to restore, for enabling an undo button.
        /// </summary>
        public bool CheckButtonUndoStatus()
        {
            bool allowIt = false;

            if (undoIndex > 0) {
                allowIt = true;
            }
            return allowIt;
        }

        /// <summary>
        /// True when ContentRedo has a later snapshot, which exists only after an undo with no new
        /// edit since.
        /// </summary>
        public bool CheckButtonRedoStatus()
        {
            bool allowIt = false;

            if (undoIndex >= 0 && undoIndex < undoList.Count - 1) {
                allowIt = true;
            }
            return allowIt;
        }

        /// <summary>
        /// Sets brush colorIndex from a color given as 0xRRGGBB: 0x336699 gives red 0x33, green
        /// 0x66 and blue 0x99; any higher byte is ignored.
        /// </summary>
        public void SetEditorColorTableEntry(int colorIndex, int color)
        {
            int r, g, b;

            r = 0xFF & (color >> 0x10);
            g = 0xFF & (color >> 0x08);
            b = 0xFF & (color >> 0x00);
            // Indices at or beyond the table end are ignored, so only the 17 existing entries can
            // be set.
            if (brushTab != null && colorIndex < brushTab.Count()) {
                brushTab[colorIndex] = new SolidBrush(Color.FromArgb(r, g, b));
            }
        }
    }
}
