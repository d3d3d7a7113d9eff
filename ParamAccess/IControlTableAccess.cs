using System.Runtime.InteropServices;

namespace ParamAccess
{
    /// <summary>
    /// Typed access to the parameter table of one selected item, as PtParameterForm uses it:
    /// SelectItem first, then one row per index below MaxTableItems, and Update to write back.
    /// </summary>
    public interface IControlTableAccess
    {
        [return: MarshalAs(UnmanagedType.U1)]
        bool SelectItem(string name);
        int MaxTableItems { get; }
        PtParamScreenInfo GetScreenInfo(int tableIndex);
        int GetValueInt(int tableIndex);
        uint GetValueUInt(int tableIndex);
        double GetValueDouble(int tableIndex);
        string GetValueString(int tableIndex);
        void SetValueInt(int tableIndex, int value);
        void SetValueUInt(int tableIndex, uint value);
        void SetValueDouble(int tableIndex, double value);
        void SetValueString(int tableIndex, string value);
        string TermToInfo(string term, int parse, int indexCount, int drawData);
        void Update([MarshalAs(UnmanagedType.U1)] bool riseEvent, PtRcDataSetFlag setDataFlag);
    }

    /// <summary>
    /// One row of a parameter table: its kind, its number (which check boxes name in their
    /// dependString), its place and size (-1 keeps the default), its label, its choices or range
    /// ("min...max") and the numbers of the rows it enables.
    /// </summary>
    public class PtParamScreenInfo
    {
        public PtParamTableType type;
        public int numberID;
        public int posX;
        public int posY;
        public int sizX;
        public int sizY;
        public string Label = "";
        public string stringList = "";
        public string dependString = "";
    }

    /// <summary>
    /// The kind of a table row, the number at offset 0 of a native table entry. The dialog
    /// (PtIo*), the editor (PtParamTable*) and ChangeParameterInRuntime (PPT_*) name the same kinds
    /// differently; such names share one value. 255 ends a table.
    /// </summary>
    public enum PtParamTableType
    {
        CT_NONE = 0,
        PtIoInt = 1,
        PPT_INT = 1,
        PtIoUint = 2,
        PPT_UINT = 2,
        PtParamTableUInt = 2,
        PtIoDouble = 3,
        PPT_DOUBLE = 3,
        PtParamTableDouble = 3,
        PtIoString = 4,
        PPT_BINSTRING = 4,
        PtParamTableString = 4,
        PtIoEnumCombo = 5,
        PPT_ENUM = 5,
        PtParamTableStrList = 5,
        PtIoStringReadOnly = 6,
        PtIoStringCombo = 7,
        PtIoCheckBox = 8,
        PtIoGroupBoxFlags = 9,
        PPT_MASK = 9,
        PtIoGroupBoxRadio = 10,
        PtIoResultBox = 11,
        PtIoStaticString = 12,
        PtIoPicture = 13,
        PtParamTablePicture = 13,
        PtIoXTabControl = 14,
        PtIoText = 15,
        PtIoPosition = 16,
        PtIoPositionNewline = 17,
        PtIoPositionNextrow = 18,
        PtParamTableFile = 19,
        PtParamTableWatch = 20,
        PtParamTablePlotFile = 21,
        PtParamTableJointFile = 22,
        PtParamTableGraph = 23,
        PtParamTableStrikeOut = 24,
        PtIoEndOfTable = 255
    }

    /// <summary>How written data is taken over by the engine (the setDataFlag of Update).</summary>
    public enum PtRcDataSetFlag
    {
        PtRcDataSetNormal = 0,
        PtRcDataSetInit = 1,
        PtRcDataSetUpdate = 2,
        PRDF_INTERIM = 4,
        PtRcBitCommit = 0x100
    }

    /// <summary>The kind of settings file a PtParamControl opens.</summary>
    public enum PtIniFileType
    {
    }

    /// <summary>A native table entry (44 bytes); reached only through pointers.</summary>
    public struct PtControlTableEntry
    {
    }

    /// <summary>The engine's run control; reached only through pointers.</summary>
    public struct RUN_CONTROL
    {
    }

    /// <summary>The engine's settings control; reached only through pointers.</summary>
    public struct IPtParamControl
    {
    }
}
