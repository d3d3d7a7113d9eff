/*
 * Wraps a native parameter-control object and copies screen-layout entries from a native table
 * into managed PtParamScreenInfo values. Both constructors get the native object from Module1 and
 * start with no table and a zero entry count. Until table is non-null and maxTableEntries covers
 * the index, GetScreenInfo returns CT_NONE. Each entry is read as 32-bit words at fixed positions,
 * and three of those words are ANSI string pointers copied into managed strings.
 */
using System;
using System.Runtime.InteropServices;

namespace ParamAccess
{
    public partial class PtParamControl : IControlTableAccess, IDisposable
    {
        private unsafe IPtParamControl* pControl;
        private int maxTableEntries;
        private int currentFileIndex;
        private unsafe PtControlTableEntry* table;

        public unsafe PtParamControl(PtIniFileType type)
        {
            pControl = (IPtParamControl *) Module1.CreatePtParamControl((int)type);
            maxTableEntries = 0;
            currentFileIndex = 0;
            table = null;
        }

        public unsafe PtParamControl(string folder, int openLibrary)
        {
            // The folder is copied to an unmanaged ANSI buffer, which is freed as soon as the
            // creation call returns, so the buffer exists only for that call.
            IntPtr unmanagedPointer = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(folder);
            pControl = (IPtParamControl*)Module1.CreatePtParamControl((sbyte*)unmanagedPointer.ToPointer(), openLibrary);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(unmanagedPointer);
            maxTableEntries = 0;
            currentFileIndex = 0;
            table = null;
        }

        public int CurrentFileIndex => currentFileIndex;

        public virtual int MaxTableItems => maxTableEntries;

        public virtual unsafe PtParamScreenInfo GetScreenInfo(int tableIndex)
        {
            PtParamScreenInfo info = new PtParamScreenInfo();
            info.type = PtParamTableType.CT_NONE;
            // With no table or an out-of-range index, the returned info keeps type CT_NONE and
            // every other field at its default.
            if (table != null)
            {
                if (tableIndex >= 0 && tableIndex < maxTableEntries)
                {
                    // Each native table entry occupies 44 bytes.
                    var p = tableIndex * 44;
                    info.type = (PtParamTableType)((int*)((byte*)table + p))[0];
                    info.numberID = ((int*)((byte*)table + p))[1];
                    info.posX = ((int*)((byte*)table + p))[2];
                    info.posY = ((int*)((byte*)table + p))[3];
                    info.sizX = ((int*)((byte*)table + p))[4];
                    info.sizY = ((int*)((byte*)table + p))[5];
                    var clabel = (uint)((int*)((byte*)table + p))[6];
                    // A zero pointer gives an empty string rather than null, so Label is never
                    // null for an in-range entry.
                    if (clabel != 0)
                    {
                        info.Label = Marshal.PtrToStringAnsi((IntPtr)clabel);
                    }
                    else
                    {
                        info.Label = "";
                    }
                    // Words 7 and 8 are not read; word 9 holds the string-list pointer and word 10
                    // the dependency-string pointer.
                    var cslist = (uint)((int*)((byte*)table + p))[9];
                    if (cslist != 0)
                    {
                        info.stringList = Marshal.PtrToStringAnsi((IntPtr)cslist);
                    }
                    else
                    {
                        info.stringList = "";
                    }
                    var cdep = (uint)((int*)((byte*)table + p))[10];
                    if (cdep != 0)
                    {
                        info.dependString = Marshal.PtrToStringAnsi((IntPtr)cdep);
                    }
                    else
                    {
                        info.dependString = "";
                    }
                }
            }
            return info;
        }

        /// <summary>
        /// Returns an empty string for any arguments unless a derived class overrides it.
        /// </summary>
        public virtual string TermToInfo(string term, int parse, int indexCount, int drawData) { return ""; }

        protected virtual void Dispose(bool disposing)
        {
            // ReleaseControl runs only on the explicit Dispose() path, not during finalization.
            if (disposing)
                ReleaseControl();
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
