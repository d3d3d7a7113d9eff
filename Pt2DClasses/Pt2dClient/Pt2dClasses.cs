using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;

namespace Pt2dClient
{
    //-----------------------------------------------------
    // Enumerationen 
    //-----------------------------------------------------

    public enum PT_NAME_TYP : int
    {
        PT_NAME_TYP_NONE = 0,
        PT_NAME_TYP_DEV = 1,
        PT_NAME_TYP_FILTER = 2,
        PT_NAME_TYP_QUELLE = 3,
        PT_NAME_TYP_TOOL = 4,
        PT_NAME_TYP_FILT = 5,
        PT_NAME_TYP_MBOX = 6,
        PT_NAME_TYP_RELA = 7,
        PT_NAME_TYP_EVAL = 8,
        PT_NAME_TYP_INPUT = 9,
        PT_NAME_TYP_DISPLAY = 10
    }

    public enum PtApplWinSize
    {
        PT_APPL_WIN_SIZE_NORMAL = 0,        // restore to normal size
        PT_APPL_WIN_SIZE_MAXIMIZE = 1,      // maximize
        PT_APPL_WIN_SIZE_MINIMIZE = 2       // minimize
    }

    /// <summary>
    /// Values are exchanged with the engine as ints, so each member must keep its fixed number;
    /// append new kinds at the end after 29.
    /// </summary>
    public enum PtGeoDataType : int
    {
        GEO_TYP_NONE = 0,
        GEO_TYP_WERT = 1,
        GEO_TYP_X_VAL = 2,
        GEO_TYP_Y_VAL = 3,
        GEO_TYP_PUNKT = 4,
        GEO_TYP_RADIUS = 5,
        GEO_TYP_GERADE = 6,
        GEO_TYP_LINIE = 7,
        GEO_TYP_KREIS = 8,
        GEO_TYP_DATA = 9,
        GEO_TYP_TABELLE = 10,
        GEO_TYP_WINKEL = 11,
        GEO_TYP_STRING = 12,
        GEO_TYP_VECTOR = 13,

        GEO_TYP_A_VAL = 14,
        GEO_TYP_B_VAL = 15,
        GEO_TYP_C_VAL = 16,
        GEO_TYP_D_VAL = 17,
        GEO_TYP_E_VAL = 18,
        GEO_TYP_F_VAL = 19,
        GEO_TYP_G_VAL = 20,
        GEO_TYP_H_VAL = 21,
        GEO_TYP_L_VAL = 22,

        GEO_TYP_ELLIPSE = 23,
        GEO_TYP_MARK = 24,
        GEO_TYP_LIST = 25,
        GEO_TYP_INDEX = 26,
        GEO_TYP_RVAL = 27,
        GEO_TYP_ARC1 = 28,
        GEO_TYP_ARC2 = 29
    }

    /// <summary>
    /// Objects are reference counted, so every DuplicateObject call needs a matching ReleaseObject,
    /// and the object must not be used after the last release.
    /// </summary>
    public interface PtInterface
    {
        void DuplicateObject();        // Referenzzähler hochzaehlen
        void ReleaseObject();                // Referenzzähler runterzaehlen und ggf. aufräumen
    }


    /// <summary>
    /// Uses the same numbers as PtScriptLanguageCode for DE and EN, but the two enums are separate
    /// types and need an explicit cast to convert.
    /// </summary>
    public enum PtLanguageCode : int
    {                // work internally only with one language: but the entries are language dependend!
        LCODE_DE = 0,
        LCODE_EN = 1,
        LCODE_FR = 2,
        LCODE_ES = 3
    }

    public enum PtListTyp : int
    {              //Types for getListOf           
        PT_LIST_TYP_ITEM = 0,                //list all items of an category ('ppNames', 'filter', 'measureUp'...)
        PT_LIST_TYP_FILTER = 1,
        PT_LIST_TYP_UP = 2,
        PT_LIST_TYP_VAR = 3,               // list all available variables defined in the ini file
        PT_LIST_TYP_PPNAMES = 4               // list ppNames and their preset-flag
    };

    /// <summary>
    /// Sequential layout with Pack = 1 places the fields back to back with no padding, so the
    /// native side must use the same 1-byte packing or every field after the first is read at the
    /// wrong offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PtMessage
    {
        /// <summary>
        /// Declared as PtMsgTyp, whose underlying type is int, so the first field stays 4 bytes
        /// wide and matches the native layout.
        /// </summary>
        public PtMsgTyp typ;
        public int param;
        public int flag;
        /// <summary>
        /// Holds a raw native pointer, not a managed string; the text has to be marshalled from it
        /// explicitly, and it may be IntPtr.Zero when the message carries no text.
        /// </summary>
        public System.IntPtr eMsg;      // (const char *) evtl mennt_message
        public System.IntPtr lMsg;      // (const char *) externen Namen verwenden
    };

    public enum PtMsgTyp : int
    {
        PT_MSG_NONE = 0,
        PT_MSG_STATUS = 1,
        PT_MSG_DEVICE = 2,
        PT_MSG_APPL_MODE = 3,
        PT_MSG_APPL_WIN_SIZE = 4,
        PT_MSG_APPL_SPLIT_SIZE = 5,
        PT_MSG_APPL_QUIT = 6,
        PT_MSG_APPL_DATA_CHANGED = 7,
        PT_MSG_APPL_SELECT_ITEM = 8,
        PT_MSG_APPL_SNAP = 9,
        PT_MSG_TIME_STAMP = 10,
        PT_MSG_CLOSE_ALL_RES_WIN = 11,
        PT_MSG_RESULTS = 12,
        PT_MSG_PP_CHANGED = 13,
        PT_MSG_APPL_A_HWND = 14
    };

    public interface PtNameList
    {
        void Add(string name);                    // add item to list (after current item)
        void Add(string name, string before);
        void Subtract(string name);             // subtract item from list
        bool First();                      // to first list item
        bool Last();                       // to last list item
        bool Previous();                   // to previous list item
        bool Next();                       // to next list item
        /// <summary>
        /// Returns false when no item matches, in which case the current item may not be valid.
        /// </summary>
        bool Index(uint index);               // set list item by given index
        bool Index(string name);          // set current item to given name
        void Destroy();                  // delete list
        int MaxIndex { get; }       // get max index of list
        bool Current();                     // a current item present               
        void SetCurrent();                 // set actual item as current
        PT_NAME_TYP Typ { get; set; }      // get and set typ of instance
        System.IntPtr ListHandle { get; }  // get PT_HANDLE of list
        string Name { get; }              // get actual item name
        string Text { get; set; }         // get/set text of item
        string Comment { get; set; }      // set comment of item
        /// <summary>
        /// index selects one of several per-item parameters, and SetParam takes the value first and
        /// the index second.
        /// </summary>
        int GetParam(int index);          // get indexed param of item
        void SetParam(int val, int index);
        int Attr { get; set; }            // get/set attribute of actual item
        double UserVal1 { get; set; }         // get/set actual item user val 1
        double UserVal2 { get; set; }         // get/set actual item user val 2
        void SetRawData(System.IntPtr data);      // set actual item user raw data 
        System.IntPtr GetRawData();  // get actual item user raw data pointer
    }

    public enum PtNodeTyp : int
    {                  // list of available node types 
        PT_NODE_NONE = 0,
        PT_NODE_GLOBAL = 1,
        PT_NODE_KAMERA = 2,
        PT_NODE_M_BOX = 3,
        PT_NODE_RELATION = 4,
        PT_NODE_RESULT = 5,
        PT_NODE_KNOTEN = 6,
        PT_NODE_SUBR = 7,
        PT_NODE_VARIABLE = 8,        // only used intern by the output functions
        PT_NODE_TOP_PP = 9,        // node TypTs, which only exists internaly to 
        PT_NODE_TOP_SUBR = 10,   // describe the structure of the result tree
        PT_NODE_TOP_VAR = 11,
        PT_NODE_DISPLAY = 12,
        PT_NODE_COMMENT = 13,    // comment node's displayed in the MeasurePointTree
        PT_NODE_KEY_WORD = 14     // link node to external module
    };

    /// <summary>
    /// Packed like the other interop structs; the four ints give a fixed 16-byte block in left,
    /// top, right, bottom order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PtRect
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    public enum PtResourceTyp : int
    {              //Types for getResourceInfo 
        PT_RESOURCE_NONE = 0,
        PT_RESOURCE_DEVICE = 1,
        PT_RESOURCE_FILTER = 2
    }

    /// <summary>
    /// Inherits the reference counting of PtInterface, so callers manage its lifetime through
    /// DuplicateObject and ReleaseObject.
    /// </summary>
    public interface PtRunControl : PtInterface
    {
        PtNodeTyp GetTypOfItem(string name);
        void TermToInfo(string term, int parse, out string result, int index, int drawData);
        void SetMode(PtRunMode mode);
        void LoadMPunkt(string mpName);
        void SaveMPunkt(string mpName);
        void SingleMeasurement();
        void Snap();
        void SetShrink(int _shrink);
        void StoreNext();
        void LoadFromBitmapFile(string fileName);
        void SaveToBitmapFile(string fileName);
        PtUsePicture UseStored();
        void EvalElement(string name);
        /// <summary>
        /// listHandle is expected to be a native list handle, such as PtNameList.ListHandle, that
        /// the call fills according to typ.
        /// </summary>
        void GetListOf(PtListTyp typ, System.IntPtr listHandle);
        /// <summary>
        /// info_struct must point to a buffer of at least size bytes; for a filter that means the
        /// 8-byte PT_RESOURCE_INFO_FILTER layout.
        /// </summary>
        void GetResourceInfo(PtResourceTyp typ, string name, System.IntPtr info_struct, uint size);
        int GetResult(string name);                        // Ergebnisse des aktuellen Messpunktes als Text im Messfenster anzeigen (mit Nameln).
        void SetMpToEmpty();                      // Messpunkt auf leer setzen
        int NewItem(PtNodeTyp typ, string name, string before);
        int CutItem(string name, bool storeInClipBoard);
        int PasteItem(string name, string before, string prefix, string suffix);
        int CopyItem(string name);
        int RenameItem(string name, string new_name);
        void LearnItem(string name);       // learn the disclaimer for an item from the disclaimer tables (if present)
        string GetClipboardNameID();     // get name id of actual clipboard item -> use ReleaseStringBuffer(text) to free memory
        void ReplaceString(string startItem, string _old_name, string _new_name);
        void SetLanguageCode(PtLanguageCode lCode);
        int DefineVariable(string var);
        void EreaseVariable(string var);
        int GetVariableOwnerFlag(string varName);
        /// <summary>
        /// value is passed by ref and is overwritten only when the variable exists, so initialise
        /// it before the call.
        /// </summary>
        void GetVariable(string varName, ref double value);  // get value of local variable in measurepoint
        void SetVariable(string varName, double value);
        /// <summary>
        /// The string overload follows the same ref pattern as the double one, and overload
        /// resolution depends on the declared type of the argument.
        /// </summary>
        void GetVariable(string varName, ref string text);
        void SetVariable(string varName, string text);
        int LoadSub(string fname);
        void SaveSub(string fname, string subr_name);
        void ScanIniFile();
        void ResetDatabase();
        void RcSelectItem(string itemName);
        void RcMouseDown(int posX, int posY, int key);
        void RcMouseMove(int posX, int posY, int key);
        void RcMouseUp(int posX, int posY, int key);
        void SetLogFilePath(string pathLogFile);
        /// <summary>
        /// Breakpoints are set by name id before DebugStart; DebugStep, DebugRun and DebugStop act
        /// on that running session.
        /// </summary>
        void DebugSetBreakpoint(string nameID);
        void DebugStart();
        void DebugStep();
        void DebugRun();
        void DebugStop();
        void DebugGetCurrentID(ref string currentDebugID);
        /// <summary>
        /// MacroStart has to come before macro execution, and MacroStop frees what it loaded.
        /// </summary>
        void MacroStart(string macroFile);     // read, parse the macro text files
        void MacroStop();      // free all macro informations
        void MacroExecute(string macroFile);
        void MacroExecuteOnFiles(string macroFile, string fileName);
        void MpSavePrivateData();      // save private module data of actual measurepoint
        void MpRestorePrivateData();   // restore private module data of actual measurepoint
        PtNameInstance GetTools();
        void RunTool(string toolName, string ppName);  // start measuretools for actual mpunkt
        string ReadRegistryString(string varName);
        PtScriptLanguageCode IntructionLanguage();
        string GetNextCommentName();        // get next name for new comments
        System.Drawing.Bitmap GetCurrentPicture();
    }

    public enum PtRunMode : int
    {              // measuretool modes  
        PT_RUN_MODE_SETUP = 0,     // only define measuretool per doing single measurements by triggers
        PT_RUN_MODE_MEASURE = 1,     // realize  measurements per clicking left mouse button over the picture
        PT_RUN_MODE_LIVE = 2      // do continously a series of measurements (only for constant measuretools
    };

    /// <summary>
    /// With Pack = 1 the layout is 4+4+8+8+4+4 = 32 bytes and the doubles are not 8-byte aligned,
    /// so the native definition must match this order exactly.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PtScreenInfo
    {
        public int sizeX;
        public int sizeY;
        public double measureX;
        public double measureY;
        public int shrink;
        /// <summary>
        /// Declared as int rather than bool so that it keeps a fixed 4-byte width across the
        /// boundary.
        /// </summary>
        public int sizeChanged;
    }

    public enum PtScriptLanguageCode : int
    {                // only for internal use !
        LCODE_DE = 0,
        LCODE_EN = 1
    }

    public enum PtUsePicture : int
    {            // for function: PsUseStored
        PT_USE_STORED_NONE = 0,              // unusable    
        PT_USE_STORED_ALT = 1,              // use recently picture
        PT_USE_STORED_FIX = 2               // use a fixed picture
    }

    public enum ScreenUpdateTyp : int
    {  // for function: PsScreenChanged      
        PSCRI_ALL = 0,   // all changes
        PSCRI_SIZE_CHANGED = 1      // only changes of virtual size
    }

    /// <summary>
    /// Both fields are private and are never set here, so this struct only serves as a sized 8-byte
    /// block for GetResourceInfo to fill through a pointer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PT_RESOURCE_INFO_FILTER
    {
        int box_count;
        int box_style;
    }

    /// <summary>
    /// Filled by the engine's GetCurrentPictureInfo: the size in pixels, incY the bytes per row, and
    /// data the engine's 32-bit pixels, which stay the engine's.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct InfoCurrentPicture
    {
        public int sizeX;
        public int sizeY;
        public int incY;
        public System.IntPtr data;
    }

    /// <summary>
    /// Holds a managed Bitmap, so it is not suitable for interop; whoever owns it disposes
    /// miniBitmap.
    /// </summary>
    public struct PictureListElement
    {
        public int internalIndex;
        public string disclaimer;
        public Bitmap miniBitmap;
    }
}
