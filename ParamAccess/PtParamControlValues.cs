/*
 * Carries table selection, value reads and writes, and the final commit between managed callers
 * and the engine's settings control held in pControl. SelectItem comes first and sets table and
 * maxTableEntries, and Update writes the set values back. While pControl is null, reads give 0,
 * 0.0 or "" and writes do nothing.
 */
using System;
using System.Runtime.InteropServices;

namespace ParamAccess
{
    /// <summary>
    /// The half of PtParamControl that selects a settings table and reads and writes its values
    /// through the engine's settings control.
    /// </summary>
    public partial class PtParamControl
    {
        /// <summary>
        /// The name crosses as an ANSI copy that is freed after the call. Without a control, count
        /// stays 0, so maxTableEntries becomes 0 and false is returned.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool SelectItem(string name)
        {
            int count = 0;
            IntPtr ansiName = Marshal.StringToHGlobalAnsi(name);
            table = pControl != null ? Module1.SelectItem(pControl, (sbyte*)ansiName, &count) : null;
            Marshal.FreeHGlobal(ansiName);
            maxTableEntries = count;
            return table != null;
        }

        public virtual unsafe int GetValueInt(int tableIndex)
        {
            return pControl != null ? Module1.GetValueInt(pControl, tableIndex) : 0;
        }

        public virtual uint GetValueUInt(int tableIndex)
        {
            // Reinterprets the bits, so -1 reads as 4294967295.
            return (uint)GetValueInt(tableIndex);
        }

        public virtual unsafe double GetValueDouble(int tableIndex)
        {
            return pControl != null ? Module1.GetValueDouble(pControl, tableIndex) : 0.0;
        }

        public virtual unsafe string GetValueString(int tableIndex)
        {
            // Copies the native ANSI text up to its NUL into a managed string.
            return pControl != null ? new string(Module1.GetValueString(pControl, tableIndex)) : "";
        }

        public virtual unsafe void SetValueInt(int tableIndex, int value)
        {
            if (pControl != null)
                Module1.SetValueInt(pControl, tableIndex, value);
        }

        public virtual void SetValueUInt(int tableIndex, uint value)
        {
            // Keeps the bits, so 4294967295 is sent as -1, which matches GetValueUInt.
            SetValueInt(tableIndex, (int)value);
        }

        public virtual unsafe void SetValueDouble(int tableIndex, double value)
        {
            if (pControl != null)
                Module1.SetValueDouble(pControl, tableIndex, value);
        }

        public virtual unsafe void SetValueString(int tableIndex, string value)
        {
            IntPtr ansiValue = Marshal.StringToHGlobalAnsi(value);
            if (pControl != null)
                Module1.SetValueString(pControl, tableIndex, (sbyte*)ansiValue);
            Marshal.FreeHGlobal(ansiValue);
        }

        public virtual unsafe void Update([MarshalAs(UnmanagedType.U1)] bool riseEvent, PtRcDataSetFlag setDataFlag)
        {
            if (pControl != null)
                Module1.Update(pControl, riseEvent ? 1 : 0, (int)setDataFlag);
        }

        /// <summary>Releases the settings control; the table is gone with it.</summary>
        public unsafe void ReleaseControl()
        {
            if (pControl != null)
                Module1.Release(pControl);
            // Clearing all three fields returns the object to the no-control state, so a second
            // call releases nothing.
            pControl = null;
            table = null;
            maxTableEntries = 0;
        }
    }
}
