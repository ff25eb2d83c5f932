// Stand-in for the PLC simulator's COM server (ProgId "S7wspsmx.S7ProSim"), which cannot run
// without COM. Under Mono, Interaction.CreateObject makes this class because its ProgId fits.
// It is an in-memory PLC: input, output and flag images and data blocks as bytes; its program
// copies the input image to the output image on each scan. Events go, as the COM runtime would
// send them, through the event provider that IS7ProSimEvents_Event names, to sinks advised on
// this class's connection point.
// Known limit: removing the last handler of all makes that provider call
// Marshal.ReleaseComObject on the connection point, which needs a real COM object; that path is
// not run here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using S7PROSIMLib;

namespace Stubs
{
    [ProgId("S7wspsmx.S7ProSim")]
    public class S7ProSimStandIn : S7ProSim, IConnectionPointContainer
    {
        const int AreaSize = 65536;

        readonly byte[] inputs = new byte[AreaSize], outputs = new byte[AreaSize], flags = new byte[AreaSize];
        readonly Dictionary<int, byte[]> dataBlocks = new Dictionary<int, byte[]>();
        readonly ConnectionPoint connectionPoint = new ConnectionPoint();
        ScanModeConstants scanMode = ScanModeConstants.ContinuousScan;
        bool connected;
        int scans;
        IS7ProSimEvents_Event provider;

        public void Connect() { connected = true; }

        public void Disconnect() { connected = false; }

        byte[] Area(byte[] area)
        {
            if (!connected)
                throw new COMException("The simulator is not connected.");
            return area;
        }

        byte[] DataBlock(int blockNum)
        {
            byte[] block;
            if (!dataBlocks.TryGetValue(blockNum, out block))
                dataBlocks.Add(blockNum, block = new byte[AreaSize]);
            return Area(block);
        }

        static object Get(byte[] area, int byteIndex, int bitIndex, PointDataTypeConstants dataType)
        {
            switch (dataType)
            {
                case PointDataTypeConstants.S7_Bit: return (area[byteIndex] >> bitIndex & 1) != 0;
                case PointDataTypeConstants.S7_Byte: return area[byteIndex];
                // Word and double word types throw here, whereas the simulator's server returns
                // values of those sizes.
                default: throw new NotImplementedException();
            }
        }

        static void Set(byte[] area, int byteIndex, int bitIndex, object value)
        {
            if (value is bool)
                area[byteIndex] = (bool)value ? (byte)(area[byteIndex] | 1 << bitIndex) : (byte)(area[byteIndex] & ~(1 << bitIndex));
            else
                area[byteIndex] = Convert.ToByte(value);
        }

        // Scan in continuous mode before each output read, so outputs follow the inputs.
        byte[] Outputs()
        {
            if (scanMode == ScanModeConstants.ContinuousScan)
                Scan();
            return Area(outputs);
        }

        void Scan()
        {
            Array.Copy(inputs, outputs, AreaSize);
            scans++;
        }

        public void ReadOutputImage(int StartIndex, int ElementsToRead, ImageDataTypeConstants DataType, ref object pData)
        {
            if (DataType != ImageDataTypeConstants.S7Byte)
                throw new NotImplementedException();
            byte[] data = new byte[ElementsToRead];
            Array.Copy(Outputs(), StartIndex, data, 0, ElementsToRead);
            pData = data;
        }

        public void ReadOutputPoint(int ByteIndex, int BitIndex, PointDataTypeConstants DataType, ref object pData)
        {
            pData = Get(Outputs(), ByteIndex, BitIndex, DataType);
        }

        public void WriteInputImage(int StartIndex, ref object pData)
        {
            byte[] data = (byte[])pData;
            Array.Copy(data, 0, Area(inputs), StartIndex, data.Length);
        }

        public void WriteInputPoint(int ByteIndex, int BitIndex, ref object pData)
        {
            Set(Area(inputs), ByteIndex, BitIndex, (bool)pData);
        }

        public void ReadFlagValue(int ByteIndex, int BitIndex, PointDataTypeConstants DataType, ref object pData)
        {
            pData = Get(Area(flags), ByteIndex, BitIndex, DataType);
        }

        public void WriteFlagValue(int ByteIndex, int BitIndex, ref object pData)
        {
            Set(Area(flags), ByteIndex, BitIndex, pData);
        }

        public void ReadDataBlockValue(int BlockNum, int ByteIndex, int BitIndex, PointDataTypeConstants DataType, ref object pData)
        {
            pData = Get(DataBlock(BlockNum), ByteIndex, BitIndex, DataType);
        }

        public void WriteDataBlockValue(int BlockNum, int ByteIndex, int BitIndex, ref object pData)
        {
            Set(DataBlock(BlockNum), ByteIndex, BitIndex, pData);
        }

        public void ExecuteSingleScan()
        {
            Scan();
            connectionPoint.Raise(sink => sink.ScanFinished(scans));
        }

        public void SetScanMode(ScanModeConstants newVal)
        {
            scanMode = newVal;
            connectionPoint.Raise(sink => sink.ScanModeChanged(newVal.ToString()));
        }

        public void Pause() { connectionPoint.Raise(sink => sink.PauseStateChanged(PauseStateConstants.Paused.ToString())); }

        public void Continue() { connectionPoint.Raise(sink => sink.PauseStateChanged(PauseStateConstants.Running.ToString())); }

        public void SetState(string newVal) { connectionPoint.Raise(sink => sink.PLCSimStateChanged(newVal)); }

        /// <summary>
        /// These members throw NotImplementedException here, whereas the simulator's server carries
        /// them out.
        /// </summary>
        public void BeginScanNotify() { throw new NotImplementedException(); }
        public void EndScanNotify() { throw new NotImplementedException(); }
        public void ExecuteNmsScan(int MsNumber) { throw new NotImplementedException(); }
        public void ExecuteNScans(int NScanNumber) { throw new NotImplementedException(); }
        public ScanModeConstants GetScanMode() { throw new NotImplementedException(); }
        public PauseStateConstants GetPauseState() { throw new NotImplementedException(); }
        public void SavePLC(string FileName) { throw new NotImplementedException(); }
        public void HotStartWithSavedValues(int val) { throw new NotImplementedException(); }
        public string GetState() { throw new NotImplementedException(); }
        public void StartPLCSim(string plcFile) { throw new NotImplementedException(); }
        public void SetStartUpSwitch(RestartSwitchPositionConstants postion) { throw new NotImplementedException(); }
        public RestartSwitchPositionConstants GetStartUpSwitch() { throw new NotImplementedException(); }
        public void ConnectExt(int InstanceNumber) { throw new NotImplementedException(); }
        public void StartPLCSimExt(string plcFile) { throw new NotImplementedException(); }

        // As the COM runtime does for a ComEventInterface: one provider, made on first use, takes
        // every += and -=, with this object as its connection point container.
        IS7ProSimEvents_Event Provider
        {
            get
            {
                lock (connectionPoint)
                {
                    if (provider == null)
                    {
                        ComEventInterfaceAttribute events = (ComEventInterfaceAttribute)Attribute.GetCustomAttribute(typeof(IS7ProSimEvents_Event), typeof(ComEventInterfaceAttribute));
                        provider = (IS7ProSimEvents_Event)Activator.CreateInstance(events.EventProvider, this);
                    }
                    return provider;
                }
            }
        }

        public event IS7ProSimEvents_ScanFinishedEventHandler ScanFinished { add { Provider.ScanFinished += value; } remove { Provider.ScanFinished -= value; } }
        public event IS7ProSimEvents_ConnectionErrorEventHandler ConnectionError { add { Provider.ConnectionError += value; } remove { Provider.ConnectionError -= value; } }
        public event IS7ProSimEvents_PLCSimStateChangedEventHandler PLCSimStateChanged { add { Provider.PLCSimStateChanged += value; } remove { Provider.PLCSimStateChanged -= value; } }
        public event IS7ProSimEvents_PauseStateChangedEventHandler PauseStateChanged { add { Provider.PauseStateChanged += value; } remove { Provider.PauseStateChanged -= value; } }
        public event IS7ProSimEvents_ScanModeChangedEventHandler ScanModeChanged { add { Provider.ScanModeChanged += value; } remove { Provider.ScanModeChanged -= value; } }

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            if (riid != typeof(IS7ProSimEvents).GUID)
                throw new COMException("No such connection point.", unchecked((int)0x80040200));
            ppCP = connectionPoint;
        }

        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum) { throw new NotImplementedException(); }

        // Keeps the advised sinks by cookie and calls each of them for an event.
        class ConnectionPoint : IConnectionPoint
        {
            readonly Dictionary<int, IS7ProSimEvents> sinks = new Dictionary<int, IS7ProSimEvents>();
            int lastCookie;

            public void Advise(object pUnkSink, out int pdwCookie)
            {
                lock (sinks)
                {
                    pdwCookie = ++lastCookie;
                    // A sink without IS7ProSimEvents makes this cast throw InvalidCastException,
                    // where a COM connection point returns CONNECT_E_CANNOTCONNECT.
                    sinks.Add(pdwCookie, (IS7ProSimEvents)pUnkSink);
                }
            }

            public void Unadvise(int dwCookie)
            {
                lock (sinks)
                    sinks.Remove(dwCookie);
            }

            internal void Raise(Action<IS7ProSimEvents> call)
            {
                IS7ProSimEvents[] advised;
                lock (sinks)
                    advised = sinks.Values.ToArray();
                foreach (IS7ProSimEvents sink in advised)
                    call(sink);
            }

            /// <summary>
            /// A COM connection point returns its interface IID, its container and an enumerator of
            /// its connections; these three throw here.
            /// </summary>
            public void GetConnectionInterface(out Guid pIID) { throw new NotImplementedException(); }
            public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC) { throw new NotImplementedException(); }
            public void EnumConnections(out IEnumConnections ppEnum) { throw new NotImplementedException(); }
        }
    }
}
