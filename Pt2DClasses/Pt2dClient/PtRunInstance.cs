/*
 * Wraps a native run-control library, loaded through P/Invoke, as an object with one native handle
 * per instance. The constructor sets the project path and creates the handle. Most public methods
 * then copy their .NET strings into unmanaged ANSI memory, call the matching native export with
 * the handle, and free the copies afterwards. Most wrappers return a default or do nothing while
 * the handle is zero. A second layer of state is driven by GetMessage: blockMouseEvents, initDone
 * and lizenzType. This state gates selection, mouse forwarding, TermToInfo and single
 * measurements. SetMode reads lizenzType, which is first assigned when GetMessage sees a device
 * message, so GetMessage must have seen that message before SetMode is called.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Pt2dClient
{
  /// <summary>
  /// Each instance keeps its own native handle and reference count. Handle lifetime is driven by
  /// the constructor, DuplicateObject and ReleaseObject.
  /// </summary>
  public class PtRunInstance : PtRunControl, PtInterface
  {
    /// <summary>
    /// Starts at one after construction, goes up with each DuplicateObject and down with each
    /// ReleaseObject. When it reaches zero, ReleaseObject clears the handle, which turns every
    /// guarded wrapper into a no-op.
    /// </summary>
    private uint refCount;
    /// <summary>
    /// Zero means there is no native object to talk to. Nearly every public method checks it before
    /// calling into the library and otherwise returns its default.
    /// </summary>
    private IntPtr HandlePtRunControl = IntPtr.Zero;
    /// <summary>
    /// Item name that the three mouse wrappers pass to the library. It is only set by RcSelectItem
    /// and starts as an empty string, so mouse events are dropped until an item has been selected.
    /// </summary>
    private string selectedItem;
    /// <summary>
    /// True from construction until GetMessage sees the first device message. After that it follows
    /// application-mode messages and is set again by SetMode for any mode other than setup.
    /// </summary>
    private bool blockMouseEvents = true;
    /// <summary>
    /// Filled from the registry value named lizenzType when the first device message arrives. It
    /// stays null until then, and SetMode compares it against "TE" to pick between its two
    /// branches.
    /// </summary>
    private string lizenzType;
    /// <summary>
    /// Becomes true on the first device message and never resets. It keeps application-mode
    /// messages from touching blockMouseEvents before initialisation has happened.
    /// </summary>
    private bool initDone;

    // DllImport-Bindung von c/c++-Funktionen in der PtRunControl.dll
    [DllImport("PtRunControl.dll")]
    static extern void SetProjPath(/* const char* */ IntPtr projPath);

    /// <summary>
    /// Returns the native handle used when the constructor is asked for a single instance.
    /// </summary>
    [DllImport("PtRunControl.dll")]
    static extern IntPtr _ICreateRunControl();

    /// <summary>
    /// Returns the native handle used when the constructor is asked for a multi-instance control.
    /// </summary>
    [DllImport("PtRunControl.dll")]
    static extern IntPtr _ICreateMultiRunControl();

    /// <summary>
    /// Called by DuplicateObject alongside the managed reference count increment.
    /// </summary>
    [DllImport("PtRunControl.dll")]
    static extern void DuplicateRunControl(IntPtr HandlePtRunControl);

    /// <summary>
    /// Called by ReleaseObject on every release while the handle is still set, not only on the last
    /// one.
    /// </summary>
    [DllImport("PtRunControl.dll")]
    static extern void ReleaseRunControl(IntPtr HandlePtRunControl);

    [DllImport("PtRunControl.dll")]
    static extern PtNodeTyp GetTypOfItem(IntPtr HandlePtRunControl, /* const char* */ IntPtr name);
    
    [DllImport("PtRunControl.dll")]
    static extern int GetContentOfItem(IntPtr HandlePtRunControl, /* const char* */ IntPtr name, /* char* */ IntPtr content, UInt32 size);

    [DllImport("PtRunControl.dll")]
    static extern int SetContentOfItem(IntPtr HandlePtRunControl, /* const char* */ IntPtr name, /* char* */ IntPtr content, UInt32 size, int riseEvent, int setDataFlag);

    [DllImport("PtRunControl.dll")]
    static extern int GetContentSizeOfItem(IntPtr HandlePtRunControl, /* const char* */ IntPtr name);

    [DllImport("PtRunControl.dll")]
    static extern IntPtr GetParameterTable(IntPtr HandlePtRunControl, /* const char* */ IntPtr name);

    /// <summary>
    /// The native side writes the result text into buffer, limited to size bytes; the managed
    /// wrapper always passes a 512-byte block.
    /// </summary>
    [DllImport("PtRunControl.dll")]
    static extern void TermToInfo(IntPtr HandlePtRunControl, /* const char* */ IntPtr term, int parse, /* void* */ IntPtr buffer, int size, int indexCount, int drawData);

    [DllImport("PtRunControl.dll")]
    static extern void SetMode(IntPtr HandlePtRunControl, PtRunMode mode);

    [DllImport("PtRunControl.dll")]
    static extern void LoadMPunkt(IntPtr HandlePtRunControl, /* const char* */ IntPtr mpName);

    [DllImport("PtRunControl.dll")]
    static extern void SaveMPunkt(IntPtr HandlePtRunControl, /* const char* */ IntPtr mpName);

    [DllImport("PtRunControl.dll")]
    static extern void SingleMeasurement(IntPtr HandlePtRunControl);

    [DllImport("PtRunControl.dll")]
    static extern void Snap(IntPtr HandlePtRunControl);

    [DllImport("PtRunControl.dll")]
    static extern void SetShrink(IntPtr HandlePtRunControl, int _shrink);

    [DllImport("PtRunControl.dll")]
    static extern void StoreNext(IntPtr HandlePtRunControl);

    [DllImport("PtRunControl.dll")]
    static extern void FillSelectList(IntPtr HandlePtRunControl, IntPtr ListHandle);

    [DllImport("PtRunControl.dll")]
    static extern void Select(IntPtr HandlePtRunControl, IntPtr ListHandle, int item);

    [DllImport("PtRunControl.dll")]
    static extern void LoadFromBitmapFile(IntPtr HandlePtRunControl, /* const char* */ IntPtr name);

    [DllImport("PtRunControl.dll")]
    static extern void SaveToBitmapFile(IntPtr HandlePtRunControl, /* const char* */ IntPtr name);

    [DllImport("PtRunControl.dll")]
    static extern PtUsePicture UseStored(IntPtr HandlePtRunControl);

    [DllImport("PtRunControl.dll")]
    static extern void EvalElement(IntPtr HandlePtRunControl, /* const char* */ IntPtr name);

    [DllImport("PtRunControl.dll")]
    static extern void GetListOf(IntPtr HandlePtRunControl, PtListTyp typ, IntPtr listHandle);

    /// <summary>
    /// info_struct is caller-provided memory of size bytes that the native side fills. The managed
    /// wrapper passes both through unchanged.
    /// </summary>
    [DllImport("PtRunControl.dll")]
    static extern void GetResourceInfo(IntPtr HandlePtRunControl, PtResourceTyp typ, /* const char* */ IntPtr name, /* void* */ IntPtr info_struct, uint size);

    [DllImport("PtRunControl.dll")]
    static extern int GetResult(IntPtr HandlePtRunControl, /* const char* */ IntPtr name);
  
    [DllImport("PtRunControl.dll")]
    static extern void GetGlobalContent(IntPtr HandlePtRunControl, /* void* */ IntPtr content, uint size);

    [DllImport("PtRunControl.dll")]
    static extern void SetMpToEmpty(IntPtr HandlePtRunControl);

    [DllImport("PtRunControl.dll")]
    static extern int NewItem(IntPtr HandlePtRunControl, PtNodeTyp typ, /* const char* */ IntPtr name, /* const char* */ IntPtr before);

    [DllImport("PtRunControl.dll")]
    static extern int CutItem(IntPtr HandlePtRunControl, /* const char* */ IntPtr name, int storeInClipboard);
    
    [DllImport("PtRunControl.dll")]
    static extern int PasteItem(IntPtr HandlePtRunControl, /* const char* */ IntPtr name, /* const char* */ IntPtr before, /* const char* */ IntPtr prefix, /* const char* */ IntPtr suffix);

    [DllImport("PtRunControl.dll")]
    static extern int CopyItem(IntPtr HandlePtRunControl, /* const char* */ IntPtr name);

    [DllImport("PtRunControl.dll")]
    static extern int RenameItem(IntPtr HandlePtRunControl, /* const char* */ IntPtr name, /* const char* */ IntPtr new_name);

    [DllImport("PtRunControl.dll")]
    static extern void LearnItem(IntPtr HandlePtRunControl, /* const char* */  IntPtr name);

    [DllImport("PtRunControl.dll")]
    static extern int GetClipboardNameID(IntPtr HandlePtRunControl, IntPtr _buff, int size);

    [DllImport("PtRunControl.dll")]
    static extern void ReplaceString(IntPtr HandlePtRunControl, /* const char* */ IntPtr startItem, /* const char* */ IntPtr _old_name, /* const char* */ IntPtr _new_name);

    [DllImport("PtRunControl.dll")]
    static extern void SetLanguageCode(IntPtr HandlePtRunControl, PtLanguageCode lCode);

    [DllImport("PtRunControl.dll")]
    static extern int DefineVariable(IntPtr HandlePtRunControl, /* const char* */ IntPtr name);

    [DllImport("PtRunControl.dll")]
    static extern void EreaseVariable(IntPtr HandlePtRunControl, /* const char* */ IntPtr name);

    [DllImport("PtRunControl.dll")]
    static extern int GetVariableOwnerFlag(IntPtr HandlePtRunControl, /* const char* */ IntPtr varName);

    [DllImport("PtRunControl.dll")]
    static extern int LoadSub(IntPtr HandlePtRunControl, /* const char* */ IntPtr fname);

    [DllImport("PtRunControl.dll")]
    static extern void SaveSub(IntPtr HandlePtRunControl, /* const char* */ IntPtr fname, /* const char* */ IntPtr subr_name);

    [DllImport("PtRunControl.dll")]
    static extern void ScanIniFile(IntPtr HandlePtRunControl);

    [DllImport("PtRunControl.dll")]
    static extern void SetScreenHwnd(IntPtr HandlePtRunControl, IntPtr _hWnd);

    /// <summary>
    /// The rectangle is passed by reference, so the native side receives a pointer to the caller's
    /// struct copy.
    /// </summary>
    [DllImport("PtRunControl.dll")]
    static extern void UpdateScreen(IntPtr HandlePtRunControl, ref PtRect rect);

    /// <summary>
    /// sInfo is filled in place, and reason is passed through as given.
    /// </summary>
    [DllImport("PtRunControl.dll")]
    static extern void GetScreenInfo(IntPtr HandlePtRunControl, ref PtScreenInfo sInfo, ScreenUpdateTyp reason);


    [DllImport("PtRunControl.dll")]
    static extern void ResetDatabase(IntPtr HandlePtRunControl);

    [DllImport("PtRunControl.dll")]
    static extern void InitsDoFromMainThread(IntPtr HandlePtRunControl);

    /// <summary>
    /// Fills the caller's message struct in place. GetMessage then inspects typ and param on it.
    /// </summary>
    [DllImport("PtRunControl.dll")]
    static extern void GetMsg(IntPtr HandlePtRunControl, ref PtMessage _msg);

    /// <summary>
    /// Takes an element handle rather than the run-control handle, so it can be called regardless
    /// of this instance's state.
    /// </summary>
    [DllImport("PtRunControl.dll")]
    static extern void ReleaseNameElement(IntPtr HandlePtNameElement);
    
    /// <summary>
    /// Takes a list handle rather than the run-control handle.
    /// </summary>
    [DllImport("PtRunControl.dll")]
    static extern void ReleaseNameList(IntPtr HandlePtNameList);

    [DllImport("PtRunControl.dll")]
    static extern void GetVariable(IntPtr HandlePtRunControl, /* const char* */ IntPtr varName, ref double value);

    [DllImport("PtRunControl.dll")]
    static extern void SetVariable(IntPtr HandlePtRunControl, /* const char* */ IntPtr varName, double value);
    
    [DllImport("PtRunControl.dll")]
    static extern void GetVariableAsString(IntPtr HandlePtRunControl, /* const char* */ IntPtr varName, /* char* */ IntPtr text, int size);
    
    [DllImport("PtRunControl.dll")]
    static extern void SetVariableAsString(IntPtr HandlePtRunControl, /* const char* */ IntPtr varName, /* char* */ IntPtr text);

    [DllImport("PtRunControl.dll")]
    static extern void SelectItem(IntPtr HandlePtRunControl, /* const char* */ IntPtr varName);

    [DllImport("PtRunControl.dll")]
    static extern void MouseDown(IntPtr HandlePtRunControl, /* const char* */ IntPtr varName, int posX, int posY, int key);

    [DllImport("PtRunControl.dll")]
    static extern void MouseMove(IntPtr HandlePtRunControl, /* const char* */ IntPtr varName, int posX, int posY, int key);

    [DllImport("PtRunControl.dll")]
    static extern void MouseUp(IntPtr HandlePtRunControl, /* const char* */ IntPtr varName, int posX, int posY, int key);

    [DllImport("PtRunControl.dll")]
    static extern void SetLogFilePath(IntPtr HandlePtRunControl, /* const char* */ IntPtr varName);

    [DllImport("PtRunControl.dll")]
    static extern void DebugSetBreakpoint(IntPtr HandlePtRunControl,/* const char* */ IntPtr nameID);

    [DllImport("PtRunControl.dll")]
    static extern void DebugStart(IntPtr HandlePtRunControl);

    [DllImport("PtRunControl.dll")]
    static extern void DebugStep(IntPtr HandlePtRunControl);

    [DllImport("PtRunControl.dll")]
    static extern void DebugRun(IntPtr HandlePtRunControl);

    [DllImport("PtRunControl.dll")]
    static extern void DebugStop(IntPtr HandlePtRunControl);

    [DllImport("PtRunControl.dll")]
    static extern void DebugGetCurrentID(IntPtr HandlePtRunControl, /* char* */ IntPtr nameID, UInt32 size);

    [DllImport("PtRunControl.dll")]
    static extern void MacroStart(IntPtr HandlePtRunControl, /* const char* */ IntPtr macroFile);

    [DllImport("PtRunControl.dll")]
    static extern void MacroStop(IntPtr HandlePtRunControl);

    [DllImport("PtRunControl.dll")]
    static extern void MacroExecute(IntPtr HandlePtRunControl, /* const char* */ IntPtr macroFile);

    [DllImport("PtRunControl.dll")]
    static extern void MacroExecuteOnFiles(IntPtr HandlePtRunControl, /* const char* */ IntPtr macroFile, /* const char* */ IntPtr fileName);


    [DllImport("PtRunControl.dll")]
    static extern void SavePrivateData(IntPtr HandlePtRunControl);

    [DllImport("PtRunControl.dll")]
    static extern void RestorePrivateData(IntPtr HandlePtRunControl);

    /// <summary>
    /// These exports take no run-control handle. Their wrappers below call them without checking
    /// whether this instance has a native object.
    /// </summary>
    [DllImport("PtRunControl.dll")]
    static extern void FillToolList(IntPtr HandlePtNameList);

    [DllImport("PtRunControl.dll")]
    static extern void RunTool(IntPtr toolName, IntPtr ppName);

    /// <summary>
    /// Writes the value found for varName into str, limited to size bytes.
    /// </summary>
    [DllImport("PtRunControl.dll")]
    static extern void ReadRegistryString(IntPtr varName, IntPtr str, int size);

    [DllImport("PtRunControl.dll")]
    static extern int GetInstructionLanguage(IntPtr HandlePtRunControl);

    /// <summary>
    /// Fills a picture description whose data pointer, sizes and row increment GetCurrentPicture
    /// turns into a Bitmap.
    /// </summary>
    [DllImport("PtRunControl.dll")]
    static extern void GetCurrentPictureInfo(IntPtr HandlePtRunControl, ref InfoCurrentPicture _pictureInfo);

    /// <summary>
    /// Builds the project path as rootPath + "\Projects\" + project; for example "C:\Pt" and "Demo"
    /// become "C:\Pt\Projects\Demo". The path is handed to SetProjPath, which takes no handle,
    /// before the factory call. multiInstance selects between the two factory exports.
    /// </summary>
    public PtRunInstance(string rootPath, string project, bool multiInstance)
    {
      // A fresh object starts with a zero handle, so this branch runs during construction.
      if (HandlePtRunControl == IntPtr.Zero)
      {
        // The ANSI copy lives only for the SetProjPath call and is freed right after it returns.
        IntPtr projPath = Marshal.StringToHGlobalAnsi(rootPath + "\\Projects\\" + project);
        SetProjPath(projPath);
        Marshal.FreeHGlobal(projPath);

        if (!multiInstance)
        {
          HandlePtRunControl = _ICreateRunControl();
        }
        else
        {
          HandlePtRunControl = _ICreateMultiRunControl();
        }
      }
      // Counts this construction, so a new instance holds one reference.
      refCount++;
      this.selectedItem = "";
    }

    //Dupliziert ein PtRunControl-Objekt
    public void DuplicateObject()
    {
      // The native duplicate is only signalled when a handle exists.
      if (HandlePtRunControl != IntPtr.Zero)
      {
        DuplicateRunControl(HandlePtRunControl);
      }
      // The managed count goes up whether or not there is a handle.
      refCount++;
    }

    //Löscht ein PtRunControl-Objekt
    public void ReleaseObject()
    {
      // Releases one native reference per call while the handle is set. For example, after
      // construction plus one DuplicateObject, the first release leaves the count at one and keeps
      // the handle. The second release brings the count to zero and clears the handle, so later
      // calls skip the native side.
      if (HandlePtRunControl != IntPtr.Zero)
      {
        ReleaseRunControl(HandlePtRunControl);
      }
      refCount--;
      if (refCount == 0)
      {
        HandlePtRunControl = IntPtr.Zero;
      }
    }

    //Typ des Elements
    public PtNodeTyp GetTypOfItem(string name)
    {
      // Without a handle this reports PT_NODE_NONE. GetNextCommentName treats that as "name is
      // free", so with no handle it returns C_000 at once.
      PtNodeTyp typ = PtNodeTyp.PT_NODE_NONE;
      if (HandlePtRunControl != IntPtr.Zero)
      {
        IntPtr namePtr = Marshal.StringToHGlobalAnsi(name);
        typ = GetTypOfItem(HandlePtRunControl, namePtr);
        Marshal.FreeHGlobal(namePtr);
      }
      return typ;
    }

    //Informationsstring, der von evalTerm erstellt wird
    public void TermToInfo(string term, int parse, out string result, int index, int drawData)
    {
      // Stays empty unless mouse events are unblocked and a handle exists, so callers get ""
      // before initialisation or while blocked.
      result = "";
      if (!blockMouseEvents && HandlePtRunControl != IntPtr.Zero)
      {
        IntPtr termPtr = Marshal.StringToHGlobalAnsi(term);
        // Fixed 512-byte output buffer matching the size argument below, so the native side is
        // told not to write past it.
        IntPtr buffPtr = Marshal.AllocHGlobal(512);
        TermToInfo(HandlePtRunControl, termPtr, parse, buffPtr, 512, index, drawData);
        // The text is copied into a managed string before the buffer is freed two lines later.
        // index is forwarded as the native indexCount argument.
        result = Marshal.PtrToStringAnsi(buffPtr);
        Marshal.FreeHGlobal(termPtr);
        Marshal.FreeHGlobal(buffPtr);
      }
    }

    //Ändert den Modus mit dem die Datenbank betrieben wird
    public void SetMode(PtRunMode mode)
    {
      // In the branch where lizenzType differs from "TE", the mode is forwarded to the library.
      // Otherwise, only the measure mode has an effect: it runs a single measurement instead of
      // switching modes.
      if (lizenzType.CompareTo("TE") != 0)
      {
        // Any mode other than setup blocks overlay mouse events until an application mode message
        // with parameter zero arrives.
        if (mode != PtRunMode.PT_RUN_MODE_SETUP)
        {
          // Re-blocking here means overlay input stays off until GetMessage reports an
          // application-mode message with param zero.
          blockMouseEvents = true;
        }
        if (HandlePtRunControl != IntPtr.Zero)
        {
          SetMode(HandlePtRunControl, (PtRunMode)mode);
        }
      }
      else if (mode == PtRunMode.PT_RUN_MODE_MEASURE)
      {
        // Runs through the gated wrapper, so nothing happens while blockMouseEvents is true or the
        // handle is zero.
        SingleMeasurement();
      }
    }

    //Lädt gespeicherte Punkte
    public void LoadMPunkt(string mpName)
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        IntPtr mpNamePtr = Marshal.StringToHGlobalAnsi(mpName);
        LoadMPunkt(HandlePtRunControl, mpNamePtr);
        Marshal.FreeHGlobal(mpNamePtr);
      }
    }

    //Speichert gemessene Punkte
    public void SaveMPunkt(string mpName)
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        IntPtr mpNamePtr = Marshal.StringToHGlobalAnsi(mpName);
        SaveMPunkt(HandlePtRunControl, mpNamePtr);
        Marshal.FreeHGlobal(mpNamePtr);
      }
    }

    //Ruft Einzelmessung auf
    public void SingleMeasurement()
    {
      // Also gated on blockMouseEvents, so measurements requested before the first device message
      // are dropped.
      if (!blockMouseEvents && HandlePtRunControl != IntPtr.Zero)
      {
        SingleMeasurement(HandlePtRunControl);
      }
    }

    public void Snap()
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        Snap(HandlePtRunControl);
      }
    }

    //Ändert die Verkleinerungsgröße des Bildes
    public void SetShrink(int _shrink)
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        SetShrink(HandlePtRunControl, _shrink);
      }
    }

    //Speichert aktuelles Bild im Bildspeicher
    public void StoreNext()
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        StoreNext(HandlePtRunControl);
      }
    }

    //Befüllt eine PtNameList mit den Namen der gespeicherten Bilder
    public void FillSelectList(IntPtr pictureList)
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        FillSelectList(HandlePtRunControl, pictureList);
      }
    }

    //Benutzt ein Bild aus der selectListe als Referenzbild
    public void Select(IntPtr pictureList, int item)
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        Select(HandlePtRunControl, pictureList, item);
      }
    }

    //Bildet ein referenzbild aus einem gegebenen File
    public void LoadFromBitmapFile(string fileName)
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        IntPtr nameAsPtr = Marshal.StringToHGlobalAnsi(fileName);
        LoadFromBitmapFile(HandlePtRunControl, nameAsPtr);
        Marshal.FreeHGlobal(nameAsPtr);
      }
    }

    //Speichert ein Bildspeicherobjekt in einem gegebenen File
    public void SaveToBitmapFile(string fileName)
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        IntPtr nameAsPtr = Marshal.StringToHGlobalAnsi(fileName);
        SaveToBitmapFile(HandlePtRunControl, nameAsPtr);
        Marshal.FreeHGlobal(nameAsPtr);
      }
    }

    //Zeigt wie das gespeicherte Bild benutzt wird
    public PtUsePicture UseStored()
    {
      // PT_USE_STORED_NONE is returned when there is no native object to ask.
      PtUsePicture useTyp = PtUsePicture.PT_USE_STORED_NONE;
      if (HandlePtRunControl != IntPtr.Zero)
      {
        useTyp = UseStored(HandlePtRunControl);
      }
      return useTyp;
    }

    //Wertet ein Element aus
    public void EvalElement(string name)
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        IntPtr namePtr = Marshal.StringToHGlobalAnsi(name);
        EvalElement(HandlePtRunControl, namePtr);
        Marshal.FreeHGlobal(namePtr);
      }
    }

    //Schreibt den Inhalt einer Liste von Elementen in handle
    public void GetListOf(PtListTyp typ, IntPtr listHandle)
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        GetListOf(HandlePtRunControl, typ, listHandle);
      }
    }

    //Schreibt die Ressourceninformation eines Elements in info_struct
    public void GetResourceInfo(PtResourceTyp typ, string name, IntPtr info_struct, uint size)
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        // Only the name is marshalled here; info_struct is caller-owned and must hold at least
        // size bytes.
        IntPtr namePtr = Marshal.StringToHGlobalAnsi(name);
        GetResourceInfo(HandlePtRunControl, typ, namePtr, info_struct, size);
        Marshal.FreeHGlobal(namePtr);
      }
    }

    //Ergebnsi des ausgewerteten Elements
    public int GetResult(string name)
    {
      // Returns -1 when there is no handle; otherwise the native return value is passed through.
      int result = -1;
      if (HandlePtRunControl != IntPtr.Zero)
      {
        IntPtr namePtr = Marshal.StringToHGlobalAnsi(name);
        result = GetResult(HandlePtRunControl, namePtr);
        Marshal.FreeHGlobal(namePtr);
      }
      return result;
    }

    //Setzt die Variable MP hierarchisch auf die leere Gruppe
    public void SetMpToEmpty()
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        SetMpToEmpty(HandlePtRunControl);
      }
    }

    //Erschafft ein neues Element
    public int NewItem(PtNodeTyp typ, string name, string before)
    {
      // Returns zero without a handle; otherwise the native result is returned as is.
      int result = 0;
      if (HandlePtRunControl != IntPtr.Zero)
      {
        IntPtr new_namePtr = Marshal.StringToHGlobalAnsi(name);
        // before is marshalled like the name, and both copies are freed after the native call.
        IntPtr befPtr = Marshal.StringToHGlobalAnsi(before);
        result = NewItem(HandlePtRunControl, typ, new_namePtr, befPtr);
        Marshal.FreeHGlobal(new_namePtr);
        Marshal.FreeHGlobal(befPtr);
      }
      return result;
    }

    //Schneidet ein Element aus
    public int CutItem(string name, bool storeInClipBoard)
    {
      int result = 0;
      if (HandlePtRunControl != IntPtr.Zero)
      {

        IntPtr namePtr = Marshal.StringToHGlobalAnsi(name);
        // The bool is turned into 1 or 0 for the native int parameter.
        result = CutItem(HandlePtRunControl, namePtr, storeInClipBoard ? 1 : 0);
        Marshal.FreeHGlobal(namePtr);
      }
      return result;
    }

    //Fügt ein ausgeschnittenes Element in die Instruktionssequenz ein
    public int PasteItem(string name, string before, string prefix, string suffix)
    {
      int result = 0;
      if (HandlePtRunControl != IntPtr.Zero)
      {
        // All four strings get their own unmanaged copy, and all are freed after the call.
        IntPtr namePtr = Marshal.StringToHGlobalAnsi(name);
        IntPtr befPtr = Marshal.StringToHGlobalAnsi(before);
        IntPtr prePtr = Marshal.StringToHGlobalAnsi(prefix);
        IntPtr sufPtr = Marshal.StringToHGlobalAnsi(suffix);
        result = PasteItem(HandlePtRunControl, namePtr, befPtr, prePtr, sufPtr);
        Marshal.FreeHGlobal(namePtr);
        Marshal.FreeHGlobal(befPtr);
        Marshal.FreeHGlobal(prePtr);
        Marshal.FreeHGlobal(sufPtr);
      }
      return result;
    }

    //Kopiert ein Element
    public int CopyItem(string name)
    {
      int result = 0;
      if (HandlePtRunControl != IntPtr.Zero)
      {
        IntPtr namePtr = Marshal.StringToHGlobalAnsi(name);
        result = CopyItem(HandlePtRunControl, namePtr);
        Marshal.FreeHGlobal(namePtr);
      }
      return result;
    }

    //Benennt ein Element um
    public int RenameItem(string name, string new_name)
    {
      int result = 0;
      if (HandlePtRunControl != IntPtr.Zero)
      {
        IntPtr namePtr = Marshal.StringToHGlobalAnsi(name);
        IntPtr new_namePtr = Marshal.StringToHGlobalAnsi(new_name);
        result = RenameItem(HandlePtRunControl, namePtr, new_namePtr);
        Marshal.FreeHGlobal(namePtr);
        Marshal.FreeHGlobal(new_namePtr);
      }
      return result;
    }

    //Lernt ein Element
    public void LearnItem(string name)
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        IntPtr namePtr = Marshal.StringToHGlobalAnsi(name);
        LearnItem(HandlePtRunControl, namePtr);
        Marshal.FreeHGlobal(namePtr);
      }
    }

    //Name eines Elements im Clipboard
    public string GetClipboardNameID()
    {
      // Uses a 512-byte buffer, reads the ANSI text back into a managed string and frees the
      // buffer before returning. The handle is passed as it stands, without the zero check used
      // elsewhere.
      IntPtr newMemorieT = Marshal.AllocHGlobal(512);
      GetClipboardNameID(HandlePtRunControl, newMemorieT, 512);
      string result = Marshal.PtrToStringAnsi(newMemorieT);
      Marshal.FreeHGlobal(newMemorieT);
      return result;
    }

    //Ersetzt einen String durch einen anderen
    public void ReplaceString(string startItem, string old_name, string new_name)
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        IntPtr startItemPtr = Marshal.StringToHGlobalAnsi(startItem);
        IntPtr oldNamePtr = Marshal.StringToHGlobalAnsi(old_name);
        IntPtr newNamePtr = Marshal.StringToHGlobalAnsi(new_name);
        ReplaceString(HandlePtRunControl, startItemPtr, oldNamePtr, newNamePtr);
        Marshal.FreeHGlobal(startItemPtr);
        Marshal.FreeHGlobal(oldNamePtr);
        Marshal.FreeHGlobal(newNamePtr);
      }
    }

    //Setzt für alle PPM-Splachtypen den Languagecode
    public void SetLanguageCode(PtLanguageCode lCode)
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        SetLanguageCode(HandlePtRunControl, lCode);
      }
    }

    //Erstellt einen Variable namens var
    public int DefineVariable(string var)
    {
      int result = 0;
      if (HandlePtRunControl != IntPtr.Zero)
      {
        IntPtr namePtr = Marshal.StringToHGlobalAnsi(var);
        result = DefineVariable(HandlePtRunControl, namePtr);
        Marshal.FreeHGlobal(namePtr);
      }
      return result;
    }

    //Löscht eine Variable namens var
    public void EreaseVariable(string var)
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        IntPtr namePtr = Marshal.StringToHGlobalAnsi(var);
        EreaseVariable(HandlePtRunControl, namePtr);
        Marshal.FreeHGlobal(namePtr);
      }
    }

    //OwnerFlag einer Variablen
    public int GetVariableOwnerFlag(string varName)
    {
      int result = 0;
      if (HandlePtRunControl != IntPtr.Zero)
      {
        IntPtr namePtr = Marshal.StringToHGlobalAnsi(varName);
        result = GetVariableOwnerFlag(HandlePtRunControl, namePtr);
        Marshal.FreeHGlobal(namePtr);
      }
      return result;
    }

    //Double-Wert einer Variablen
    public void GetVariable(string varName, ref double value)
    {
      // value is passed by reference, so without a handle it keeps whatever the caller put in.
      if (HandlePtRunControl != IntPtr.Zero)
      {
        IntPtr namePtr = Marshal.StringToHGlobalAnsi(varName);
        GetVariable(HandlePtRunControl, namePtr, 
 ref value);
        Marshal.FreeHGlobal(namePtr);
      }
    }

    //Ändert den Double-Wert einer Variablen
    public void SetVariable(string varName, double value)
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        IntPtr namePtr = Marshal.StringToHGlobalAnsi(varName);
        SetVariable(HandlePtRunControl, namePtr, value);
        Marshal.FreeHGlobal(namePtr);
      }
    }

    //String-Wert einer Variablen
    public void GetVariable(string varName, ref string text)
    {
      // Overload for string values. text is only replaced when a handle exists, and then with at
      // most what fits in the 512-byte buffer.
      if (HandlePtRunControl != IntPtr.Zero)
      {
        IntPtr varPtr = Marshal.StringToHGlobalAnsi(varName);
        IntPtr newMemorieT = Marshal.AllocHGlobal(512);
        GetVariableAsString(HandlePtRunControl, varPtr, newMemorieT, 512);
        text = Marshal.PtrToStringAnsi(newMemorieT);
        Marshal.FreeHGlobal(varPtr);
        Marshal.FreeHGlobal(newMemorieT);
      }
    }

    //Ändert den String-Wert einer Variablen
    public void SetVariable(string varName, string text)
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        // Both name and value are copied to unmanaged memory and freed after the native call.
        IntPtr varPtr = Marshal.StringToHGlobalAnsi(varName);
        IntPtr textPtr = Marshal.StringToHGlobalAnsi(text);
        SetVariableAsString(HandlePtRunControl, varPtr, textPtr);
        Marshal.FreeHGlobal(varPtr);
        Marshal.FreeHGlobal(textPtr);
      }
    }

    //Lädt eine Unterroutine aus einer Variablent vom Typ XML-File
    public int LoadSub(string fname)
    {
      // Zero is returned when there is no handle.
      int result = 0;
      if (HandlePtRunControl != IntPtr.Zero)
      {
        IntPtr fnamePtr = Marshal.StringToHGlobalAnsi(fname);
        result = LoadSub(HandlePtRunControl, fnamePtr);
        Marshal.FreeHGlobal(fnamePtr);
      }
      return result;
    }

    //Speichert eine Unterroutine als Liste von Anweisungen 
    public void SaveSub(string fname, string subr_name)
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        IntPtr fnamePtr = Marshal.StringToHGlobalAnsi(fname);
        IntPtr subNamePtr = Marshal.StringToHGlobalAnsi(subr_name);
        SaveSub(HandlePtRunControl, fnamePtr, subNamePtr);
        Marshal.FreeHGlobal(fnamePtr);
        Marshal.FreeHGlobal(subNamePtr);
      }
    }

    //Importiert die bei der Installation benutzte Parameter aus einem vorgegebenen IniFile
    public void ScanIniFile()
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        ScanIniFile(HandlePtRunControl);
      }
    }

    //Erstellt eine Verknüpfung zwischen einem Objekt der Klasse PtRunControl und einem Screen
    public void SetScreenHwnd(IntPtr _hWnd)
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        SetScreenHwnd(HandlePtRunControl, _hWnd);
      }
    }

    //Updatet die im Screenobjekt als Referenz gegebenen Grenzen des Bilds
    public void UpdateScreen(PtRect rect)
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        UpdateScreen(HandlePtRunControl, ref rect);
      }
    }

    //Gibt der Klasse PtRunControl Informationen über den Monitor, auf dem angezeigt werden soll
    public void GetScreenInfo(ref PtScreenInfo info, ScreenUpdateTyp reason)
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        GetScreenInfo(HandlePtRunControl, ref info, reason);
      }
    }

    //Löscht die Datenbank
    public void ResetDatabase()
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        ResetDatabase(HandlePtRunControl);
      }
    }

    //Führt alle noch nicht gemachten Inits aus
    public void InitsDoFromMainThread()
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        InitsDoFromMainThread(HandlePtRunControl);
      }
    }

    //Eine Message, die von Runcontrol an die Hauptanwendung geschickt wird
    public void GetMessage(ref PtMessage msg)
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        GetMsg(HandlePtRunControl, ref msg);
      }
      // Application-mode messages only count after initialisation. A nonzero param blocks overlay
      // input, and zero unblocks it.
      if (initDone && msg.typ == PtMsgTyp.PT_MSG_APPL_MODE)
      {
        if (msg.param != 0)
          blockMouseEvents = true;
        else
          blockMouseEvents = false;
      }
      // The first device message finishes initialisation: it sets initDone, unblocks input and
      // reads lizenzType from the registry. Because the application-mode check runs first and
      // needs initDone, the device message itself is never also treated as a mode change. This
      // check also runs when there is no handle, on whatever the caller passed in.
      if (msg.typ == PtMsgTyp.PT_MSG_DEVICE && !initDone)
      {
        initDone = true;
        blockMouseEvents = false;
        // This is where lizenzType gets its value, which SetMode needs before it can compare it.
        lizenzType = this.ReadRegistryString("lizenzType");
      }
    }

    //Löscht ein NameElement
    public void ReleaseHandleElement(IntPtr elementHandle)
    {
      // Forwards directly without checking the run-control handle, since the native call only
      // needs the element handle.
      ReleaseNameElement(elementHandle);
    }

    //Löscht eine NameListe
    public void ReleaseHandleList(IntPtr listHandle)
    {
      ReleaseNameList(listHandle);
    }

    //Wählt ein OverlayElement
    public void RcSelectItem(string itemName)
    {
      // The name is stored only while input is unblocked and the name is non-empty. It is stored
      // even without a handle, so later mouse calls use it once a handle exists.
      if (!blockMouseEvents)
      {
        if (!String.IsNullOrEmpty(itemName))
        {
          selectedItem = itemName;
          if (HandlePtRunControl != IntPtr.Zero)
          {
            IntPtr selectedItemPtr = Marshal.StringToHGlobalAnsi(selectedItem);
            // The native call and the free are both inside this check, so a zero pointer is
            // neither passed on nor freed.
            if (selectedItemPtr != IntPtr.Zero)
            {
              SelectItem(HandlePtRunControl, selectedItemPtr);
              Marshal.FreeHGlobal(selectedItemPtr);
            }
          }
        }
      }
    }

    //Simuliert einen Mausklicks im Zusammenhang mit PtRunControl
    public void RcMouseDown(int posX, int posY, int key)
    {
      // Forwards the press to the library for the currently selected item; it is dropped while
      // blocked, with no selection or with no handle.
      if (!blockMouseEvents)
      {
        if ((!String.IsNullOrEmpty(selectedItem)) && (HandlePtRunControl != IntPtr.Zero))
        {
          IntPtr selectedItemPtr = Marshal.StringToHGlobalAnsi(selectedItem);
          if (selectedItemPtr != IntPtr.Zero)
          {
            MouseDown(HandlePtRunControl, selectedItemPtr, posX, posY, key);
            Marshal.FreeHGlobal(selectedItemPtr);
          }
        }
      }
    }
    /// <summary>
    /// Same gating as RcMouseDown, forwarding pointer movement for the selected item.
    /// </summary>
    public void RcMouseMove(int posX, int posY, int key)
    {
      if (!blockMouseEvents)
      {
        if ((!String.IsNullOrEmpty(selectedItem)) && (HandlePtRunControl != IntPtr.Zero))
        {
          IntPtr selectedItemPtr = Marshal.StringToHGlobalAnsi(selectedItem);
          if (selectedItemPtr != IntPtr.Zero)
          {
            MouseMove(HandlePtRunControl, selectedItemPtr, posX, posY, key);
            Marshal.FreeHGlobal(selectedItemPtr);
          }
        }
      }
    }
    /// <summary>
    /// Same gating as RcMouseDown, forwarding the release for the selected item.
    /// </summary>
    public void RcMouseUp(int posX, int posY, int key)
    {
      if (!blockMouseEvents)
      {
        if ((!String.IsNullOrEmpty(selectedItem)) && (HandlePtRunControl != IntPtr.Zero))
        {
          IntPtr selectedItemPtr = Marshal.StringToHGlobalAnsi(selectedItem);
          if (selectedItemPtr != IntPtr.Zero)
          {
            MouseUp(HandlePtRunControl, selectedItemPtr, posX, posY, key);
            Marshal.FreeHGlobal(selectedItemPtr);
          }
        }
      }
    }

    //Ändert den Speichernahmen einen Logfilpath, der vor dem Evalueieren der aktuellen Eingabe gesetzt wird. Wird der Logfilepath leersgesetzt oder wird nicht gesetzt, so wird kein Logile gesetzt. 
    public void SetLogFilePath(string pathLogFile)
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        // The path string is copied and forwarded unchanged, including an empty string.
        IntPtr PathPtr = Marshal.StringToHGlobalAnsi(pathLogFile);
        SetLogFilePath(HandlePtRunControl, PathPtr);
        Marshal.FreeHGlobal(PathPtr);
      }
    }

    //Setzt ein Breakpoint beim Item nameID
    public void DebugSetBreakpoint(string nameID)
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        IntPtr nameIDPtr = Marshal.StringToHGlobalAnsi(nameID);
        DebugSetBreakpoint(HandlePtRunControl, nameIDPtr);
        Marshal.FreeHGlobal(nameIDPtr);
      }
    }

    //Beginnt das Debugging
    public void DebugStart()
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        DebugStart(HandlePtRunControl);
      }
    }

    //Führt einen Debugschritt aus
    public void DebugStep()
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        DebugStep(HandlePtRunControl);
      }
    }

    //Führt das Programm bis zum nächsten Breakpoint aus , usw ...
    public void DebugRun()
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        DebugRun(HandlePtRunControl);
      }
    }

    //Stopt das Debugging
    public void DebugStop()
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        DebugStop(HandlePtRunControl);
      }
    }

    //Übergibt den Identifier der gerade im Debugging ausgeführten Instruktion
    public void DebugGetCurrentID(ref string currentDebugID)
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        // 512-byte buffer for the identifier; currentDebugID is only replaced when a handle
        // exists.
        IntPtr currentIDPtr = Marshal.AllocHGlobal(512);
        DebugGetCurrentID(HandlePtRunControl, currentIDPtr, 512);
        currentDebugID = Marshal.PtrToStringAnsi(currentIDPtr);
        Marshal.FreeHGlobal(currentIDPtr);
      }
    }

    //Beginnt die Aufnahme eines Macros in einem gegebenen File
    public void MacroStart(string macroFile)
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        IntPtr macroFilePtr = Marshal.StringToHGlobalAnsi(macroFile);
        MacroStart(HandlePtRunControl, macroFilePtr);
        Marshal.FreeHGlobal(macroFilePtr);
      }
    }

    //Stopt die Aufnahme eines Macros in einem XML-File
    public void MacroStop()
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        MacroStop(HandlePtRunControl);
      }
    }

    //Führt ein Macro aus
    public void MacroExecute(string macroFile)
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        IntPtr macroFilePtr = Marshal.StringToHGlobalAnsi(macroFile);
        MacroExecute(HandlePtRunControl, macroFilePtr);
        Marshal.FreeHGlobal(macroFilePtr);
      }
    }

    //Führt ein Macro in einem gegebenen File aus
    public void MacroExecuteOnFiles(string macroFile, string fileName)
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        // Both file names are marshalled separately and freed after the call.
        IntPtr macroFilePtr = Marshal.StringToHGlobalAnsi(macroFile);
        IntPtr fileNamePtr = Marshal.StringToHGlobalAnsi(fileName);
        MacroExecuteOnFiles(HandlePtRunControl, macroFilePtr, fileNamePtr);
        Marshal.FreeHGlobal(macroFilePtr);
        Marshal.FreeHGlobal(fileNamePtr);
      }
    }

    //Speichert alle zum Projekt relevante Informationen im Datenfile für privaten Gebrauch
    public void MpSavePrivateData()
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        SavePrivateData(HandlePtRunControl);
      }
    }

    //Bestückt die PrivateData-Tabelle der Datenbank entsprechend der letzten Arbeitssituation
    public void MpRestorePrivateData()
    {
      if (HandlePtRunControl != IntPtr.Zero)
      {
        RestorePrivateData(HandlePtRunControl);
      }
    }

    //Holt einen NameInstance der Tools enthält.
    public PtNameInstance GetTools()
    {
      // Creates a fresh name list and lets the library fill its ListHandle. No run-control handle
      // is needed, so this works before or after the instance is released.
      PtNameInstance toolList = new PtNameInstance();
      FillToolList(toolList.ListHandle);
      return toolList;
    }

    //Startet ein Tool wenn es aktiviert ist.
    public void RunTool(string toolName, string ppName)
    {
      // Calls the handle-free export, so it runs regardless of this instance's handle.
      IntPtr toolNamePtr = Marshal.StringToHGlobalAnsi(toolName);
      IntPtr ppNamePtr = Marshal.StringToHGlobalAnsi(ppName);
      RunTool(toolNamePtr, ppNamePtr);
      Marshal.FreeHGlobal(toolNamePtr);
      Marshal.FreeHGlobal(ppNamePtr);
    }

    //Der String der in der Registry unter dem angefragten Schlüessel gefunden wird.
    public string ReadRegistryString(string varName)
    {
      // Called by GetMessage on the first device message to load lizenzType. The result is read
      // from a 512-byte buffer before that buffer is freed.
      IntPtr varNamePtr = Marshal.StringToHGlobalAnsi(varName);
      IntPtr newMemorieT = Marshal.AllocHGlobal(512);
      ReadRegistryString(varNamePtr, newMemorieT, 512);
      string result = Marshal.PtrToStringAnsi(newMemorieT);
      Marshal.FreeHGlobal(varNamePtr);
      Marshal.FreeHGlobal(newMemorieT);
      return result;
    }

    //Languagecode fürd ie instructionLanguage
    public PtScriptLanguageCode IntructionLanguage()
    {
      // LCODE_DE is the default without a handle; otherwise the native int is cast straight to the
      // enum.
      PtScriptLanguageCode lCode = PtScriptLanguageCode.LCODE_DE;
      if (HandlePtRunControl != IntPtr.Zero)
      {
        lCode = (PtScriptLanguageCode)GetInstructionLanguage(HandlePtRunControl);
      }
      return lCode;
    }

    //Gibt den ersten noch nicht verwendeten Namen für Kommentare an
    public string GetNextCommentName()
    {
      // Tries C_000, C_001 and so on, formatting n with at least three digits, and returns the
      // first name GetTypOfItem reports as PT_NODE_NONE. If C_000 and C_001 exist, it returns
      // C_002. After C_999 the names grow to C_1000.
      int n = 0;
      string name = "C_" + string.Format("{0:D3}", n);
      while (GetTypOfItem(name) != PtNodeTyp.PT_NODE_NONE)
      {
        n += 1;
        name = "C_" + string.Format("{0:D3}", n);
      }
      return name;
    }

    /// <summary>
    /// Returns a 100x100 blank bitmap when there is no handle or the library reports no pixel data.
    /// Otherwise it wraps the native pixels as a 32-bit ARGB image.
    /// </summary>
    public Bitmap GetCurrentPicture()
    {
      Bitmap actImage;
      InfoCurrentPicture _pictureInfo;
      _pictureInfo = new InfoCurrentPicture();
      if (HandlePtRunControl != IntPtr.Zero)
      {
        GetCurrentPictureInfo(HandlePtRunControl, ref _pictureInfo);
        if (_pictureInfo.data != IntPtr.Zero)
        {
          // incY is passed as the stride in bytes per row. This Bitmap constructor uses the memory
          // at data as its pixel storage rather than copying it, so the image reads the native
          // buffer directly.
          actImage = new Bitmap(_pictureInfo.sizeX, _pictureInfo.sizeY, _pictureInfo.incY,
                                PixelFormat.Format32bppArgb, _pictureInfo.data);
        }
        else
        {
          actImage = new Bitmap(100, 100);
        }
      }
      else
      {
        actImage = new Bitmap(100, 100);
      }
      return actImage;
    }

  }
}
