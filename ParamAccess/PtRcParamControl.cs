/*
 * Reads and writes the parameter table of one named item held by a native engine run control,
 * through raw pointers into native memory. The constructor attaches to the run control. SelectItem
 * then fetches the item's table address, counts its 44-byte entries and copies the item's
 * parameter data into a native buffer that this object owns. GetScreenInfo decodes one table
 * entry, and the GetValue and SetValue methods read or write the buffer at the offset and size
 * that entry gives. Update sends the buffer back to the engine under the selected name.
 * FreeLibraries and Dispose release the run control, and Dispose also frees the buffer.
 */
using System;
using System.Runtime.InteropServices;

namespace ParamAccess
{
    public class PtRcParamControl : IControlTableAccess, IDisposable
    {

        // ================================================= private

        private unsafe RUN_CONTROL* runControl;
        /// <summary>
        /// Number of entries SelectItem counted in table, at most 256; every index-based member
        /// treats an index outside 0 to maxTableEntries-1 as absent.
        /// </summary>
        private int maxTableEntries;
        /// <summary>
        /// Native table of fixed 44-byte entries, ended by an entry whose first int is
        /// PtIoEndOfTable. The code reads type at 0, numberID at 4, position at 8 and 12, size at
        /// 16 and 20, label pointer at 24, data offset at 28, data size at 32, list pointer at 36
        /// and depend pointer at 40.
        /// </summary>
        private unsafe PtControlTableEntry* table;
        /// <summary>
        /// Native buffer from PtRc_Calloc that holds the selected item's parameter values; it is
        /// released with PtRc_Free, not through Marshal.
        /// </summary>
        private unsafe byte* currentData;
        /// <summary>
        /// Allocated size of currentData in bytes; every accessor checks offset plus field size
        /// against it before it touches the buffer.
        /// </summary>
        private int sizeCurrentData;
        /// <summary>
        /// Name that Update passes to the engine; it stays empty until SelectItem finds a table.
        /// </summary>
        private string currentName;
        /// <summary>
        /// Releases the run control, forgets the table and frees the data buffer, so every accessor
        /// afterwards returns its default.
        /// </summary>
        private unsafe void _ClearParamCtrlAccess()
        {
            if (this.runControl != null)
            {
                // The libraries are deleted before the run control itself is deleted.
                PtRcNative.PtRc_DeleteLibraries(this.runControl);
                PtRcNative.Delete(this.runControl);
            }
            this.runControl = null;
            // The table belongs to the released libraries, so no entry is selected any more.
            this.table = null;
            this.maxTableEntries = 0;
            if (this.currentData != null)
                PtRcNative.PtRc_Free(this.currentData);
            this.currentData = null;
        }

        // ================================================= public

        /// <summary>
        /// Attaches to the engine's shared run control, the one a Pt2DForm with MultiInstance false
        /// starts, so the tables are those of the items that engine holds.
        /// </summary>
        public unsafe PtRcParamControl()
        {
            this.runControl = PtRcNative.PtRc_AttachRunControl();
            this.currentName = "";
        }

        /// <summary>The index of the selected item's row with this label, or -1.</summary>
        public virtual int IndexFromLabel(string label)
        {
            for (int i = 0; i < this.maxTableEntries; i++)
            {
                // A linear scan over the counted entries that returns the first match; a null
                // label pointer reads as an empty string, so an empty label matches the first such
                // row.
                if (GetScreenInfo(i).Label == label)
                    return i;
            }
            return -1;
        }

        /// <summary>The engine's information text for a term, e.g. the value of a variable.</summary>
        public virtual unsafe string TermToInfo(string term, int parse, int indexCount, int drawData)
        {
            string info = "";
            // Without a run control the result is the empty string.
            if (this.runControl != null)
            {
                IntPtr ansiTerm = Marshal.StringToHGlobalAnsi(term);
                // The engine writes at most 512 bytes of ANSI text here, the size passed along
                // with the buffer.
                IntPtr buffer = Marshal.AllocHGlobal(512);
                PtRcNative.TermToInfo(this.runControl, (sbyte*)ansiTerm, parse, (sbyte*)buffer, 512, indexCount, drawData);
                info = Marshal.PtrToStringAnsi(buffer);
                // Both HGlobal blocks are freed only after the text has been copied into a managed
                // string.
                Marshal.FreeHGlobal(buffer);
                Marshal.FreeHGlobal(ansiTerm);
            }
            return info;
        }

        /// <summary>
        /// Marshalled as one byte for native callers. The method returns true in every case, so
        /// whether the item has a table shows in MaxTableItems, not in the result.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool SelectItem(string name)
        {
            // These are reset first, so a lookup that finds no table leaves no entries selected
            // and an empty name.
            this.maxTableEntries = 0;
            this.currentName = "";
            if (this.runControl != null)
            {
                IntPtr hglobalAnsi = Marshal.StringToHGlobalAnsi(name);
                sbyte* ansiName = (sbyte*)hglobalAnsi.ToPointer();
                // PtRc_GetParamTable gives the byte size of the item's parameter data, which sizes
                // the buffer.
                int dataSize = PtRcNative.PtRc_GetParamTable(this.runControl, ansiName);
                // The buffer only grows: a smaller item reuses the larger buffer, so
                // sizeCurrentData can exceed dataSize.
                if (dataSize > this.sizeCurrentData)
                {
                    if (this.currentData != null)
                        PtRcNative.PtRc_Free(this.currentData);
                    this.sizeCurrentData = dataSize;
                    this.currentData = (byte*)PtRcNative.PtRc_Calloc((uint)dataSize);
                }
                if (this.currentData != null)
                {
                    this.table = PtRcNative.PtRc_GetTableAddress(this.runControl, ansiName);
                    PtRcNative.PtRc_GetParamData(this.runControl, ansiName, this.currentData, (uint)dataSize);
                    if (this.table != null)
                    {
                        int count = 0;
                        // If the first entry is already the end marker, the count stays 0.
                        // Otherwise each step counts the current entry and moves 44 bytes on,
                        // stopping at the marker. With three entries and a marker, count goes 1,
                        // 2, then 3 on reaching the marker, and the loop stops; the count never
                        // passes 256.
                        if (*(int*)this.table != (int)PtParamTableType.PtIoEndOfTable)
                        {
                            byte* entry = (byte*)this.table;
                            while (count < 256)
                            {
                                ++count;
                                entry += 44;
                                if (*(int*)entry == (int)PtParamTableType.PtIoEndOfTable)
                                    break;
                            }
                        }
                        // Count and name are set only when a table address was found.
                        this.maxTableEntries = count;
                        this.currentName = name;
                    }
                }
                // The ANSI copy of the name is freed whether or not a table was found.
                Marshal.FreeHGlobal(hglobalAnsi);
            }
            return true;
        }
        /// <summary>
        /// Pushes the buffer back to the engine under currentName, passing 1 for riseEvent true and
        /// setDataFlag as an int.
        /// </summary>
        public virtual unsafe void Update([MarshalAs(UnmanagedType.U1)] bool riseEvent, PtRcDataSetFlag setDataFlag)
        {
            if (this.runControl != null)
            {
                IntPtr hglobalAnsi = Marshal.StringToHGlobalAnsi(this.currentName);
                sbyte* ansiName = (sbyte*)hglobalAnsi.ToPointer();
                // The item's data size is asked for again; when it exceeds the buffer, the buffer
                // is freed and nothing is sent.
                int dataSize = PtRcNative.PtRc_GetParamTable(this.runControl, ansiName);
                if (dataSize > this.sizeCurrentData)
                {
                    if (this.currentData != null)
                        PtRcNative.PtRc_Free(this.currentData);
                    this.sizeCurrentData = 0;
                    this.currentData = null;
                }
                if (this.currentData != null)
                    PtRcNative.PtRc_SetParamData(this.runControl, ansiName, this.currentData, (uint)dataSize, riseEvent ? 1 : 0, (int)setDataFlag);
                Marshal.FreeHGlobal(hglobalAnsi);
            }
        }
        public virtual unsafe void FreeLibraries()
        {
            // Frees only the run control and the table it owned. The data buffer remains until
            // Dispose, and Update and SelectItem do nothing while runControl is null.
            if (this.runControl != null)
            {
                PtRcNative.PtRc_DeleteLibraries(this.runControl);
                PtRcNative.Delete(this.runControl);
            }
            this.runControl = null;
            this.table = null;
            this.maxTableEntries = 0;
        }

        /// <summary>
        /// Number of entries found by the last SelectItem; it is 0 before any selection, after a
        /// selection that found no table, and after FreeLibraries or Dispose.
        /// </summary>
        public virtual int MaxTableItems
        {
            get
            {
                return this.maxTableEntries;
            }
        }

        /// <summary>
        /// Decodes one entry by the layout noted on table. An invalid index or a missing table
        /// gives an info with type CT_NONE and the other fields at their defaults.
        /// </summary>
        public virtual unsafe PtParamScreenInfo GetScreenInfo(int tableIndex)
        {
            PtParamScreenInfo paramScreenInfo = new PtParamScreenInfo();
            paramScreenInfo.type = PtParamTableType.CT_NONE;
            if (this.table != null && tableIndex >= 0 && tableIndex < this.maxTableEntries)
            {
                byte* entry = (byte*)this.table + tableIndex * 44;
                paramScreenInfo.type = (PtParamTableType)(*(int*)entry);
                paramScreenInfo.numberID = *(int*)(entry + 4);
                paramScreenInfo.posX = *(int*)(entry + 8);
                paramScreenInfo.posY = *(int*)(entry + 12);
                paramScreenInfo.sizX = *(int*)(entry + 16);
                paramScreenInfo.sizY = *(int*)(entry + 20);
                // Text fields are stored as 32-bit pointers to null-terminated ANSI strings, and a
                // zero pointer reads as an empty string.
                uint labelPtr = (uint)(*(int*)(entry + 24));
                paramScreenInfo.Label = labelPtr == 0U ? "" : new string((sbyte*)labelPtr);
                uint listPtr = (uint)(*(int*)(entry + 36));
                paramScreenInfo.stringList = listPtr == 0U ? "" : new string((sbyte*)listPtr);
                uint dependPtr = (uint)(*(int*)(entry + 40));
                paramScreenInfo.dependString = dependPtr == 0U ? "" : new string((sbyte*)dependPtr);
            }
            return paramScreenInfo;
        }
        /// <summary>
        /// Each setter and getter checks, in turn, the index, the table, the field size for its
        /// type, the buffer, and that offset plus field size fits in the buffer. If any check
        /// fails, a setter writes nothing and a getter returns 0 or an empty string.
        /// </summary>
        public virtual unsafe void SetValueInt(int tableIndex, int value)
        {
            if (tableIndex < 0 || tableIndex >= this.maxTableEntries)
                return;
            if (this.table == null)
                return;
            byte* entry = (byte*)this.table + tableIndex * 44;
            int fieldSize = *(int*)(entry + 32);
            // An int needs a field of at least 4 bytes.
            if (fieldSize < 4)
                return;
            if (this.currentData == null)
                return;
            int offset = *(int*)(entry + 28);
            if (offset + fieldSize > this.sizeCurrentData)
                return;
            *(int*)(this.currentData + offset) = value;
        }
        public virtual unsafe void SetValueUInt(int tableIndex, uint value)
        {
            if (tableIndex < 0 || tableIndex >= this.maxTableEntries)
                return;
            if (this.table == null)
                return;
            byte* entry = (byte*)this.table + tableIndex * 44;
            int fieldSize = *(int*)(entry + 32);
            if (fieldSize < 4)
                return;
            if (this.currentData == null)
                return;
            int offset = *(int*)(entry + 28);
            if (offset + fieldSize > this.sizeCurrentData)
                return;
            *(int*)(this.currentData + offset) = (int)value;
        }
        public virtual unsafe void SetValueDouble(int tableIndex, double value)
        {
            if (tableIndex < 0 || tableIndex >= this.maxTableEntries)
                return;
            if (this.table == null)
                return;
            byte* entry = (byte*)this.table + tableIndex * 44;
            int fieldSize = *(int*)(entry + 32);
            // A double needs a field of at least 8 bytes.
            if (fieldSize < 8)
                return;
            if (this.currentData == null)
                return;
            int offset = *(int*)(entry + 28);
            if (offset + fieldSize > this.sizeCurrentData)
                return;
            *(double*)(this.currentData + offset) = value;
        }
        public virtual unsafe void SetValueString(int tableIndex, string value)
        {
            IntPtr hglobalAnsi = Marshal.StringToHGlobalAnsi(value);
            sbyte* ansiValue = (sbyte*)hglobalAnsi.ToPointer();
            // The length counts ANSI bytes, without the terminator.
            int valueLength = PtRcNative.lstrlenA(ansiValue);
            if (tableIndex >= 0 && tableIndex < this.maxTableEntries)
            {
                if (this.table != null)
                {
                    byte* entry = (byte*)this.table + tableIndex * 44;
                    int fieldSize = *(int*)(entry + 32);
                    // The test is strictly greater so the terminator fits: a 5-byte field takes at
                    // most 4 characters, and a longer value leaves the field unchanged.
                    if (fieldSize > valueLength)
                    {
                        if (this.currentData != null)
                        {
                            int offset = *(int*)(entry + 28);
                            if (offset + fieldSize <= this.sizeCurrentData)
                                PtRcNative.strcpy_s((sbyte*)(this.currentData + offset), (uint)fieldSize, ansiValue);
                        }
                    }
                }
            }
            // The ANSI copy is freed on every path, including when nothing was written.
            Marshal.FreeHGlobal(hglobalAnsi);
        }

        public virtual unsafe int GetValueInt(int tableIndex)
        {
            int result = 0;
            if (tableIndex >= 0 && tableIndex < this.maxTableEntries)
            {
                if (this.table != null)
                {
                    byte* entry = (byte*)this.table + tableIndex * 44;
                    int fieldSize = *(int*)(entry + 32);
                    if (fieldSize >= 4)
                    {
                        if (this.currentData != null)
                        {
                            int offset = *(int*)(entry + 28);
                            if (offset + fieldSize <= this.sizeCurrentData)
                                result = *(int*)(this.currentData + offset);
                        }
                    }
                }
            }
            return result;
        }
        public virtual unsafe uint GetValueUInt(int tableIndex)
        {
            uint result = 0;
            if (tableIndex >= 0 && tableIndex < this.maxTableEntries)
            {
                if (this.table != null)
                {
                    byte* entry = (byte*)this.table + tableIndex * 44;
                    int fieldSize = *(int*)(entry + 32);
                    if (fieldSize >= 4)
                    {
                        if (this.currentData != null)
                        {
                            int offset = *(int*)(entry + 28);
                            if (offset + fieldSize <= this.sizeCurrentData)
                                result = (uint)(*(int*)(this.currentData + offset));
                        }
                    }
                }
            }
            return result;
        }
        public virtual unsafe double GetValueDouble(int tableIndex)
        {
            double result = 0.0;
            if (tableIndex >= 0 && tableIndex < this.maxTableEntries)
            {
                if (this.table != null)
                {
                    byte* entry = (byte*)this.table + tableIndex * 44;
                    int fieldSize = *(int*)(entry + 32);
                    if (fieldSize >= 8)
                    {
                        if (this.currentData != null)
                        {
                            int offset = *(int*)(entry + 28);
                            if (offset + fieldSize <= this.sizeCurrentData)
                                result = *(double*)(this.currentData + offset);
                        }
                    }
                }
            }
            return result;
        }
        public virtual unsafe string GetValueString(int tableIndex)
        {
            string str = "";
            if (tableIndex >= 0 && tableIndex < this.maxTableEntries)
            {
                if (this.table != null)
                {
                    byte* entry = (byte*)this.table + tableIndex * 44;
                    int fieldSize = *(int*)(entry + 32);
                    if (fieldSize > 0)
                    {
                        if (this.currentData != null)
                        {
                            int offset = *(int*)(entry + 28);
                            if (offset + fieldSize <= this.sizeCurrentData)
                                str = new string((sbyte*)(this.currentData + offset));
                        }
                    }
                }
            }
            return str;
        }
        // ================================================= protected
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Native memory is released only when this is called with disposing true.
            if (disposing)
            {
                this._ClearParamCtrlAccess();
            }
        }
        public void Dispose()
        {
            this.Dispose(true);
            // Finalization is suppressed because the native resources have already been released.
            GC.SuppressFinalize(this);
        }
    }
}
