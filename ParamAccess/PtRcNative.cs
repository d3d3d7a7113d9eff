using System;
using System.Runtime.InteropServices;

namespace ParamAccess
{
    /// <summary>
    /// The engine calls behind PtRcParamControl: the item contents of the run control in
    /// PtRunControl.dll, and the memory and string helpers, which need no Windows DLL.
    /// </summary>
    internal static unsafe class PtRcNative
    {
        /// <summary>Attaches to the shared run control, taking one reference on it.</summary>
        [DllImport("PtRunControl.dll", EntryPoint = "_ICreateRunControl")]
        internal static extern RUN_CONTROL* PtRc_AttachRunControl();

        /// <summary>Lets go of the reference taken by PtRc_AttachRunControl.</summary>
        [DllImport("PtRunControl.dll", EntryPoint = "ReleaseRunControl")]
        internal static extern void Delete(void* runControl);

        [DllImport("PtRunControl.dll")]
        internal static extern void PtRc_DeleteLibraries(RUN_CONTROL* runControl);

        /// <summary>The size in bytes of the item's data, 0 for an unknown item.</summary>
        [DllImport("PtRunControl.dll", EntryPoint = "GetContentSizeOfItem")]
        internal static extern int PtRc_GetParamTable(RUN_CONTROL* runControl, sbyte* name);

        [DllImport("PtRunControl.dll", EntryPoint = "GetParameterTable")]
        internal static extern PtControlTableEntry* PtRc_GetTableAddress(RUN_CONTROL* runControl, sbyte* name);

        [DllImport("PtRunControl.dll", EntryPoint = "GetContentOfItem")]
        internal static extern int PtRc_GetParamData(RUN_CONTROL* runControl, sbyte* name, void* data, uint size);

        [DllImport("PtRunControl.dll", EntryPoint = "SetContentOfItem")]
        internal static extern int PtRc_SetParamData(RUN_CONTROL* runControl, sbyte* name, void* data, uint size, int riseEvent, int setDataFlag);

        [DllImport("PtRunControl.dll")]
        internal static extern void TermToInfo(RUN_CONTROL* runControl, sbyte* term, int parse, sbyte* buffer, int size, int indexCount, int drawData);

        /// <summary>A zero-filled block that PtRc_Free releases.</summary>
        internal static void* PtRc_Calloc(uint size)
        {
            byte* block = (byte*)Marshal.AllocHGlobal((int)size);
            for (uint i = 0; i < size; i++)
                block[i] = 0;
            return block;
        }

        internal static void PtRc_Free(void* block)
        {
            Marshal.FreeHGlobal((IntPtr)block);
        }

        internal static int lstrlenA(sbyte* text)
        {
            int length = 0;
            while (text[length] != 0)
                length++;
            return length;
        }

        /// <summary>Copies src with its terminating NUL when it fits in size bytes, else leaves an empty string.</summary>
        internal static void strcpy_s(sbyte* dst, uint size, sbyte* src)
        {
            int length = lstrlenA(src);
            if (length >= size)
                length = 0;
            for (int i = 0; i < length; i++)
                dst[i] = src[i];
            dst[length] = 0;
        }
    }

    /// <summary>
    /// The engine's settings controls behind PtParamControl (IPtParamControl), in PtRunControl.dll.
    /// </summary>
    public static unsafe class Module1
    {
        [DllImport("PtRunControl.dll", EntryPoint = "PtPc_CreateByType")]
        public static extern void* CreatePtParamControl(int iniFileType);

        [DllImport("PtRunControl.dll", EntryPoint = "PtPc_CreateByFolder")]
        public static extern void* CreatePtParamControl(sbyte* folder, int openLibrary);

        /// <summary>Selects a table by name: its entries and, in count, their number; null for an unknown name.</summary>
        [DllImport("PtRunControl.dll", EntryPoint = "PtPc_SelectItem")]
        internal static extern PtControlTableEntry* SelectItem(IPtParamControl* control, sbyte* name, int* count);

        [DllImport("PtRunControl.dll", EntryPoint = "PtPc_GetValueInt")]
        internal static extern int GetValueInt(IPtParamControl* control, int tableIndex);

        [DllImport("PtRunControl.dll", EntryPoint = "PtPc_GetValueDouble")]
        internal static extern double GetValueDouble(IPtParamControl* control, int tableIndex);

        [DllImport("PtRunControl.dll", EntryPoint = "PtPc_GetValueString")]
        internal static extern sbyte* GetValueString(IPtParamControl* control, int tableIndex);

        [DllImport("PtRunControl.dll", EntryPoint = "PtPc_SetValueInt")]
        internal static extern void SetValueInt(IPtParamControl* control, int tableIndex, int value);

        [DllImport("PtRunControl.dll", EntryPoint = "PtPc_SetValueDouble")]
        internal static extern void SetValueDouble(IPtParamControl* control, int tableIndex, double value);

        [DllImport("PtRunControl.dll", EntryPoint = "PtPc_SetValueString")]
        internal static extern void SetValueString(IPtParamControl* control, int tableIndex, sbyte* value);

        /// <summary>Commits the values set since SelectItem.</summary>
        [DllImport("PtRunControl.dll", EntryPoint = "PtPc_Update")]
        internal static extern void Update(IPtParamControl* control, int riseEvent, int setDataFlag);

        [DllImport("PtRunControl.dll", EntryPoint = "PtPc_Release")]
        internal static extern void Release(IPtParamControl* control);
    }
}
