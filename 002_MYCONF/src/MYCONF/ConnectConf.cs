/*
 * Runs a native request server through P/Invoke and answers its read and write requests until
 * stopped. run blocks the calling thread: it starts the server, then loops on waitForRequests,
 * which fills the shared Item array and request type. For each request it calls the data callback
 * with the type and item count, then sends the matching response from the same array, so the
 * callback sees and can change the items first. Status text goes to the msg callback with level 0
 * or 1. Another thread can set Stop to end both loops.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Text;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace MYCONF
 {
    partial class ConnectConf : IDisposable
    {
        
        /// <summary>
        /// run treats 0 as started, a positive value as a fatal start error that ends run, and a
        /// negative value as a reason to clean up and start again.
        /// </summary>
        [DllImport("ConnectConf.dll", EntryPoint="startNoDaveServer", CallingConvention = CallingConvention.Cdecl)]
        static extern Int32 startNoDaveServer();

        
        [DllImport("ConnectConf.dll", EntryPoint="cleanUpNoDaveServer", CallingConvention = CallingConvention.Cdecl)]
        static extern Int32 cleanUpNoDaveServer();

        
        [DllImport("ConnectConf.dll", EntryPoint="getItemCount", CallingConvention = CallingConvention.Cdecl)]
        static extern Int32 getItemCount();

        
        /// <summary>
        /// run reads a positive result as a request in Item, 0 as no request yet and -1 as the
        /// connection ending; other values just loop again.
        /// </summary>
        [DllImport("ConnectConf.dll", EntryPoint="waitForRequests", CallingConvention = CallingConvention.Cdecl)]
        static extern Int32 waitForRequests([In, Out] item_t[] item, ref Int32 reqType);

        
        /// <summary>
        /// Both response calls send back the Item array after the data callback has had its turn on
        /// it.
        /// </summary>
        [DllImport("ConnectConf.dll", EntryPoint="sendReadResponse", CallingConvention = CallingConvention.Cdecl)]
        static extern void sendReadResponse([In, Out] item_t[] item);

        
        [DllImport("ConnectConf.dll", EntryPoint="sendWriteResponse", CallingConvention = CallingConvention.Cdecl)]
        static extern void sendWriteResponse([In, Out] item_t[] item);

        
        [DllImport("ConnectConf.dll", EntryPoint="printItems", CallingConvention = CallingConvention.Cdecl)]
        static extern void printItems(item_t[] item);

        
        [DllImport("ConnectConf.dll", EntryPoint="getClientAddress", CallingConvention = CallingConvention.Cdecl)]
        static extern void getClientAddress(StringBuilder strAddress);

        /// <summary>
        /// Byte-backed so its values fit item_t.transportSize.
        /// </summary>
        public enum TRANSPORT_SIZE : byte {
	        BIT=1,
	        BYTE=2,
	        CHAR=3,
	        WORD=4,
	        INT=5,
	        DWORD=6,
	        DINT=7,
	        REAL=8,
	        };

        /// <summary>
        /// Compared with the request type from waitForRequests; any other type gets no response and
        /// no count.
        /// </summary>
        public const short daveFuncRead       = 0x04;
        public const short daveFuncWrite      = 0x05;
        
        public const Int32 daveSysInfo       = 0x03;
        public const Int32 daveSysFlags      = 0x05;
        public const Int32 daveAnaIn         = 0x06;
        public const Int32 daveAnaOut        = 0x07;
        public const Int32 daveP        = 0x80;
        public const Int32 daveInputs   = 0x81;
        public const Int32 daveOutputs  = 0x82;
        public const Int32 daveFlags    = 0x83;
        public const Int32 daveDB       = 0x84;
        public const Int32 daveDI       = 0x85;
        public const Int32 daveLocal    = 0x86;
        public const Int32 daveV        = 0x87;
        public const Int32 daveCounter  = 28;
        public const Int32 daveTimer    = 29;
        public const Int32 daveCounter200    = 30;
        public const Int32 daveTimer200     = 31;

        msgCallback msg;
        dataCallback data;

        bool disposed = false;

        public bool Stop;
        public Int64 ReadCounter, WriteCounter;

        public item_t[] Item;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ConnectConf(msgCallback mcb, dataCallback dcb)
        {
            // Stays true until run is entered.
            Stop = true;
            // A fixed 384 slots for the native side to fill; getItemCount says how many hold the
            // current request.
            Item = new item_t[384];
            msg = mcb;
            data = dcb;
            ReadCounter = 0;
            WriteCounter = 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        ~ConnectConf() {
            Dispose(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string getClientAddress()
        {
            // The native call writes the address into this buffer, which starts with capacity 25.
            StringBuilder clientAddress = new StringBuilder(25);
            getClientAddress(clientAddress);
            return clientAddress.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void run()
        {
            Int32 res, reqType = 0;
            bool redo;
            // Reset here so that a Stop left over from an earlier run does not end this one at
            // once.
            Stop = false;
            msg(0, eBgyiBA0hFJR58TGBW.e2tAhyTcku3hNRuMBs.eWlVBgAs3(8546));
            do
            {
                res = startNoDaveServer();
                if (res>0) {
                    msg(1, eBgyiBA0hFJR58TGBW.e2tAhyTcku3hNRuMBs.eWlVBgAs3(8568) + res);
                    switch(res) {
                        case 1:
                            msg(1, eBgyiBA0hFJR58TGBW.e2tAhyTcku3hNRuMBs.eWlVBgAs3(8608));
                            break;
                        case 2:
                            msg(1, eBgyiBA0hFJR58TGBW.e2tAhyTcku3hNRuMBs.eWlVBgAs3(8636));
                            break;
                        case 3:
                            msg(1, eBgyiBA0hFJR58TGBW.e2tAhyTcku3hNRuMBs.eWlVBgAs3(8664));
                            break;
                    }
                    // A fatal start code cleans up and sets Stop, so the outer loop ends instead
                    // of retrying.
                    cleanUpNoDaveServer();
                    Stop = true;
                } else if (res<0) {
                    // A negative start result cleans up and leaves Stop as it is, so the server is
                    // started again.
                    cleanUpNoDaveServer();
                } else {
                    msg(0, eBgyiBA0hFJR58TGBW.e2tAhyTcku3hNRuMBs.eWlVBgAs3(8730) + this.getClientAddress() + eBgyiBA0hFJR58TGBW.e2tAhyTcku3hNRuMBs.eWlVBgAs3(8746));
                    Stop = false;
                    do
                    {
                        Int32 status = 1;
                        res = waitForRequests(Item, ref reqType);
                        if (res>0) {
                            // Normal priority while serving a request; Lowest while idle or after
                            // a disconnect.
                            Thread.CurrentThread.Priority = ThreadPriority.Normal;
                            // Called before the response so the callback can fill or read the item
                            // buffers.
                            data(reqType, getItemCount());
                            if (reqType==daveFuncRead) {
                                ReadCounter++;
                                sendReadResponse(Item);
                            } else if (reqType==daveFuncWrite) {
                                WriteCounter++;
                                sendWriteResponse(Item);
                            }
                        } else if (res==-1) {
                            Thread.CurrentThread.Priority = ThreadPriority.Lowest;
                            msg(0, eBgyiBA0hFJR58TGBW.e2tAhyTcku3hNRuMBs.eWlVBgAs3(8770));
                            // Ends the inner loop only; the outer loop then restarts the server
                            // for the next client.
                            status = 0;
                        } else if (res==0) {
                            Thread.CurrentThread.Priority = ThreadPriority.Lowest;
                            Thread.Sleep(10);
                        }
                        // Stop set from outside is seen only after waitForRequests returns.
                        redo = status==1 && !Stop;
                    } while (redo);
                    // Runs after each client session, before the outer loop starts or leaves.
                    cleanUpNoDaveServer();
                }
            } while (!Stop);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Dispose(bool disposing)
        {
             if(!this.disposed)
             {
                 if(disposing)
                 {
                     try
                     {
                     }
                     catch (Exception ex) {
                         msg(1, ex.Message);
                     }
                 }
             }
             // The native cleanup runs on each call to Dispose(bool), from Dispose and from the
             // finalizer alike.
             cleanUpNoDaveServer();
             this.disposed=true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose() {
            Dispose(true);
            // Keeps the finalizer from calling cleanup a second time after an explicit Dispose.
            GC.SuppressFinalize(this);
        }
    }
 }
