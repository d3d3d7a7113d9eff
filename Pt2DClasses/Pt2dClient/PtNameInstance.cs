using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Pt2dClient
{
    /// <summary>
    /// Declaration class of PtNameList, which had a class PtNameElement as Memberas and 
    /// which processed it further concerning function
    /// </summary>
    public class PtNameInstance : PtNameList, IDisposable
    {
        private IntPtr HandlePtNameList = IntPtr.Zero;
        private IntPtr HandlePtNameElement = IntPtr.Zero;

        [DllImport("PtRunControl.dll")]
        private static extern void DuplicateNameElement(IntPtr HandlePtNameElement);
        [DllImport("PtRunControl.dll")]
        private static extern void ReleaseNameElement(IntPtr HandlePtNameElement);

        [DllImport("PtRunControl.dll")]
        private static extern IntPtr Previous(IntPtr HandlePtNameElement);
        [DllImport("PtRunControl.dll")]
        private static extern IntPtr Next(IntPtr HandlePtNameElement);
        [DllImport("PtRunControl.dll")]
        private static extern IntPtr GetName(IntPtr HandlePtNameElement);
        [DllImport("PtRunControl.dll")]
        private static extern void SetString(IntPtr HandlePtNameElement, IntPtr str);
        [DllImport("PtRunControl.dll")]
        private static extern IntPtr GetString(IntPtr HandlePtNameElement);
        [DllImport("PtRunControl.dll")]
        private static extern void SetComment(IntPtr HandlePtNameElement, IntPtr com);
        [DllImport("PtRunControl.dll")]
        private static extern IntPtr GetComment(IntPtr HandlePtNameElement);
        [DllImport("PtRunControl.dll")]
        private static extern int GetParam(IntPtr HandlePtNameElement, int index);
        [DllImport("PtRunControl.dll")]
        private static extern void SetParam(IntPtr HandlePtNameElement, int val, int index);
        [DllImport("PtRunControl.dll")]
        private static extern int GetAttr(IntPtr HandlePtNameElement);
        [DllImport("PtRunControl.dll")]
        private static extern void SetAttr(IntPtr HandlePtNameElement, int val);
        [DllImport("PtRunControl.dll")]
        private static extern double GetUserVal1(IntPtr HandlePtNameElement);
        [DllImport("PtRunControl.dll")]
        private static extern void SetUserVal1(IntPtr HandlePtNameElement, double val);
        [DllImport("PtRunControl.dll")]
        private static extern double GetUserVal2(IntPtr HandlePtNameElement);
        [DllImport("PtRunControl.dll")]
        private static extern void SetUserVal2(IntPtr HandlePtNameElement, double val);
        [DllImport("PtRunControl.dll")]
        private static extern IntPtr GetRawData(IntPtr HandlePtNameElement);
        [DllImport("PtRunControl.dll")]
        private static extern void SetRawData(IntPtr HandlePtNameElement, IntPtr data);

        [DllImport("PtRunControl.dll")]
        private static extern void DuplicateNameList(IntPtr HandlePtNameList);
        [DllImport("PtRunControl.dll")]
        private static extern void ReleaseNameList(IntPtr HandlePtNameList);

        [DllImport("PtRunControl.dll")]
        private static extern IntPtr Add(IntPtr HandlePtNameList, IntPtr ne, IntPtr _positionElement);
        [DllImport("PtRunControl.dll")]
        private static extern IntPtr Subtract(IntPtr HandlePtNameList, IntPtr ne);
        [DllImport("PtRunControl.dll")]
        private static extern IntPtr First(IntPtr HandlePtNameList);
        [DllImport("PtRunControl.dll")]
        private static extern IntPtr Last(IntPtr HandlePtNameList);
        [DllImport("PtRunControl.dll")]
        private static extern IntPtr Get(IntPtr HandlePtNameList, uint index);
        [DllImport("PtRunControl.dll")]
        private static extern void SetCurrent(IntPtr HandlePtNameList, IntPtr ne);
        [DllImport("PtRunControl.dll")]
        private static extern IntPtr Current(IntPtr HandlePtNameList);
        [DllImport("PtRunControl.dll")]
        private static extern int Count(IntPtr HandlePtNameList);
        [DllImport("PtRunControl.dll")]
        private static extern void Destroy(IntPtr HandlePtNameList);
        [DllImport("PtRunControl.dll")]
        private static extern void SetTyp(IntPtr HandlePtNameList, PT_NAME_TYP _typ);
        [DllImport("PtRunControl.dll")]
        private static extern PT_NAME_TYP GetTyp(IntPtr HandlePtNameList);
        [DllImport("PtRunControl.dll")]
        private static extern IntPtr CreateNewNameElement(IntPtr HandlePtNameList, IntPtr name);
        [DllImport("PtRunControl.dll")]
        private static extern IntPtr CreatePtNameList();

        private bool disposed = false;

        public PtNameInstance()
        {
            // The handle from CreatePtNameList is stored without a DuplicateNameList call. The
            // other constructors take an extra reference on the handle they are given. Dispose
            // releases the list the same way in every case.
            HandlePtNameList = CreatePtNameList();
            HandlePtNameElement = IntPtr.Zero;
        }
        public PtNameInstance(IntPtr HandleToList)
        {
            // A zero handle is accepted. It gives an instance on which every list call is skipped
            // and every getter returns its default.
            HandlePtNameList = HandleToList;
            if (HandlePtNameList != IntPtr.Zero)
                DuplicateNameList(HandlePtNameList);
            HandlePtNameElement = IntPtr.Zero;
        }
        public PtNameInstance(IntPtr HandleToList, IntPtr HandleToElement)
        {
            HandlePtNameList = HandleToList;
            if (HandlePtNameList != IntPtr.Zero)
                DuplicateNameList(HandlePtNameList);
            HandlePtNameElement = HandleToElement;
            if (HandlePtNameElement != IntPtr.Zero)
                DuplicateNameElement(HandlePtNameElement);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The finalizer and Dispose() both release the native references. The disposing argument
        /// is not consulted because both handles are plain IntPtr values. The disposed flag turns a
        /// second call into a no-op.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (HandlePtNameList != IntPtr.Zero)
                    ReleaseNameList(HandlePtNameList);
                HandlePtNameList = IntPtr.Zero;

                if (HandlePtNameElement != IntPtr.Zero)
                    ReleaseNameElement(HandlePtNameElement);
                HandlePtNameElement = IntPtr.Zero;

                this.disposed = true;
            }
        }
        ~PtNameInstance()
        {
            Dispose(false);
        }

        public void Add(string name)
        {
            if (HandlePtNameList != IntPtr.Zero)
            {
                // StringToHGlobalAnsi copies the name into unmanaged memory that is freed as soon
                // as CreateNewNameElement returns. The runtime has to copy the text if it keeps
                // it. Characters with no mapping in the ANSI code page are replaced during
                // conversion.
                IntPtr NamePtr = Marshal.StringToHGlobalAnsi(name);
                IntPtr newElement = CreateNewNameElement(HandlePtNameList, NamePtr);
                Marshal.FreeHGlobal(NamePtr);
                // If the element cannot be created, the current element is left as it was.
                if (newElement != IntPtr.Zero)
                {
                    if (HandlePtNameElement != IntPtr.Zero)
                        ReleaseNameElement(HandlePtNameElement);
                    // A zero position element is passed. The inserted element, as returned by the
                    // list, becomes current for this instance.
                    HandlePtNameElement = Add(HandlePtNameList, newElement, IntPtr.Zero);
                    if (HandlePtNameElement != IntPtr.Zero)
                        DuplicateNameElement(HandlePtNameElement);
                }
            }
        }
        public void Add(string name, string before)
        {
            if (HandlePtNameList != IntPtr.Zero)
            {
                IntPtr NameElement = IntPtr.Zero;
                IntPtr beforeElement = IntPtr.Zero;

                NameElement = First(HandlePtNameList);
                // The walk does not stop early, so with duplicate names the last match becomes the
                // insert position. When no name matches, beforeElement stays zero, which makes the
                // same Add call as Add(name).
                while (NameElement != IntPtr.Zero)
                {
                    if (Marshal.PtrToStringAnsi(GetName(NameElement)) == before)
                        beforeElement = NameElement;
                    NameElement = Next(NameElement);
                }

                IntPtr NamePtr = Marshal.StringToHGlobalAnsi(name);
                IntPtr newElement = CreateNewNameElement(HandlePtNameList, NamePtr);
                Marshal.FreeHGlobal(NamePtr);
                if (newElement != IntPtr.Zero)
                {
                    if (HandlePtNameElement != IntPtr.Zero)
                        ReleaseNameElement(HandlePtNameElement);
                    HandlePtNameElement = Add(HandlePtNameList, newElement, beforeElement);
                    if (HandlePtNameElement != IntPtr.Zero)
                        DuplicateNameElement(HandlePtNameElement);
                }
            }
        }
        public void Subtract(string name)
        {
            if (HandlePtNameList != IntPtr.Zero)
            {
                IntPtr NameElement = IntPtr.Zero;
                IntPtr toDelete = IntPtr.Zero;

                NameElement = First(HandlePtNameList);
                // As in Add with a position, the last element with this name is the one removed.
                // Names are compared with ordinal, case-sensitive string equality after ANSI
                // conversion.
                while (NameElement != IntPtr.Zero)
                {
                    if (Marshal.PtrToStringAnsi(GetName(NameElement)) == name)
                        toDelete = NameElement;
                    NameElement = Next(NameElement);
                }
                if (toDelete != IntPtr.Zero)
                {
                    if (HandlePtNameElement != IntPtr.Zero)
                        ReleaseNameElement(HandlePtNameElement);
                    // The element returned by the list's Subtract becomes current and gets its own
                    // reference. toDelete is passed to the list here and released only afterwards.
                    HandlePtNameElement = Subtract(HandlePtNameList, toDelete);
                    if (HandlePtNameElement != IntPtr.Zero)
                        DuplicateNameElement(HandlePtNameElement);
                    ReleaseNameElement(toDelete);
                }
            }
        }
        public bool First()
        {
            if (HandlePtNameList != IntPtr.Zero)
            {
                // This order is used by every move: release the old element, fetch, then duplicate
                // the new one. It keeps exactly one reference on whichever element is current. A
                // zero result, as for an empty list, holds none.
                if (HandlePtNameElement != IntPtr.Zero)
                    ReleaseNameElement(HandlePtNameElement);
                HandlePtNameElement = First(HandlePtNameList);
                if (HandlePtNameElement != IntPtr.Zero)
                    DuplicateNameElement(HandlePtNameElement);
            }
            else
            {
                if (HandlePtNameElement != IntPtr.Zero)
                    ReleaseNameElement(HandlePtNameElement);
                HandlePtNameElement = IntPtr.Zero;
            }
            if (HandlePtNameElement == IntPtr.Zero)
                return false;
            return true;
        }
        /// <summary>
        /// Hand PtNameElement to last element in PtNameList
        /// </summary>
        /// <returns>false, if PtNameList is empty</returns>
        public bool Last()
        {
            if (HandlePtNameList != IntPtr.Zero)
            {
                if (HandlePtNameElement != IntPtr.Zero)
                    ReleaseNameElement(HandlePtNameElement);
                HandlePtNameElement = Last(HandlePtNameList);
                if (HandlePtNameElement != IntPtr.Zero)
                    DuplicateNameElement(HandlePtNameElement);
            }
            else
            {
                if (HandlePtNameElement != IntPtr.Zero)
                    ReleaseNameElement(HandlePtNameElement);
                HandlePtNameElement = IntPtr.Zero;
            }
            if (HandlePtNameElement == IntPtr.Zero)
                return false;
            return true;
        }
        /// <summary>
        /// Hand PtNameElement to previous element from actual element in PtNameList
        /// </summary>
        /// <returns>false, if PtNameList is empty or current element is the first
        /// element in the list</returns>
        public bool Previous()
        {
            if ((HandlePtNameList != IntPtr.Zero) && (HandlePtNameElement != IntPtr.Zero))
            {
                IntPtr oldElement = HandlePtNameElement;
                // Before the first element the current handle becomes zero. From then on only
                // First, Last, Index or Current set a position again. The old element is
                // released only after the runtime has used it.
                HandlePtNameElement = Previous(oldElement);
                if (HandlePtNameElement != IntPtr.Zero)
                    DuplicateNameElement(HandlePtNameElement);
                if (oldElement != IntPtr.Zero)
                    ReleaseNameElement(oldElement);
            }
            else
            {
                if (HandlePtNameElement != IntPtr.Zero)
                    ReleaseNameElement(HandlePtNameElement);
                HandlePtNameElement = IntPtr.Zero;
            }
            if (HandlePtNameElement == IntPtr.Zero)
                return false;
            return true;
        }
        /// <summary>
        /// Hand PtNameElement to next element from actual element in PtNameList
        /// </summary>
        /// <returns>false, if PtNameList is empty or current element is the last
        /// element in the list</returns>
        public bool Next()
        {
            if ((HandlePtNameList != IntPtr.Zero) && (HandlePtNameElement != IntPtr.Zero))
            {
                IntPtr oldElement = HandlePtNameElement;
                // Past the last element the current handle becomes zero. After that, Next and
                // Previous both return false, and only First, Last, Index or Current can set a
                // position again. The old element is released only after the runtime has used it.
                HandlePtNameElement = Next(oldElement);
                if (HandlePtNameElement != IntPtr.Zero)
                    DuplicateNameElement(HandlePtNameElement);
                if (oldElement != IntPtr.Zero)
                    ReleaseNameElement(oldElement);
            }
            else
            {
                if (HandlePtNameElement != IntPtr.Zero)
                    ReleaseNameElement(HandlePtNameElement);
                HandlePtNameElement = IntPtr.Zero;
            }
            if (HandlePtNameElement == IntPtr.Zero)
                return false;
            return true;
        }
        /// <summary>
        /// Hand PtNameElement to element with position index in the list
        /// </summary>
        /// <param name="index">index at position in the list, index has to be from 0 to count()-1</param>
        /// <returns>false, if PtNameList is empty or index is not in correct range</returns>
        public bool Index(uint index)
        {
            if (HandlePtNameList != IntPtr.Zero)
            {
                if (HandlePtNameElement != IntPtr.Zero)
                    ReleaseNameElement(HandlePtNameElement);
                // Range checking is left to the runtime. A zero result for an index outside the
                // list makes this return false.
                HandlePtNameElement = Get(HandlePtNameList, index);
                if (HandlePtNameElement != IntPtr.Zero)
                    DuplicateNameElement(HandlePtNameElement);
            }
            else
            {
                if (HandlePtNameElement != IntPtr.Zero)
                    ReleaseNameElement(HandlePtNameElement);
                HandlePtNameElement = IntPtr.Zero;
            }
            if (HandlePtNameElement == IntPtr.Zero)
                return false;
            return true;
        }
        /// <summary>
        /// Hand PtNameElement to element with name in the list
        /// </summary>
        /// <param name="name">Name of name element in the list</param>
        /// <returns>false, if PtNameList is empty or name is not in list</returns>
        public bool Index(string name)
        {
            // The current element is released before the search. A name that is not found
            // therefore leaves the instance without a current element, and every element accessor
            // then returns its empty default.
            if (HandlePtNameElement != IntPtr.Zero)
                ReleaseNameElement(HandlePtNameElement);
            HandlePtNameElement = IntPtr.Zero;

            if (HandlePtNameList != IntPtr.Zero)
            {
                IntPtr NameElement = First(HandlePtNameList);
                // The loop stops at the first element whose name matches, unlike Add with a
                // position and Subtract, which keep walking and use the last match. Only the match
                // is duplicated. The other handles from the walk are used without taking a
                // reference.
                while ((NameElement != IntPtr.Zero) && (HandlePtNameElement == IntPtr.Zero))
                {
                    if (Marshal.PtrToStringAnsi(GetName(NameElement)) == name)
                        HandlePtNameElement = NameElement;
                    if (HandlePtNameElement != IntPtr.Zero)
                        DuplicateNameElement(HandlePtNameElement);
                    NameElement = Next(NameElement);
                }
            }
            if (HandlePtNameElement == IntPtr.Zero)
                return false;
            return true;
        }
        /// <summary>
        /// Determine number of elements in the list
        /// </summary>
        /// <value>number of elements in list, 0 if list not exists</value>
        public int MaxIndex
        {
            get
            {
                int outInt = 0;
                if (HandlePtNameList != IntPtr.Zero)
                    outInt = Count(HandlePtNameList);
                return outInt;
            }
        }
        /// <summary>
        /// Hand PtNameElement to current element in the list
        /// </summary>
        /// <returns>false, if PtNameList is empty or not exists</returns>
        public bool Current()
        {
            if (HandlePtNameList != IntPtr.Zero)
            {
                if (HandlePtNameElement != IntPtr.Zero)
                    ReleaseNameElement(HandlePtNameElement);
                // The list keeps its own current marker, set by SetCurrent, apart from the element
                // this instance points at. This moves the instance to that marker.
                HandlePtNameElement = Current(HandlePtNameList);
                if (HandlePtNameElement != IntPtr.Zero)
                    DuplicateNameElement(HandlePtNameElement);
            }
            else
            {
                if (HandlePtNameElement != IntPtr.Zero)
                    ReleaseNameElement(HandlePtNameElement);
                HandlePtNameElement = IntPtr.Zero;
            }
            if (HandlePtNameElement == IntPtr.Zero)
                return false;
            return true;
        }
        /// <summary>
        /// Set actual element in PtNameElement as current element in thr list
        /// </summary>
        public void SetCurrent()
        {
            // Nothing happens when either handle is zero.
            if ((HandlePtNameList != IntPtr.Zero) && (HandlePtNameElement != IntPtr.Zero))
                SetCurrent(HandlePtNameList, HandlePtNameElement);
        }
        /// <summary>
        /// Destroy actual list content and PtNameElement
        /// </summary>
        public void Destroy()
        {
            // Only the list content is destroyed. HandlePtNameList is kept, so the instance still
            // refers to the same list and Dispose still releases it.
            if (HandlePtNameElement != IntPtr.Zero)
                ReleaseNameElement(HandlePtNameElement);
            HandlePtNameElement = IntPtr.Zero;
            if (HandlePtNameList != IntPtr.Zero)
                Destroy(HandlePtNameList);
        }
        /// <summary>
        /// Type of list, possible values are hallding as followed
        /// PT_NAME_TYP_NONE, PT_NAME_TYP_PATH, PT_NAME_TYP_TXTSTYLE, PT_NAME_TYP_SIMPLENR, PT_NAME_TYP_FORMAT
        /// </summary>
        public PT_NAME_TYP Typ
        {
            get
            {
                // Without a list, the type reads as PT_NAME_TYP_NONE and writes are dropped.
                if (HandlePtNameList != IntPtr.Zero)
                    return GetTyp(HandlePtNameList);
                else
                    return PT_NAME_TYP.PT_NAME_TYP_NONE;
            }
            set
            {
                if (HandlePtNameList != IntPtr.Zero)
                    SetTyp(HandlePtNameList, value);
            }
        }
        /// <summary>
        /// Current linked list
        /// </summary>
        public IntPtr ListHandle
        {
            get
            {
                // The handle is returned without taking a reference. Wrapping it with
                // PtNameInstance(IntPtr) takes a separate reference that outlives this instance.
                return HandlePtNameList;
            }
        }
        /// <summary>
        /// Name of actual PtNameElement, when actual element is empty, Name is empty
        /// </summary>
        public string Name
        {
            get
            {
                string instring = "";
                // PtrToStringAnsi returns null for a zero pointer. An element whose native name
                // pointer is zero therefore gives null, not an empty string.
                if (HandlePtNameElement != IntPtr.Zero)
                    instring = Marshal.PtrToStringAnsi(GetName(HandlePtNameElement));
                return instring;
            }
        }

        /// <summary>
        /// Text of actual PtNameElement, when actual element is empty, Text is empty
        /// </summary>
        public string Text
        {
            get
            {
                string instring = "";
                if (HandlePtNameElement != IntPtr.Zero)
                    instring = Marshal.PtrToStringAnsi(GetString(HandlePtNameElement));
                return instring;
            }
            set
            {
                if (HandlePtNameElement != IntPtr.Zero)
                {
                    // A null value passes a zero pointer to the runtime. The copy is freed right
                    // after SetString returns.
                    IntPtr namePtr = Marshal.StringToHGlobalAnsi(value);
                    SetString(HandlePtNameElement, namePtr);
                    Marshal.FreeHGlobal(namePtr);
                }
            }
        }
        /// <summary>
        /// Comment of actual PtNameElement, when actual element is empty, Comment is empty
        /// </summary>
        public string Comment
        {
            get
            {
                string instring = "";
                if (HandlePtNameElement != IntPtr.Zero)
                    instring = Marshal.PtrToStringAnsi(GetComment(HandlePtNameElement));
                return instring;
            }
            set
            {
                if (HandlePtNameElement != IntPtr.Zero)
                {
                    // A null value passes a zero pointer to the runtime. The copy is freed right
                    // after SetComment returns.
                    IntPtr namePtr = Marshal.StringToHGlobalAnsi(value);
                    SetComment(HandlePtNameElement, namePtr);
                    Marshal.FreeHGlobal(namePtr);
                }
            }
        }
        /// <summary>
        /// Get Parameter like linetype, linecolor, textsize etc. fromm ActualElement
        /// </summary>
        /// <param name="index">Identifier, which of Parameter has to be determined: index,
        /// index can have following values: PT_PARAM_TYP_LINETYPE, PT_PARAM_TYP_LINECOLOR,
        /// PT_PARAM_TYP_FILLCOLOR, PT_PARAM_TYP_COLOR, PT_PARAM_TYP_SIZE</param>
        /// <returns>parameter value, 0 if ActualElement is empty</returns>
        public int GetParam(int index)
        {
            // A return of 0 does not tell an instance without a current element apart from a
            // stored 0.
            if (HandlePtNameElement != IntPtr.Zero)
                return GetParam(HandlePtNameElement, index);
            else
                return 0;
        }
        /// <summary>
        /// Set Parameter like linetype, linecolor, textsize etc. in ActualElement
        /// </summary>
        /// <param name="val">Value, which used for setting</param>
        /// <param name="index">Identifier, which of Parameter has to be setted: index,
        /// index can have following values: PT_PARAM_TYP_LINETYPE, PT_PARAM_TYP_LINECOLOR,
        /// PT_PARAM_TYP_FILLCOLOR, PT_PARAM_TYP_COLOR, PT_PARAM_TYP_SIZE</param>
        public void SetParam(int val, int index)
        {
            if (HandlePtNameElement != IntPtr.Zero)
                SetParam(HandlePtNameElement, val, index);
        }
        /// <summary>
        /// Attribut of actual element, when actual element is empty, Attr is 0
        /// </summary>
        public int Attr
        {
            get
            {
                if (HandlePtNameElement != IntPtr.Zero)
                    return GetAttr(HandlePtNameElement);
                else
                    return 0;
            }
            set
            {
                if (HandlePtNameElement != IntPtr.Zero)
                    SetAttr(HandlePtNameElement, value);
            }
        }
        /// <summary>
        /// UserVal1 of actual element, when actual element is empty, UserVal1 is 0.0
        /// </summary>
        public double UserVal1
        {
            get
            {
                if (HandlePtNameElement != IntPtr.Zero)
                    return GetUserVal1(HandlePtNameElement);
                else
                    return 0.0;
            }
            set
            {
                if (HandlePtNameElement != IntPtr.Zero)
                    SetUserVal1(HandlePtNameElement, value);
            }
        }
        /// <summary>
        /// UserVal2 of actual element, when actual element is empty, UserVal2 is 0.0
        /// </summary>
        public double UserVal2
        {
            get
            {
                if (HandlePtNameElement != IntPtr.Zero)
                    return GetUserVal2(HandlePtNameElement);
                else
                    return 0.0;
            }
            set
            {
                if (HandlePtNameElement != IntPtr.Zero)
                    SetUserVal2(HandlePtNameElement, value);
            }
        }
        /// <summary>
        /// Handle to element RawData of actual element, when actual element is empty,
        /// NULL is delivered
        /// </summary>
        /// <returns>Handle to Rawdata</returns>
        public IntPtr GetRawData()
        {
            // The returned handle is not reference counted or released by this class.
            if (HandlePtNameElement != IntPtr.Zero)
                return GetRawData(HandlePtNameElement);
            else
                return IntPtr.Zero;
        }
        /// <summary>
        /// Write an handle to element RawData of actual element
        /// </summary>
        /// <param name="data">handle to data</param>
        public void SetRawData(IntPtr data)
        {
            if (HandlePtNameElement != IntPtr.Zero)
                SetRawData(HandlePtNameElement, data);
        }

    }

}
