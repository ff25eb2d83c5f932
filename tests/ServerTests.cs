/*
 * Runs the program against its simulator object in a separate process and drives it over TCP: a
 * COTP connection request, an S7 communication setup, one write job and one read job. It then
 * checks the bytes of each reply and the counter line the program prints on exit. Small helpers
 * build the item, parameter and job bytes and read whole TPKT packets back.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

// Starts bin/MYCONF.exe as a user does and talks to it as an S7 client over ISO-on-TCP.
public class ServerTests
{
    const byte DB = 0x84, Inputs = 0x81, Outputs = 0x82, Bit = 1, Byte = 2;

    [Fact]
    public void ClientWritesAndReadsThroughTheProgram()
    {
        // Binding port 0 lets the system pick a free port; the listener is stopped so the program
        // can bind it, and the number reaches it through CONNECTCONF_PORT.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        ProcessStartInfo start = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "MYCONF.exe"));
        start.UseShellExecute = false;
        // Standard input is redirected so the test can send the line that ends Console.ReadLine in
        // Main.
        start.RedirectStandardInput = true;
        start.RedirectStandardOutput = true;
        start.EnvironmentVariables["CONNECTCONF_PORT"] = port.ToString();
        using (Process program = Process.Start(start))
        {
            try
            {
                using (TcpClient client = Connect(port))
                {
                    NetworkStream stream = client.GetStream();
                    // Byte 5 of the reply is the COTP PDU type after the 4-byte TPKT header and
                    // the length byte; 0xD0 is connection confirm.
                    Assert.Equal(0xD0, Exchange(stream, new byte[] { 3, 0, 0, 22, 17, 0xE0, 0, 0, 0, 1, 0, 0xC0, 1, 10, 0xC1, 2, 1, 0, 0xC2, 2, 1, 2 })[5]);
                    // In an S7 ack-data reply the 12-byte header ends at byte 18, so byte 19 is
                    // the first parameter byte, the echoed setup function 0xF0.
                    Assert.Equal(0xF0, Exchange(stream, Job(new byte[] { 0xF0, 0, 0, 1, 0, 1, 1, 0xE0 }, new byte[0]))[19]);

                    // Write data per item: return code 0, transport size (4 with a length in bits
                    // for bytes, 3 for a bit), a 16-bit length, the data, and a fill byte after an
                    // odd length except on the last item; 1,2,3 go to DB1.0, 0x5A to input byte 4
                    // and 1 to input bit 5.3.
                    byte[] write = Exchange(stream, Job(
                        Items(5, Item(Byte, 3, 1, DB, 0), Item(Byte, 1, 0, Inputs, 4), Item(Bit, 1, 0, Inputs, 5, 3)),
                        new byte[] { 0, 4, 0, 24, 1, 2, 3, 0, 0, 4, 0, 8, 0x5A, 0, 0, 3, 0, 1, 1 }));
                    // From byte 21, after the header, function and item count, there is one return
                    // code per item; 0xFF for all three.
                    Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF }, write.Skip(21).ToArray());

                    byte[] read = Exchange(stream, Job(
                        Items(4, Item(Byte, 3, 1, DB, 0), Item(Byte, 1, 0, Outputs, 4), Item(Bit, 1, 0, Outputs, 5, 3),
                            Item(Byte, 1, 0, Inputs, 4), Item(Byte, 1, 1, DB, 70000)),
                        new byte[0]));
                    // Output byte 4 reads 0x5A and output bit 5.3 reads 1 because the simulator
                    // object copies inputs to outputs before each output read; the input read gets
                    // 0x0A since serveItem has no input read, and DB byte 70000 gets 0x05 because
                    // the 65536-byte block throws on that index.
                    Assert.Equal(new byte[] { 0xFF, 4, 0, 24, 1, 2, 3, 0, 0xFF, 4, 0, 8, 0x5A, 0, 0xFF, 3, 0, 1, 1, 0,
                        0x0A, 0, 0, 0, 0x05, 0, 0, 0 }, read.Skip(21).ToArray());
                }
                program.StandardInput.WriteLine();
                Assert.True(program.WaitForExit(10000));
                Assert.Equal(0, program.ExitCode);
                // One read and one write are expected, though the jobs carried five and three
                // items.
                Assert.Contains("reads: 1, writes: 1", program.StandardOutput.ReadToEnd());
            }
            finally
            {
                if (!program.HasExited)
                    program.Kill();
            }
        }
    }

    static TcpClient Connect(int port)
    {
        // Retries while the program starts: attempts 0 to 99 swallow a SocketException and wait
        // 100 ms, and the 101st failure propagates.
        for (int attempt = 0; ; attempt++)
        {
            try
            {
                return new TcpClient("127.0.0.1", port);
            }
            catch (SocketException) when (attempt < 100)
            {
                Thread.Sleep(100);
            }
        }
    }

    /// <summary>
    /// The address is in bits over three bytes: byte 5 bit 3 gives 43 (0x00002B), byte 70000 gives
    /// 560000 (0x088B80); count and DB number fill only the low byte of their two-byte fields, so
    /// both must stay below 256.
    /// </summary>
    static byte[] Item(byte transportSize, int count, int db, byte area, int bytepos, int bitpos = 0)
    {
        int address = bytepos * 8 + bitpos;
        return new byte[] { 0x12, 10, 0x10, transportSize, 0, (byte)count, 0, (byte)db, area,
            (byte)(address >> 16), (byte)(address >> 8), (byte)address };
    }

    static byte[] Items(byte function, params byte[][] items)
    {
        return new byte[] { function, (byte)items.Length }.Concat(items.SelectMany(item => item)).ToArray();
    }

    // TPKT, COTP data and an S7 job header before the parameters and data.
    static byte[] Job(byte[] parameters, byte[] data)
    {
        // 17 header bytes: TPKT 4, COTP data 3 and the 10-byte job header with PDU reference 1 and
        // the parameter and data lengths.
        int length = 17 + parameters.Length + data.Length;
        return new byte[] { 3, 0, (byte)(length >> 8), (byte)length, 2, 0xF0, 0x80, 0x32, 1, 0, 0, 0, 1,
            (byte)(parameters.Length >> 8), (byte)parameters.Length, (byte)(data.Length >> 8), (byte)data.Length }
            .Concat(parameters).Concat(data).ToArray();
    }

    static byte[] Exchange(NetworkStream stream, byte[] packet)
    {
        stream.Write(packet, 0, packet.Length);
        stream.ReadTimeout = 10000;
        byte[] header = ReadExactly(stream, 4);
        // The TPKT length in bytes 2 and 3 counts the header too, so 4 is taken off for the rest.
        return header.Concat(ReadExactly(stream, (header[2] << 8 | header[3]) - 4)).ToArray();
    }

    static byte[] ReadExactly(NetworkStream stream, int count)
    {
        byte[] buffer = new byte[count];
        for (int read = 0; read < count; )
        {
            // Read can return fewer bytes than asked, hence the loop; 0 means the program closed
            // the connection.
            int n = stream.Read(buffer, read, count - read);
            Assert.True(n > 0, "the program closed the connection");
            read += n;
        }
        return buffer;
    }
}
