/*
 * Declares the managed view of the simulator's COM coclass and the enumerations its calls take.
 * The class has no managed bodies: each method is extern with InternalCall, so the runtime routes
 * the call to the COM object of the class Guid, and each DispId is the dispatch number a
 * late-bound caller uses for that member. Program.cs creates the object by ProgId and connects it
 * before its image, point, flag and data block calls. The events are declared on the class and
 * arrive through the COM source interface named in ComSourceInterfaces.
 */
namespace S7PROSIMLib
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;


    /// <summary>
    /// ClassInterfaceType.None generates no class interface, so callers reach the members through
    /// the IS7ProSim and S7ProSim interfaces it implements; the ComSourceInterfaces string is a
    /// null-separated list ending in a double null, here naming one event interface.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("83CC0D83-FEDA-11D1-BE76-0060B06816CF")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ComSourceInterfaces("S7PROSIMLib.IS7ProSimEvents\0\0")]
    [ComImport()]
    public class S7ProSimClass : IS7ProSim, S7ProSim, IS7ProSimEvents_Event
    {
        /// <summary>
        /// Read calls take pData as an [In, Out] VARIANT (UnmanagedType.Struct on object): the
        /// caller passes a variable and the server replaces it with the value read; Program.cs
        /// reads bytes with S7Byte and casts the result to byte[].
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        public virtual extern void ReadOutputImage([In] int StartIndex, [In] int ElementsToRead, [In, ComAliasName("S7PROSIMLib.ImageDataTypeConstants")] ImageDataTypeConstants DataType, [In, Out, MarshalAs(UnmanagedType.Struct)] ref object pData);
        /// <summary>
        /// Write calls pass the value as a VARIANT by reference but only [In], so nothing the
        /// server does to it is copied back.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        public virtual extern void WriteInputImage([In] int StartIndex, [In, MarshalAs(UnmanagedType.Struct)] ref object pData);
        /// <summary>
        /// Point calls address one value by byte index and bit index; Program.cs passes bit 0 for
        /// byte-sized reads and writes.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        public virtual extern void ReadOutputPoint([In] int ByteIndex, [In] int BitIndex, [In, ComAliasName("S7PROSIMLib.PointDataTypeConstants")] PointDataTypeConstants DataType, [In, Out, MarshalAs(UnmanagedType.Struct)] ref object pData);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        public virtual extern void WriteInputPoint([In] int ByteIndex, [In] int BitIndex, [In, MarshalAs(UnmanagedType.Struct)] ref object pData);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        public virtual extern void ExecuteSingleScan();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        public virtual extern void Connect();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        public virtual extern void Disconnect();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        public virtual extern void BeginScanNotify();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        public virtual extern void EndScanNotify();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        public virtual extern void ExecuteNmsScan([In] int MsNumber);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        public virtual extern void ExecuteNScans([In] int NScanNumber);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        [return: ComAliasName("S7PROSIMLib.ScanModeConstants")]
        public virtual extern ScanModeConstants GetScanMode();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(13)]
        public virtual extern void SetScanMode([In, ComAliasName("S7PROSIMLib.ScanModeConstants")] ScanModeConstants newVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(14)]
        public virtual extern void Pause();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(15)]
        public virtual extern void Continue();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x10)]
        [return: ComAliasName("S7PROSIMLib.PauseStateConstants")]
        public virtual extern PauseStateConstants GetPauseState();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x11)]
        public virtual extern void SavePLC([In, MarshalAs(UnmanagedType.BStr)] string FileName);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x12)]
        public virtual extern void HotStartWithSavedValues([In] int val);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x13)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetState();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(20)]
        public virtual extern void SetState([In, MarshalAs(UnmanagedType.BStr)] string newVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x15)]
        public virtual extern void StartPLCSim([In, MarshalAs(UnmanagedType.BStr)] string plcFile);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x16)]
        public virtual extern void SetStartUpSwitch([In, ComAliasName("S7PROSIMLib.RestartSwitchPositionConstants")] RestartSwitchPositionConstants postion);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x17)]
        [return: ComAliasName("S7PROSIMLib.RestartSwitchPositionConstants")]
        public virtual extern RestartSwitchPositionConstants GetStartUpSwitch();
        /// <summary>
        /// Data block calls put the block number ahead of the same byte, bit and type arguments
        /// that the flag and point calls take.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x18)]
        public virtual extern void ReadDataBlockValue([In] int BlockNum, [In] int ByteIndex, [In] int BitIndex, [In, ComAliasName("S7PROSIMLib.PointDataTypeConstants")] PointDataTypeConstants DataType, [In, Out, MarshalAs(UnmanagedType.Struct)] ref object pData);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x19)]
        public virtual extern void WriteDataBlockValue([In] int BlockNum, [In] int ByteIndex, [In] int BitIndex, [In, MarshalAs(UnmanagedType.Struct)] ref object pData);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x1a)]
        public virtual extern void ReadFlagValue([In] int ByteIndex, [In] int BitIndex, [In, ComAliasName("S7PROSIMLib.PointDataTypeConstants")] PointDataTypeConstants DataType, [In, Out, MarshalAs(UnmanagedType.Struct)] ref object pData);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x1b)]
        public virtual extern void WriteFlagValue([In] int ByteIndex, [In] int BitIndex, [In, MarshalAs(UnmanagedType.Struct)] ref object pData);
        /// <summary>
        /// The DispIds skip 0x1C: ConnectExt is 0x1D and StartPLCSimExt is 30 (0x1E).
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x1d)]
        public virtual extern void ConnectExt([In] int InstanceNumber);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(30)]
        public virtual extern void StartPLCSimExt([In, MarshalAs(UnmanagedType.BStr)] string plcFile);
        /// <summary>
        /// Events are extern too: the runtime implements their add and remove through the event
        /// interface IS7ProSimEvents_Event, which advises handlers on the server's connection
        /// point.
        /// </summary>
        public virtual extern event IS7ProSimEvents_ScanFinishedEventHandler ScanFinished;
        public virtual extern event IS7ProSimEvents_ConnectionErrorEventHandler ConnectionError;
        public virtual extern event IS7ProSimEvents_PLCSimStateChangedEventHandler PLCSimStateChanged;
        public virtual extern event IS7ProSimEvents_PauseStateChangedEventHandler PauseStateChanged;
        public virtual extern event IS7ProSimEvents_ScanModeChangedEventHandler ScanModeChanged;
    }

    #region Enumerations
    /// <summary>
    /// ScanModeConstants and the first MIDL enumeration list the same names in the same order, so
    /// both give SingleScan 0 and ContinuousScan 1.
    /// </summary>
    public enum ScanModeConstants
    {
        SingleScan,
        ContinuousScan
    }

    public enum __MIDL___MIDL_itf_S7wspsmx_0000_0001
    {
        SingleScan,
        ContinuousScan
    }

    /// <summary>
    /// Image data types start at 2; the next enumeration adds S7_Bit as 1 and gives byte, word and
    /// double word the same values 2, 3 and 4.
    /// </summary>
    public enum __MIDL___MIDL_itf_S7wspsmx_0000_0002
    {
        S7Byte = 2,
        S7Word = 3,
        S7DoubleWord = 4
    }

    public enum __MIDL___MIDL_itf_S7wspsmx_0000_0003
    {
        S7_Bit = 1,
        S7_Byte = 2,
        S7_Word = 3,
        S7_DoubleWord = 4
    }

    /// <summary>
    /// Implicit numbering gives Running 0, Paused 1 and Disabled 2; the restart enumeration below
    /// likewise gives WarmStart 0, HotStart 1 and ColdStart 2.
    /// </summary>
    public enum __MIDL___MIDL_itf_S7wspsmx_0000_0004
    {
        Running,
        Paused,
        Disabled
    }
    public enum __MIDL___MIDL_itf_S7wspsmx_0000_0005
    {
        WarmStart,
        HotStart,
        ColdStart
    }
    #endregion
}
