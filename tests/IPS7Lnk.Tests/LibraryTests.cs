using System;
using IPS7Lnk;
using Xunit;

namespace IPS7Lnk.Tests
{
    [Collection("PLC")]
    public class LibraryTests
    {
        [Fact]
        public void OpenAndClose()
        {
            IPS7 s7 = new IPS7();
            Assert.Equal(IPS7.Result.E_ACCESSMODE, s7.OpenEx("127.0.0.1", 0, 2, 0, 0, 5, 1000, 1000, 1000));
            Assert.True(s7.OpenEx("127.0.0.1", 0, 2, 0, 0, IPS7.AM.PG_S7300_400, 1000, 1000, 1000) >= 0);
            Assert.Equal(IPS7.Result.E_ALREADY_OPENED, s7.Open("127.0.0.1", 0, 2, 1000, 1000, 1000));
            Assert.Equal(0, s7.Close());
            Assert.Equal(IPS7.Result.E_REFNOTOPEN, s7.Close());
            Assert.True(s7.OpenS7200("127.0.0.1", 0, 1, 1000, 1000, 1000) >= 0);
            Assert.Equal(0, s7.Close());
            Assert.True(s7.OpenPG("127.0.0.1", 0, 2, 1000, 1000, 1000) >= 0);
            Assert.Equal(0, s7.Close());
        }

        [Fact]
        public void ConnectAndStatus()
        {
            IPS7 s7 = Plc.Open();
            Assert.Equal(0, s7.GetConnectStatus());
            Assert.Equal(0, s7.SetKeepAlive(100, 1000));
            Assert.Equal(1, s7.Connect());
            Assert.Equal(1, s7.GetConnectStatus());
            s7.Close();
        }

        [Fact]
        public void ConnectWithoutListenerGivesSocketError()
        {
            IPS7 s7 = new IPS7();
            s7.Open("127.0.0.2", 0, 2, 1000, 1000, 1000);
            Assert.Equal(IPS7.Result.E_SOCKERR, s7.Connect());
            Assert.Equal(111, s7.GetSockErr()); // ECONNREFUSED
            s7.Close();
        }

        [Fact]
        public void IdentityTexts()
        {
            IPS7 s7 = Plc.Open();
            string s = null;
            Assert.Equal(0, s7.GetPLCName(ref s)); Assert.Equal("Test-PLC", s);
            Assert.Equal(0, s7.GetModuleName(ref s)); Assert.Equal("CPU 1", s);
            Assert.Equal(0, s7.GetPlantIdName(ref s)); Assert.Equal("Plant 7", s);
            Assert.Equal(0, s7.GetCopyrightEntry(ref s)); Assert.Equal("(c) test", s);
            Assert.Equal(0, s7.GetModuleSNr(ref s)); Assert.Equal("S-123", s);
            Assert.Equal(0, s7.GetModuleTypeName(ref s)); Assert.Equal("CPU-T", s);
            Assert.Equal(0, s7.GetMMCSNr(ref s)); Assert.Equal("MMC-9", s);
            Assert.Equal(0, s7.GetOEMId(ref s)); Assert.Equal("OEM-5", s);
            Assert.Equal(0, s7.GetLocationDesignation(ref s)); Assert.Equal("Hall 3", s);
            s7.Close();
        }

        [Fact]
        public void SetClockThenGetIt()
        {
            IPS7 s7 = Plc.Open();
            DateTime set = new DateTime(2031, 2, 3, 4, 5, 6, 700), got = DateTime.MinValue;
            Assert.Equal(0, s7.SetPLCTime(set));
            Assert.Equal(0, s7.GetPLCTime(ref got));
            Assert.InRange((got - set).TotalSeconds, 0, 1);
            Assert.Equal(0, s7.SetPLCTime(DateTime.Now));
            s7.Close();
        }

        [Fact]
        public void BytesRoundTripOverSeveralExchanges()
        {
            IPS7 s7 = Plc.Open();
            byte[] w = new byte[600], r = new byte[600];
            for (int i = 0; i < w.Length; i++) w[i] = (byte)(i * 7);
            Assert.Equal(0, s7.Wr(IPS7.DA.Merker, 0, 100, 600, w));
            Assert.Equal(0, s7.Rd(IPS7.DA.Merker, 0, 100, 600, r));
            Assert.Equal(w, r);
            // text in a char array: one PLC byte per char, both ways
            char[] cw = "PLC text".ToCharArray(), cr = new char[8];
            Assert.Equal(0, s7.Wr(IPS7.DA.Merker, 0, 10, 8, cw));
            s7.Rd(IPS7.DA.Merker, 0, 10, 8, r);
            Assert.Equal("PLC text", System.Text.Encoding.ASCII.GetString(r, 0, 8));
            Assert.Equal(0, s7.Rd(IPS7.DA.Merker, 0, 10, 8, cr));
            Assert.Equal(cw, cr);
            s7.Close();
        }

        [Fact]
        public unsafe void WordsAndDoubleWordsKeepByteOrder()
        {
            IPS7 s7 = Plc.Open();
            Assert.Equal(0, s7.Wr(IPS7.DA.DB, 10, 0, 2, new ushort[] { 0x1234, 0xABCD }));
            byte[] raw = new byte[4];
            s7.Rd(IPS7.DA.DB, 10, 0, 4, raw);
            Assert.Equal(new byte[] { 0x12, 0x34, 0xAB, 0xCD }, raw);
            short sv = 0;
            Assert.Equal(0, s7.Wr(IPS7.DA.DB, 10, 4, (short)-2));
            Assert.Equal(0, s7.Rd(IPS7.DA.DB, 10, 4, ref sv));
            Assert.Equal(-2, sv);

            Assert.Equal(0, s7.Wr(IPS7.DA.DB, 10, 8, 0x12345678u));
            s7.Rd(IPS7.DA.DB, 10, 8, 4, raw);
            Assert.Equal(new byte[] { 0x12, 0x34, 0x56, 0x78 }, raw);
            int[] iv = new int[2];
            Assert.Equal(0, s7.Wr(IPS7.DA.DB, 10, 12, 2, new[] { -5, 70000 }));
            Assert.Equal(0, s7.Rd(IPS7.DA.DB, 10, 12, 2, iv));
            Assert.Equal(new[] { -5, 70000 }, iv);

            ushort w = 0x4142;
            ushort r = 0;
            Assert.Equal(0, s7.WrW(IPS7.DA.Flags, 0, 20, 1, &w));
            Assert.Equal(0, s7.RdW(IPS7.DA.Flags, 0, 20, 1, &r));
            Assert.Equal(0x4142, r);
            s7.Close();
        }

        [Fact]
        public void RealsRoundTrip()
        {
            IPS7 s7 = Plc.Open();
            double[] r = new double[2];
            Assert.Equal(0, s7.Wr(IPS7.DA.DB, 10, 20, 2, new[] { 1.5, -2.25 }));
            Assert.Equal(0, s7.Rd(IPS7.DA.DB, 10, 20, 2, r));
            Assert.Equal(new[] { 1.5, -2.25 }, r);
            byte[] raw = new byte[4];
            s7.Rd(IPS7.DA.DB, 10, 20, 4, raw);
            Assert.Equal(new byte[] { 0x3F, 0xC0, 0, 0 }, raw);
            s7.Close();
        }

        [Fact]
        public void StringRoundTripIsCutToItsMaximum()
        {
            IPS7 s7 = Plc.Open();
            string s = null;
            s7.Wr(IPS7.DA.DB, 100, 40, 1, new byte[] { 4 });
            Assert.Equal(0, s7.Wr(IPS7.DA.DB, 100, 40, "Hello"));
            Assert.Equal(0, s7.Rd(IPS7.DA.DB, 100, 40, 10, ref s));
            Assert.Equal("Hell", s);
            Assert.Equal(0, s7.Rd(IPS7.DA.DB, 100, 40, 2, ref s));
            Assert.Equal("He", s);
            s7.Close();
        }

        [Fact]
        public void BitsAreSetResetWrittenAndRead()
        {
            IPS7 s7 = Plc.Open();
            byte b = 9;
            s7.Wr(IPS7.DA.Output, 0, 3, 1, new byte[] { 0 });
            Assert.Equal(0, s7.SetBit(IPS7.DA.Output, 0, 3, 5));
            Assert.Equal(0, s7.WrBit(IPS7.DA.Output, 0, 3, 0, 7));
            Assert.Equal(0, s7.RdBit(IPS7.DA.Output, 0, 3, 5, ref b));
            Assert.Equal(1, b);
            byte[] raw = new byte[1];
            s7.Rd(IPS7.DA.Output, 0, 3, 1, raw);
            Assert.Equal(0x21, raw[0]);
            Assert.Equal(0, s7.ResetBit(IPS7.DA.Output, 0, 3, 5));
            uint u = 9;
            Assert.Equal(0, s7.RdBit(IPS7.DA.Output, 0, 3, 5, ref u));
            Assert.Equal(0u, u);
            Assert.Equal(IPS7.Result.E_SUPPORT_NO_BITARRAY, s7.SetBit(IPS7.DA.Timer, 0, 0, 0));
            s7.Close();
        }

        [Fact]
        public void TimersInMsAndCountersAsNumbers()
        {
            IPS7 s7 = Plc.Open();
            uint[] t = new uint[3];
            Assert.Equal(0, s7.Wr(IPS7.DA.Timer, 0, 1, 3, new uint[] { 250, 12300, 3600000 }));
            Assert.Equal(0, s7.Rd(IPS7.DA.Timer, 0, 1, 3, t));
            Assert.Equal(new uint[] { 250, 12300, 3600000 }, t);
            ushort[] words = new ushort[3];
            s7.Wr(IPS7.DA.Counter, 0, 2, (ushort)123);
            Assert.Equal(0, s7.Rd(IPS7.DA.Counter, 0, 2, 1, words));
            Assert.Equal(123, words[0]);
            s7.Close();
        }

        [Fact]
        public void ErrorsOfRanges()
        {
            IPS7 s7 = Plc.Open();
            Assert.Equal(IPS7.Result.E_PC_BUFSIZE, s7.Rd(IPS7.DA.DB, 10, 0, 4, new ushort[3]));
            Assert.Equal(IPS7.Result.E_RANGEERR, s7.Rd('X', 0, 0, 1, new byte[1]));
            Assert.Equal(0, s7.GetConnectStatus()); // refused before anything was sent
            Assert.Equal(IPS7.Result.E_NODATA, s7.Rd(IPS7.DA.DB, 11, 0, 1, new byte[1]));
            Assert.Equal(IPS7.Result.E_NODATA, s7.Rd(IPS7.DA.DB, 10, 60, 8, new byte[8]));
            s7.Close();
        }

        [Fact]
        public void RdMultiBufferedFillsRequestsForGetData()
        {
            IPS7 s7 = Plc.Open();
            s7.Wr(IPS7.DA.DB, 10, 0, 2, new short[] { -3, 0x1234 });
            s7.Wr(IPS7.DA.DB, 10, 4, 2.5);
            s7.Wr(IPS7.DA.DB, 100, 0, 1, new byte[] { 20 });
            s7.Wr(IPS7.DA.DB, 100, 0, "abc");
            IPS7RdMulti[] rq = { new IPS7RdMulti(), new IPS7RdMulti(), new IPS7RdMulti(), new IPS7RdMulti() };
            short[] words = new short[2];
            byte[] bytes = new byte[2];
            double[] reals = new double[1];
            string text = null;
            rq[0].Int16('D', 10, 0, 2, words);
            rq[1].Real('D', 10, 4, 1, reals);
            rq[2].String('D', 100, 0, 10, ref text);
            rq[3].Byte('D', 10, 1, 2, bytes); // start, then count
            Assert.Equal(0, s7.RdMultiBuffered(rq, 4));
            Assert.Equal(new short[2], words); // the values wait in the requests
            Assert.Equal(0, rq[0].GetData(words));
            Assert.Equal(new short[] { -3, 0x1234 }, words);
            Assert.Equal(0, rq[1].GetData(reals));
            Assert.Equal(2.5, reals[0]);
            Assert.Equal(0, rq[2].GetData(ref text));
            Assert.Equal("abc", text);
            Assert.Equal(0, rq[3].GetData(bytes));
            Assert.Equal(new byte[] { 0xFD, 0x12 }, bytes);
            s7.Close();
        }

        [Fact]
        public unsafe void RdMultiFillsPinnedBuffersAndKeepsEachResult()
        {
            IPS7 s7 = Plc.Open();
            s7.Wr(IPS7.DA.Timer, 0, 20, 2, new uint[] { 500, 7000 });
            s7.Wr(IPS7.DA.Input, 0, 10, 2, new byte[] { 0xA5, 0x03 });
            IPS7RdMulti[] rq = { new IPS7RdMulti(), new IPS7RdMulti(), new IPS7RdMulti(), new IPS7RdMulti(), new IPS7RdMulti() };
            uint[] times = new uint[2];
            byte[] bits = new byte[4], none = new byte[1];
            short wrong = 0;
            fixed (uint* pt = times)
            fixed (byte* pb = bits)
            fixed (byte* pn = none)
            {
                rq[0].Timer('T', 0, 20, 2, times);
                rq[1].Bit('E', 0, 10, 6, 4, bits);
                rq[2].Bit('T', 0, 0, 0, 1, none);
                rq[3].Byte('D', 99, 0, 1, ref none[0]);
                rq[4].Word('D', 10, 0, 1, ref wrong);
                rq[4].PcDataType = (int)PCDataType.STRING;
                Assert.Equal(0, s7.RdMulti(rq, 5));
            }
            Assert.Equal(new uint[] { 500, 7000 }, times);
            Assert.Equal(new byte[] { 0, 1, 1, 1 }, bits);
            Assert.Equal(new[] { 0, 0, IPS7.Result.E_SUPPORT_NO_BITARRAY, IPS7.Result.E_NODATA, IPS7.Result.E_PC_S7_DATATYPE_BAD_REL },
                Array.ConvertAll(rq, r => r.Result));

            // an array that the collector may move (set up on a thread of its own, so that no stack
            // of this one holds it) is still filled
            byte[][] held = new byte[1][];
            System.Threading.Thread t = new System.Threading.Thread(() => rq[1].Bit('E', 0, 10, 6, 4, held[0] = new byte[4]));
            t.Start();
            t.Join();
            GC.Collect();
            Assert.Equal(0, s7.RdMulti(new[] { rq[1] }, 1));
            Assert.Equal(new byte[] { 0, 1, 1, 1 }, held[0]);
            s7.Close();
        }

        [Fact]
        public void RdMultiCalcPacketCntCountsExchanges()
        {
            IPS7 s7 = Plc.Open();
            IPS7RdMulti[] rq = { new IPS7RdMulti(), new IPS7RdMulti() };
            byte[] big = new byte[500];
            rq[0].Byte('M', 0, 0, 500, ref big[0]);
            rq[1].Word('D', 10, 0, 10, new ushort[10]);
            Assert.Equal(4, s7.RdMultiCalcPacketCnt(rq, 2));
            s7.Close();
        }

        [Fact]
        public void RdMultiBufferedRefusesABatchWithAShortArray()
        {
            IPS7 s7 = Plc.Open();
            IPS7RdMulti[] rq = { new IPS7RdMulti(), new IPS7RdMulti() };
            rq[0].Byte('D', 10, 0, 1, new byte[1]);
            Assert.Equal(IPS7.Result.E_PC_BUFSIZE, rq[1].Word('D', 10, 0, 4, new short[2]));
            Assert.Equal(IPS7.Result.E_PC_BUFSIZE, s7.RdMultiBuffered(rq, 2));
            Assert.Equal(IPS7.Result.E_NOT_YET_PROCESSED, rq[0].Result);
            Assert.Equal(IPS7.Result.E_PC_BUFSIZE, rq[1].Result);
            Assert.Equal(0, s7.GetConnectStatus());
            s7.Close();
        }
    }
}
