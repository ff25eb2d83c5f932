/*
 * Bridges S7 client requests to the PLC simulator: Main connects the simulator, hands ConnectConf
 * two callbacks and runs its server loop on a background thread until a line is entered.
 * ConnectConf calls serve with a request type and the number of items held in conf.Item. Then
 * serve fills each item's buffer or return code through serveItem, which maps the item's area to
 * simulator calls.
 */
using System;
using System.Threading;
using Microsoft.VisualBasic;
using S7PROSIMLib;

namespace MYCONF
 {
    class Program
    {
        /// <summary>
        /// Static because the callbacks get no state argument and still need the simulator and the
        /// item array.
        /// </summary>
        static S7ProSim sim;
        static ConnectConf conf;

        static void Main()
        {
            // On Windows the simulator's COM server, here the stand-in with its ProgId.
            sim = (S7ProSim)Interaction.CreateObject("S7wspsmx.S7ProSim");
            sim.Connect();
            // conf must be assigned before the thread starts, because serve, called from the
            // server loop, reads conf.Item.
            conf = new ConnectConf(log, serve);
            Thread server = new Thread(conf.run);
            // Join waits for run to return after Stop is set, so the counters are read and conf is
            // disposed only once the server thread has ended.
            server.IsBackground = true;
            server.Start();
            Console.ReadLine();
            conf.Stop = true;
            server.Join();
            Console.WriteLine("reads: " + conf.ReadCounter + ", writes: " + conf.WriteCounter);
            conf.Dispose();
            sim.Disconnect();
        }

        /// <summary>
        /// Type 1 goes to standard error and every other type to standard output, where the final
        /// counter line also goes.
        /// </summary>
        static void log(int type, string text)
        {
            (type==1 ? Console.Error : Console.Out).WriteLine(text);
        }

        /// <summary>
        /// Only failures are set here: 0x0A when serveItem has no call for the area (reading
        /// inputs, writing outputs), 0x05 when a simulator call or copy throws; every item is tried
        /// and the method returns true in all cases.
        /// </summary>
        static bool serve(int reqType, int ItemCount)
        {
            for (int i = 0; i < ItemCount; i++) {
                try {
                    if (!serveItem(reqType, ref conf.Item[i]))
                        conf.Item[i].retCode = 0x0A;
                } catch (Exception) {
                    conf.Item[i].retCode = 0x05;
                }
            }
            return true;
        }

        // Reads the item from the simulator into buf, or writes buf to it; false when the
        // simulator has no call for the item's area.
        static bool serveItem(int reqType, ref ConnectConf.item_t item)
        {
            // A bit item reads or writes one bit per element at the same bitpos in successive
            // bytes; byte items use bit 0 and the byte type.
            bool bit = item.transportSize==(byte)ConnectConf.TRANSPORT_SIZE.BIT;
            PointDataTypeConstants type = bit ? PointDataTypeConstants.S7_Bit : PointDataTypeConstants.S7_Byte;
            int bitpos = bit ? item.bitpos : 0;
            object value = null;
            // Byte reads of outputs and byte writes of inputs use the whole-image calls in one
            // step; every other case goes element by element below.
            if (reqType==ConnectConf.daveFuncRead && item.area==ConnectConf.daveOutputs && !bit) {
                sim.ReadOutputImage((int)item.bytepos, (int)item.length, ImageDataTypeConstants.S7Byte, ref value);
                // Array.Copy throws if the returned array is shorter than item.length, which serve
                // reports as 0x05.
                Array.Copy((byte[])value, item.buf, item.length);
                return true;
            }
            if (reqType==ConnectConf.daveFuncWrite && item.area==ConnectConf.daveInputs && !bit) {
                byte[] data = new byte[item.length];
                Array.Copy(item.buf, data, item.length);
                value = data;
                sim.WriteInputImage((int)item.bytepos, ref value);
                return true;
            }
            // Example: a flag byte item at bytepos 4 with length 3 reads bytes 4, 5 and 6 with bit
            // 0; a bit item at 5.3 with length 1 reads one bit of byte 5.
            for (int k = 0; k < item.length; k++) {
                int pos = (int)item.bytepos + k;
                if (reqType==ConnectConf.daveFuncRead) {
                    switch (item.area) {
                        case ConnectConf.daveOutputs:
                            sim.ReadOutputPoint(pos, bitpos, type, ref value);
                            break;
                        case ConnectConf.daveFlags:
                            sim.ReadFlagValue(pos, bitpos, type, ref value);
                            break;
                        case ConnectConf.daveDB:
                            sim.ReadDataBlockValue((int)item.db, pos, bitpos, type, ref value);
                            break;
                        default:
                            return false;
                    }
                    // Convert.ToByte turns a bit read of true into 1 and false into 0.
                    item.buf[k] = Convert.ToByte(value);
                } else {
                    // For bit writes any nonzero buffer byte becomes true; byte writes pass the
                    // byte itself.
                    value = bit ? (object)(item.buf[k]!=0) : item.buf[k];
                    switch (item.area) {
                        case ConnectConf.daveInputs:
                            sim.WriteInputPoint(pos, bitpos, ref value);
                            break;
                        case ConnectConf.daveFlags:
                            sim.WriteFlagValue(pos, bitpos, ref value);
                            break;
                        case ConnectConf.daveDB:
                            sim.WriteDataBlockValue((int)item.db, pos, bitpos, ref value);
                            break;
                        default:
                            return false;
                    }
                }
            }
            return true;
        }
    }
 }
