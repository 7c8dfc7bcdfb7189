// PLC stand-in: a plain stand-in for the S7 controller, which is a device and can't be had here.
// It serves the replacement of ips7lnk.dll (stubs/ips7lnk/ips7lnk.c) in that replacement's own small
// protocol, not in the S7 protocol, on 127.0.0.1 port 102, one thread per connection:
//   request: op u8, area letter u8, DB number u16, start u32, length u32 (little-endian),
//            then for ops 2 and 6 length bytes, for op 3 one byte
//   reply:   result i32, length u32, then the bytes
//   ops:     1 read bytes, 2 write bytes, 3 write one bit (start = byte, length = bit number),
//            4 read identity text (start = which text, length = most bytes), 5 read clock,
//            6 set clock (clock: 7 x i32 year, month, day, hour, minute, second, ms)
// Result 2: the range lies outside the area, or the DB does not exist.
// It holds inputs 'E', outputs 'A' and flags 'M' (64 KiB each), timers 'T' and counters 'Z' (256
// words each), the DBs named on its command line, its identity texts and its clock.
// Start: mono PlcStandIn.exe DB10:64 DB100:256 PLCName=... (a text's key as in Keys)
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace PlcStandIn
{
    public class PlcServer
    {
        public static readonly string[] Keys = { "PLCName", "ModuleName", "PlantIdName", "CopyrightEntry",
            "ModuleSNr", "ModuleTypeName", "MMCSNr", "OEMId", "LocationDesignation" };
        public readonly Dictionary<int, byte[]> Dbs = new Dictionary<int, byte[]>();
        readonly Dictionary<char, byte[]> areas = new Dictionary<char, byte[]> {
            { 'E', new byte[65536] }, { 'A', new byte[65536] }, { 'M', new byte[65536] },
            { 'T', new byte[512] }, { 'Z', new byte[512] } };
        readonly string[] texts = new string[Keys.Length];
        TimeSpan clock;
        readonly TcpListener listener;

        public PlcServer(IPAddress address, string[] args)
        {
            for (int i = 0; i < Keys.Length; i++)
                texts[i] = "PLC stand-in " + Keys[i];
            foreach (string arg in args)
            {
                string[] kv = arg.Split(new[] { '=' }, 2);
                if (kv.Length == 2)
                    texts[Array.IndexOf(Keys, kv[0])] = kv[1];
                else
                {
                    string[] db = arg.Substring(2).Split(':');
                    Dbs[int.Parse(db[0])] = new byte[int.Parse(db[1])];
                }
            }
            listener = new TcpListener(address, 102);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    for (;;)
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        new Thread(() => Serve(client)) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException) { } // stopped
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream s = client.GetStream())
            {
                byte[] h = new byte[12];
                while (Read(s, h))
                {
                    int op = h[0], len = BitConverter.ToInt32(h, 8);
                    byte[] data = new byte[op == 2 || op == 6 ? len : op == 3 ? 1 : 0], reply;
                    if (!Read(s, data))
                        break;
                    int result;
                    lock (this)
                        result = Handle(op, (char)h[1], BitConverter.ToUInt16(h, 2), BitConverter.ToInt32(h, 4),
                            len, data, out reply);
                    s.Write(BitConverter.GetBytes(result), 0, 4);
                    s.Write(BitConverter.GetBytes(reply.Length), 0, 4);
                    s.Write(reply, 0, reply.Length);
                }
            }
        }

        static bool Read(NetworkStream s, byte[] buf)
        {
            try
            {
                for (int n = 0, k; n < buf.Length; n += k)
                    if ((k = s.Read(buf, n, buf.Length - n)) == 0)
                        return false;
                return true;
            }
            catch (System.IO.IOException)
            {
                return false;
            }
        }

        int Handle(int op, char area, int db, int start, int len, byte[] data, out byte[] reply)
        {
            reply = new byte[0];
            if (op == 4)
            {
                reply = Encoding.UTF8.GetBytes(texts[start]);
                Array.Resize(ref reply, Math.Min(reply.Length, len));
                return 0;
            }
            if (op == 5)
            {
                DateTime t = DateTime.Now + clock;
                reply = new byte[28];
                int[] v = { t.Year, t.Month, t.Day, t.Hour, t.Minute, t.Second, t.Millisecond };
                Buffer.BlockCopy(v, 0, reply, 0, 28);
                return 0;
            }
            if (op == 6)
            {
                int[] v = new int[7];
                Buffer.BlockCopy(data, 0, v, 0, 28);
                clock = new DateTime(v[0], v[1], v[2], v[3], v[4], v[5], v[6]) - DateTime.Now;
                return 0;
            }
            byte[] mem;
            if (!(area == 'D' ? Dbs.TryGetValue(db, out mem) : areas.TryGetValue(area, out mem))
                || start < 0 || len < 0 || (long)start + (op == 3 ? 1 : len) > mem.Length)
                return 2;
            if (op == 1)
            {
                reply = new byte[len];
                Array.Copy(mem, start, reply, 0, len);
            }
            else if (op == 2)
                Array.Copy(data, 0, mem, start, len);
            else if (data[0] != 0)
                mem[start] |= (byte)(1 << len);
            else
                mem[start] &= (byte)~(1 << len);
            return 0;
        }

        static void Main(string[] args)
        {
            new PlcServer(IPAddress.Loopback, args).Start();
            Console.WriteLine("PLC stand-in on 127.0.0.1:102 / SPS-Ersatz auf 127.0.0.1:102");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
