/*
 * Declares managed COM interop types for a simulator automation object: a dual dispatch interface
 * of commands, a combined interface whose CoClass lets C# code instantiate S7ProSimClass, and an
 * outgoing event interface. Subscribing to an event on the combined interface goes through
 * IS7ProSimEvents_EventProvider. On first use the provider finds a connection point, then advises
 * one new IS7ProSimEvents_SinkHelper for each subscription and keeps it in a list together with
 * its cookie. Unsubscribing unadvises the matching sink, and once the last sink is gone the
 * connection point is released, so a later subscription looks it up again.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace S7PROSIMLib
{
    /// <summary>
    /// Dual, dispatchable command interface; each method is bound by its DispId, and calls made
    /// through it go to the COM object rather than to any managed body.
    /// </summary>
    [ComImport]
    [GuidAttribute("83CC0D81-FEDA-11D1-BE76-0060B06816CF")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface IS7ProSim {
        /// <summary>
        /// pData is marshalled as a VARIANT in both directions, so the caller passes a boxed object
        /// by ref and reads the filled value back from the same variable after the call; DataType
        /// selects the element width from ImageDataTypeConstants.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispIdAttribute(1)]
        void ReadOutputImage([In] int StartIndex, [In] int ElementsToRead, [In] [ComAliasName("S7PROSIMLib.ImageDataTypeConstants")] ImageDataTypeConstants DataType, [In] [Out] [MarshalAs(UnmanagedType.Struct)] ref Object pData);
        
        /// <summary>
        /// Takes the value to write as a VARIANT by ref; unlike the read methods there is no
        /// DataType argument, so the width comes from whatever is boxed in pData.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispIdAttribute(2)]
        void WriteInputImage([In] int StartIndex, [In] [MarshalAs(UnmanagedType.Struct)] ref Object pData);
        
        /// <summary>
        /// Addresses a single point by byte and bit index; DataType uses PointDataTypeConstants,
        /// which adds S7_Bit on top of the image widths.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispIdAttribute(3)]
        void ReadOutputPoint([In] int ByteIndex, [In] int BitIndex, [In] [ComAliasName("S7PROSIMLib.PointDataTypeConstants")] PointDataTypeConstants DataType, [In] [Out] [MarshalAs(UnmanagedType.Struct)] ref Object pData);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispIdAttribute(4)]
        void WriteInputPoint([In] int ByteIndex, [In] int BitIndex, [In] [MarshalAs(UnmanagedType.Struct)] ref Object pData);
        
        /// <summary>
        /// No arguments and no return value; any failure reported by the COM object surfaces as a
        /// COMException at the call site.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispIdAttribute(5)]
        void ExecuteSingleScan();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispIdAttribute(6)]
        void Connect();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispIdAttribute(7)]
        void Disconnect();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispIdAttribute(8)]
        void BeginScanNotify();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispIdAttribute(9)]
        void EndScanNotify();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispIdAttribute(10)]
        void ExecuteNmsScan([In] int MsNumber);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispIdAttribute(11)]
        void ExecuteNScans([In] int NScanNumber);
        
        /// <summary>
        /// The return is declared as ScanModeConstants, so the integer coming back from COM is cast
        /// straight to that enum without a range check.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispIdAttribute(12)]
        [return: ComAliasName("S7PROSIMLib.ScanModeConstants")]
        ScanModeConstants GetScanMode();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispIdAttribute(13)]
        void SetScanMode([In] [ComAliasName("S7PROSIMLib.ScanModeConstants")] ScanModeConstants newVal);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispIdAttribute(14)]
        void Pause();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispIdAttribute(15)]
        void Continue();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispIdAttribute(16)]
        [return: ComAliasName("S7PROSIMLib.PauseStateConstants")]
        PauseStateConstants GetPauseState();
        
        /// <summary>
        /// String arguments here and in SetState, StartPLCSim and StartPLCSimExt are marshalled as
        /// BSTRs.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispIdAttribute(17)]
        void SavePLC([In] [MarshalAs(UnmanagedType.BStr)] String FileName);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispIdAttribute(18)]
        void HotStartWithSavedValues([In] int val);
        
        /// <summary>
        /// Returns a BSTR converted to a managed string; SetState takes the same string form back.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispIdAttribute(19)]
        [return: MarshalAs(UnmanagedType.BStr)]
        String GetState();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispIdAttribute(20)]
        void SetState([In] [MarshalAs(UnmanagedType.BStr)] String newVal);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispIdAttribute(21)]
        void StartPLCSim([In] [MarshalAs(UnmanagedType.BStr)] String plcFile);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispIdAttribute(22)]
        void SetStartUpSwitch([In] [ComAliasName("S7PROSIMLib.RestartSwitchPositionConstants")] RestartSwitchPositionConstants postion);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispIdAttribute(23)]
        [return: ComAliasName("S7PROSIMLib.RestartSwitchPositionConstants")]
        RestartSwitchPositionConstants GetStartUpSwitch();
        
        /// <summary>
        /// Same VARIANT in/out pattern as ReadFlagValue, with BlockNum added in front of the byte
        /// and bit indices.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispIdAttribute(24)]
        void ReadDataBlockValue([In] int BlockNum, [In] int ByteIndex, [In] int BitIndex, [In] [ComAliasName("S7PROSIMLib.PointDataTypeConstants")] PointDataTypeConstants DataType, [In] [Out] [MarshalAs(UnmanagedType.Struct)] ref Object pData);
        
        /// <summary>
        /// Write counterpart of ReadDataBlockValue; as with the other writes, the boxed type of
        /// pData carries the width.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispIdAttribute(25)]
        void WriteDataBlockValue([In] int BlockNum, [In] int ByteIndex, [In] int BitIndex, [In] [MarshalAs(UnmanagedType.Struct)] ref Object pData);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispIdAttribute(26)]
        void ReadFlagValue([In] int ByteIndex, [In] int BitIndex, [In] [ComAliasName("S7PROSIMLib.PointDataTypeConstants")] PointDataTypeConstants DataType, [In] [Out] [MarshalAs(UnmanagedType.Struct)] ref Object pData);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispIdAttribute(27)]
        void WriteFlagValue([In] int ByteIndex, [In] int BitIndex, [In] [MarshalAs(UnmanagedType.Struct)] ref Object pData);
        
        /// <summary>
        /// Takes an int instance number where Connect takes none; both are plain calls with no
        /// return value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispIdAttribute(29)]
        void ConnectExt([In] int InstanceNumber);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispIdAttribute(30)]
        void StartPLCSimExt([In] [MarshalAs(UnmanagedType.BStr)] String plcFile);
    }
    
    /// <summary>
    /// Shares IS7ProSim's GUID and is marked with CoClass, so "new S7ProSim()" in C# creates
    /// S7ProSimClass and exposes both its commands and its events through one reference.
    /// </summary>
    [ComImport]
    [GuidAttribute("83CC0D81-FEDA-11D1-BE76-0060B06816CF")]
    [CoClass(typeof(S7ProSimClass))]
    public interface S7ProSim : IS7ProSim, IS7ProSimEvents_Event {
    }
    
    /// <summary>
    /// The runtime hands every subscription on this interface to the event provider.
    /// </summary>
    [ComEventInterface(typeof(IS7ProSimEvents), typeof(IS7ProSimEvents_EventProvider))]
    public interface IS7ProSimEvents_Event {
        /// <summary>
        /// Each event's add and remove are routed by the ComEventInterface attribute to the
        /// matching add_/remove_ method on the provider, not to a managed delegate field.
        /// </summary>
        event IS7ProSimEvents_ScanFinishedEventHandler ScanFinished;
        
        event IS7ProSimEvents_ConnectionErrorEventHandler ConnectionError;
        
        event IS7ProSimEvents_PLCSimStateChangedEventHandler PLCSimStateChanged;
        
        event IS7ProSimEvents_PauseStateChangedEventHandler PauseStateChanged;
        
        event IS7ProSimEvents_ScanModeChangedEventHandler ScanModeChanged;
    }
    
    /// <summary>
    /// IUnknown-based outgoing interface; the COM object calls these methods on every advised sink,
    /// and IS7ProSimEvents_SinkHelper is the managed implementation handed to Advise.
    /// </summary>
    [ComImport]
    [GuidAttribute("83CC0D82-FEDA-11D1-BE76-0060B06816CF")]
    [TypeLibType(TypeLibTypeFlags.FOleAutomation)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IS7ProSimEvents {
        /// <summary>
        /// ScanInfo arrives as a VARIANT and is passed on unchanged as an object; the other four
        /// events carry BSTR strings, and ConnectionError adds an int.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ScanFinished([MarshalAs(UnmanagedType.Struct)] Object ScanInfo);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ConnectionError([MarshalAs(UnmanagedType.BStr)] String ControlEngine, int Error);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void PLCSimStateChanged([MarshalAs(UnmanagedType.BStr)] String NewState);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void PauseStateChanged([MarshalAs(UnmanagedType.BStr)] String NewState);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ScanModeChanged([MarshalAs(UnmanagedType.BStr)] String NewState);
    }
    
    /// <summary>
    /// Values 2 to 4 match the byte, word and double-word members of PointDataTypeConstants.
    /// </summary>
    public enum ImageDataTypeConstants {
        S7Byte = 2,
        S7Word = 3,
        S7DoubleWord = 4,
    }
    
    /// <summary>
    /// Bit is 1; the remaining values line up numerically with ImageDataTypeConstants.
    /// </summary>
    public enum PointDataTypeConstants {
        S7_Bit = 1,
        S7_Byte = 2,
        S7_Word = 3,
        S7_DoubleWord = 4,
    }
    
    /// <summary>
    /// Argument and return type of SetStartUpSwitch and GetStartUpSwitch.
    /// </summary>
    public enum RestartSwitchPositionConstants {
        WarmStart = 0,
        HotStart = 1,
        ColdStart = 2,
    }
    
    /// <summary>
    /// Return type of GetPauseState; the PauseStateChanged event reports its state as a string
    /// instead.
    /// </summary>
    public enum PauseStateConstants {
        Running = 0,
        Paused = 1,
        Disabled = 2,
    }
    
    /// <summary>
    /// Exposes no class interface and is hidden from type-library browsers; only IS7ProSimEvents is
    /// visible to COM. One instance backs exactly one subscription.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class IS7ProSimEvents_SinkHelper : IS7ProSimEvents {
        /// <summary>
        /// Only one of these five delegates is ever set on a given instance, by the provider's add_
        /// method for that event; the other four stay null.
        /// </summary>
        public IS7ProSimEvents_ScanFinishedEventHandler m_ScanFinishedDelegate;
        public IS7ProSimEvents_ConnectionErrorEventHandler m_ConnectionErrorDelegate;
        public IS7ProSimEvents_PLCSimStateChangedEventHandler m_PLCSimStateChangedDelegate;
        public IS7ProSimEvents_PauseStateChangedEventHandler m_PauseStateChangedDelegate;
        public IS7ProSimEvents_ScanModeChangedEventHandler m_ScanModeChangedDelegate;
        /// <summary>
        /// Cookie returned by Advise; the provider passes it back to Unadvise to detach this sink,
        /// so it must not change after it is stored.
        /// </summary>
        public int m_dwCookie;
        
        /// <summary>
        /// The COM object calls every advised sink for every event, so a sink created for a
        /// different event reaches this method with a null delegate and does nothing.
        /// </summary>
        public void ScanFinished(object a) {
            if (m_ScanFinishedDelegate != null) {
                m_ScanFinishedDelegate(a);
                return;
            }
        }
        
        /// <summary>
        /// Passes both the string and the int on unchanged; if the handler throws, the exception
        /// leaves this callback while the COM object is delivering the event.
        /// </summary>
        public void ConnectionError(string a, int b) {
            if (m_ConnectionErrorDelegate != null) {
                m_ConnectionErrorDelegate(a, b);
                return;
            }
        }
        
        public void PLCSimStateChanged(string a) {
            if (m_PLCSimStateChangedDelegate != null) {
                m_PLCSimStateChangedDelegate(a);
                return;
            }
        }
        
        public void PauseStateChanged(string a) {
            if (m_PauseStateChangedDelegate != null) {
                m_PauseStateChangedDelegate(a);
                return;
            }
        }
        
        public void ScanModeChanged(string a) {
            if (m_ScanModeChangedDelegate != null) {
                m_ScanModeChangedDelegate(a);
                return;
            }
        }
        /// <summary>
        /// Internal, so only the provider in this assembly creates sinks; it starts with cookie 0
        /// and no delegates until add_ fills them in after Advise.
        /// </summary>
        internal IS7ProSimEvents_SinkHelper() : 
                base() {
            m_dwCookie = 0;
            m_ScanFinishedDelegate = null;
            m_ConnectionErrorDelegate = null;
            m_PLCSimStateChangedDelegate = null;
            m_PauseStateChangedDelegate = null;
            m_ScanModeChangedDelegate = null;
        }
    }
    
    /// <summary>
    /// Marked ComVisible(false) so COM never sees these delegates; their parameter marshalling
    /// mirrors the methods of IS7ProSimEvents.
    /// </summary>
    [ComVisible(false)]
    public delegate void IS7ProSimEvents_ScanFinishedEventHandler([MarshalAs(UnmanagedType.Struct)] Object ScanInfo);
    
    [ComVisible(false)]
    public delegate void IS7ProSimEvents_ConnectionErrorEventHandler([MarshalAs(UnmanagedType.BStr)] String ControlEngine, int Error);
    
    [ComVisible(false)]
    public delegate void IS7ProSimEvents_PLCSimStateChangedEventHandler([MarshalAs(UnmanagedType.BStr)] String NewState);
    
    [ComVisible(false)]
    public delegate void IS7ProSimEvents_PauseStateChangedEventHandler([MarshalAs(UnmanagedType.BStr)] String NewState);
    
    [ComVisible(false)]
    public delegate void IS7ProSimEvents_ScanModeChangedEventHandler([MarshalAs(UnmanagedType.BStr)] String NewState);
    
    internal sealed partial class IS7ProSimEvents_EventProvider : IS7ProSimEvents_Event, IDisposable {
        /// <summary>
        /// Set once by the constructor from the object passed in, and used only by Init to look up
        /// the connection point again after it has been released.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Holds every live sink for all five events together; it is null before the first
        /// subscription and again after the last removal or Finalize.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Null means not initialised; the add_ methods test it to decide whether to call Init, and
        /// it is released and cleared whenever the sink list empties.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        /// <summary>
        /// Each call makes its own sink and its own Advise, even for a handler already added, so
        /// adding the same handler twice makes it run twice per event.
        /// </summary>
        public void add_ScanFinished(IS7ProSimEvents_ScanFinishedEventHandler handler) {
            IS7ProSimEvents_SinkHelper sinkHelper;
            int cookie;
            // Locks the provider so that add, remove, Init and Finalize never interleave on the
            // connection point and the list.
            lock (this) {
                if ((m_ConnectionPoint == null)) {
                    Init();
                }
                // The sink is advised before its delegate is set, so an event that arrives in
                // between finds a null delegate and is skipped.
                sinkHelper = new IS7ProSimEvents_SinkHelper();
                cookie = 0;
                // If Advise throws, the sink is never added to the list and the exception
                // propagates out of the subscription.
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_ScanFinishedDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        
        /// <summary>
        /// Removes only the first sink whose delegate equals the handler, using delegate equality
        /// (same target and method); an unknown handler or a null list leaves everything unchanged.
        /// </summary>
        public void remove_ScanFinished(IS7ProSimEvents_ScanFinishedEventHandler handler) {
            int i;
            int j;
            IS7ProSimEvents_SinkHelper sinkHelper;
            lock (this) {
                if ((m_aEventSinkHelpers != null)) {
                    // i is the count taken before removal, across sinks of all five events, so the
                    // connection point is released only when the very last sink of any kind goes.
                    i = m_aEventSinkHelpers.Count;
                    j = 0;
                    for (; (j < i); j = (j + 1)) {
                        sinkHelper = ((IS7ProSimEvents_SinkHelper)(m_aEventSinkHelpers[j]));
                        if (((sinkHelper.m_ScanFinishedDelegate != null) 
                                    && sinkHelper.m_ScanFinishedDelegate.Equals(handler))) {
                            // The sink is removed from the list before Unadvise, so if Unadvise
                            // throws, the list and the connection point no longer agree.
                            m_aEventSinkHelpers.RemoveAt(j);
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            // For example, with 3 sinks i is 3 and the loop simply stops; with
                            // exactly 1 sink, the list empties and the code falls through to the
                            // release.
                            if ((i > 1)) {
                                break;
                            }
                            // After this release and the two nulls below, the next add_ call runs
                            // Init and looks up a new connection point.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
        }
        
        public void add_ConnectionError(IS7ProSimEvents_ConnectionErrorEventHandler handler) {
            IS7ProSimEvents_SinkHelper sinkHelper;
            int cookie;
            lock (this) {
                if ((m_ConnectionPoint == null)) {
                    Init();
                }
                sinkHelper = new IS7ProSimEvents_SinkHelper();
                cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_ConnectionErrorDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        
        /// <summary>
        /// Same removal logic as remove_ScanFinished, matching on m_ConnectionErrorDelegate
        /// instead.
        /// </summary>
        public void remove_ConnectionError(IS7ProSimEvents_ConnectionErrorEventHandler handler) {
            int i;
            int j;
            IS7ProSimEvents_SinkHelper sinkHelper;
            lock (this) {
                if ((m_aEventSinkHelpers != null)) {
                    i = m_aEventSinkHelpers.Count;
                    j = 0;
                    for (; (j < i); j = (j + 1)) {
                        sinkHelper = ((IS7ProSimEvents_SinkHelper)(m_aEventSinkHelpers[j]));
                        if (((sinkHelper.m_ConnectionErrorDelegate != null) 
                                    && sinkHelper.m_ConnectionErrorDelegate.Equals(handler))) {
                            m_aEventSinkHelpers.RemoveAt(j);
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            if ((i > 1)) {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Same as add_ScanFinished, except the handler is stored in the PLCSimStateChanged slot.
        /// </summary>
        public void add_PLCSimStateChanged(IS7ProSimEvents_PLCSimStateChangedEventHandler handler) {
            IS7ProSimEvents_SinkHelper sinkHelper;
            int cookie;
            lock (this) {
                if ((m_ConnectionPoint == null)) {
                    Init();
                }
                sinkHelper = new IS7ProSimEvents_SinkHelper();
                cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_PLCSimStateChangedDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        
        /// <summary>
        /// Same removal logic as remove_ScanFinished; i still counts sinks of every event type.
        /// </summary>
        public void remove_PLCSimStateChanged(IS7ProSimEvents_PLCSimStateChangedEventHandler handler) {
            int i;
            int j;
            IS7ProSimEvents_SinkHelper sinkHelper;
            lock (this) {
                if ((m_aEventSinkHelpers != null)) {
                    i = m_aEventSinkHelpers.Count;
                    j = 0;
                    for (; (j < i); j = (j + 1)) {
                        sinkHelper = ((IS7ProSimEvents_SinkHelper)(m_aEventSinkHelpers[j]));
                        if (((sinkHelper.m_PLCSimStateChangedDelegate != null) 
                                    && sinkHelper.m_PLCSimStateChangedDelegate.Equals(handler))) {
                            m_aEventSinkHelpers.RemoveAt(j);
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            if ((i > 1)) {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Lazy Init, one new sink and cookie for each call, stored in the PauseStateChanged slot.
        /// </summary>
        public void add_PauseStateChanged(IS7ProSimEvents_PauseStateChangedEventHandler handler) {
            IS7ProSimEvents_SinkHelper sinkHelper;
            int cookie;
            lock (this) {
                if ((m_ConnectionPoint == null)) {
                    Init();
                }
                sinkHelper = new IS7ProSimEvents_SinkHelper();
                cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_PauseStateChangedDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        
        /// <summary>
        /// Same removal logic as remove_ScanFinished, keyed on m_PauseStateChangedDelegate.
        /// </summary>
        public void remove_PauseStateChanged(IS7ProSimEvents_PauseStateChangedEventHandler handler) {
            int i;
            int j;
            IS7ProSimEvents_SinkHelper sinkHelper;
            lock (this) {
                if ((m_aEventSinkHelpers != null)) {
                    i = m_aEventSinkHelpers.Count;
                    j = 0;
                    for (; (j < i); j = (j + 1)) {
                        sinkHelper = ((IS7ProSimEvents_SinkHelper)(m_aEventSinkHelpers[j]));
                        if (((sinkHelper.m_PauseStateChangedDelegate != null) 
                                    && sinkHelper.m_PauseStateChangedDelegate.Equals(handler))) {
                            m_aEventSinkHelpers.RemoveAt(j);
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            if ((i > 1)) {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Same as add_ScanFinished, for ScanModeChanged.
        /// </summary>
        public void add_ScanModeChanged(IS7ProSimEvents_ScanModeChangedEventHandler handler) {
            IS7ProSimEvents_SinkHelper sinkHelper;
            int cookie;
            lock (this) {
                if ((m_ConnectionPoint == null)) {
                    Init();
                }
                sinkHelper = new IS7ProSimEvents_SinkHelper();
                cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_ScanModeChangedDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }
        
        /// <summary>
        /// Same removal logic as remove_ScanFinished; only the first equal ScanModeChanged delegate
        /// is removed.
        /// </summary>
        public void remove_ScanModeChanged(IS7ProSimEvents_ScanModeChangedEventHandler handler) {
            int i;
            int j;
            IS7ProSimEvents_SinkHelper sinkHelper;
            lock (this) {
                if ((m_aEventSinkHelpers != null)) {
                    i = m_aEventSinkHelpers.Count;
                    j = 0;
                    for (; (j < i); j = (j + 1)) {
                        sinkHelper = ((IS7ProSimEvents_SinkHelper)(m_aEventSinkHelpers[j]));
                        if (((sinkHelper.m_ScanModeChangedDelegate != null) 
                                    && sinkHelper.m_ScanModeChangedDelegate.Equals(handler))) {
                            m_aEventSinkHelpers.RemoveAt(j);
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            if ((i > 1)) {
                                break;
                            }
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                            break;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Casting the COM object queries it for IConnectionPointContainer, and the cast throws
        /// InvalidCastException if it isn't supported; no connection point is looked up until the
        /// first subscription.
        /// </summary>
        public IS7ProSimEvents_EventProvider(object container) : 
                base() {
            m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(container));
        }
        
        /// <summary>
        /// Called only from the add_ methods while the lock is held and m_ConnectionPoint is null;
        /// it sets the connection point and a new, empty sink list.
        /// </summary>
        private void Init() {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint tempConnectionPoint;
            System.Guid localGUID;
            // Builds the interface ID from a fixed 16-byte array passed to FindConnectionPoint.
            localGUID = new System.Guid(new byte[] { 130, 13, 204, 131, 218, 254, 209, 17, 190, 118, 0, 96, 176, 104, 22, 207 });
            // If the container has no such connection point, this call throws and the add_ method
            // fails with m_ConnectionPoint still null.
            m_ConnectionPointContainer.FindConnectionPoint(ref localGUID, out tempConnectionPoint);
            m_ConnectionPoint = ((System.Runtime.InteropServices.ComTypes.IConnectionPoint)(tempConnectionPoint));
            // The new list replaces any earlier one; Init runs only when the point is null, which
            // by then also means the list was cleared.
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        /// <summary>
        /// Unadvises and releases through Finalize, then tells the GC not to run a finalizer for
        /// this object.
        /// </summary>
        public void Dispose() {
            Finalize();
            System.GC.SuppressFinalize(this);
        }
    }
    
    internal sealed partial class IS7ProSimEvents_EventProvider {
        /// <summary>
        /// Explicit implementation that hands each add or remove to the matching named method, so
        /// all of the bookkeeping lives in the add_/remove_ pairs.
        /// </summary>
        event IS7ProSimEvents_ScanFinishedEventHandler IS7ProSimEvents_Event.ScanFinished {
            add { add_ScanFinished(value); }
            remove { remove_ScanFinished(value); }
        }
        
        event IS7ProSimEvents_ConnectionErrorEventHandler IS7ProSimEvents_Event.ConnectionError {
            add { add_ConnectionError(value); }
            remove { remove_ConnectionError(value); }
        }
        
        event IS7ProSimEvents_PLCSimStateChangedEventHandler IS7ProSimEvents_Event.PLCSimStateChanged {
            add { add_PLCSimStateChanged(value); }
            remove { remove_PLCSimStateChanged(value); }
        }
        
        event IS7ProSimEvents_PauseStateChangedEventHandler IS7ProSimEvents_Event.PauseStateChanged {
            add { add_PauseStateChanged(value); }
            remove { remove_PauseStateChanged(value); }
        }
        
        event IS7ProSimEvents_ScanModeChangedEventHandler IS7ProSimEvents_Event.ScanModeChanged {
            add { add_ScanModeChanged(value); }
            remove { remove_ScanModeChanged(value); }
        }
        
        /// <summary>
        /// Unadvises every sink still in the list and releases the connection point. It runs as a
        /// finalizer's body, so it never throws; both fields are cleared in any case.
        /// </summary>
#pragma warning disable 0465
        public void Finalize() {
#pragma warning restore 0465
            // Loop counter and bound for unadvising the remaining sinks.
            int i;
            int j;
            IS7ProSimEvents_SinkHelper sinkHelper;
            lock (this) {
                try {
                    // A null point means nothing is advised, either because nothing was ever
                    // subscribed or because the last sink was already removed.
                    if ((m_ConnectionPoint != null)) {
                        // Reading the count is safe here, because m_ConnectionPoint and the list
                        // are set and cleared together under the same lock.
                        i = m_aEventSinkHelpers.Count;
                        j = 0;
                        for (; (j < i); j = (j + 1)) {
                            sinkHelper = ((IS7ProSimEvents_SinkHelper)(m_aEventSinkHelpers[j]));
                            // If one Unadvise throws, the rest of the loop and the release below
                            // are skipped, and the catch swallows the exception.
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        }
                        // Releases the runtime callable wrapper's reference to the connection
                        // point after all cookies have been unadvised.
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                    }
                }
                catch (System.Exception) {
                }
                // Runs after the try, so both fields are cleared even when Unadvise or the release
                // failed, and a later add_ starts over through Init.
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
            }
        }
    }
}
