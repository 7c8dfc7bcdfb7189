/*
 * Sets up one item of a batch read and later hands the values back to the caller. Each public
 * setup method takes its S7 value kind from its name and its PC element kind from its parameter's
 * type. It passes both through SD and SetData to fill Rq and size m_Buf, then calls pP to point
 * Rq.Data at the caller's storage. Once Rq.Result holds 0, GetData copies m_BufLen bytes from
 * m_Buf into the destination it is given. A setup must come before GetData, because only a setup
 * fixes m_BufLen and the size of m_Buf. The properties read and write Rq's fields directly.
 */
using System;
using System.Runtime.InteropServices;

namespace IPS7Lnk
{
    /// <summary>
    /// Holds the settings for one item of a batch read: memory area, block number, start address,
    /// count and the kind of value, plus where the result goes. Each setup method fills in Rq and
    /// then points Rq.Data at the caller's variable or at the first element of the caller's array,
    /// which stays pinned until the next setup or until the request is collected.
    /// GetData later copies from m_Buf into a destination that the caller passes in again.
    /// </summary>
    public class IPS7RdMulti
    {
        /// <summary>
        /// A setup overwrites DataArea, DataType, DBNr, Cnt, Start, StartBit and PcDataType. It
        /// leaves Result and the user-data fields as they were, so a Result from an earlier read
        /// survives into the next setup.
        /// </summary>
        internal IPS7_RQ_MULTI Rq = new IPS7_RQ_MULTI();
        /// <summary>
        /// Every setup except String sets this. A scalar ref gives 0; an array gives 0 or
        /// IPS7.Result.E_PC_BUFSIZE from the element-count check. String leaves the old value in
        /// place.
        /// </summary>
        internal int m_ErrMemSize;           //Values not matching data or value size
        internal int m_Index;                //Array cnt Index
        /// <summary>
        /// Number of bytes MemCpy moves: the PCDtSize entry for the PC element kind times Cnt.
        /// Every setup computes it again.
        /// </summary>
        internal int m_BufLen;

        /// <summary>
        /// Bytes per PC element, indexed by the integer value of PCDataType. A PCDataType whose
        /// value is 8 or more throws IndexOutOfRangeException in SetData, after Rq's fields have
        /// already been written.
        /// </summary>
        internal int[] PCDtSize = { 1, 2, 2, 4, 4, 4, 8, 1 };

        /// <summary>
        /// Staging buffer that GetData copies from. It starts at one byte, and SetData only
        /// replaces it with a larger array, never a smaller one. After a setup it holds at least
        /// m_BufLen bytes and may hold more; MemCpy ignores anything past m_BufLen.
        /// </summary>
        internal byte[] m_Buf = new byte[1];

        /// <summary>
        /// Pins the caller's array that Rq.Data points into, so that the collector cannot move it
        /// before the read. Freed by the next setup and when the request is collected.
        /// </summary>
        internal GCHandle m_Pin;

        /// <summary>
        /// Result starts at -1, so GetData copies nothing and returns -1 until a read has stored 0
        /// in Result.
        /// </summary>
        public IPS7RdMulti()
        {
            Rq.Result= -1;
            m_ErrMemSize = 0;
            m_BufLen = 0;
        }

        /// <summary>
        /// Frees the pin if the object is collected while an array is still pinned. Without this
        /// the array would stay fixed in the heap for as long as the process runs.
        /// </summary>
        ~IPS7RdMulti()
        {
            if (m_Pin.IsAllocated) m_Pin.Free();
        }

        /// <summary>
        /// Each overload stores the address of the caller's variable in Rq.Data. There is one
        /// overload per element type so that scalar refs resolve without a cast. Such a variable is
        /// not pinned here: a ref into an array must stay fixed by the caller until the read is done.
        /// </summary>
        unsafe private void pP(ref byte Buf) { fixed (byte* pP = &Buf) { Rq.Data = pP; } }
        unsafe private void pP(ref sbyte Buf) { fixed (sbyte* pP = &Buf) { Rq.Data = pP; } }
        unsafe private void pP(ref char Buf) { fixed (char* pP = &Buf) { Rq.Data = pP; } }
        unsafe private void pP(ref ushort Buf) { fixed (ushort* pP = &Buf) { Rq.Data = pP; } }
        unsafe private void pP(ref short Buf) { fixed (short* pP = &Buf) { Rq.Data = pP; } }
        unsafe private void pP(ref uint Buf) { fixed (uint* pP = &Buf) { Rq.Data = pP; } }
        unsafe private void pP(ref int Buf) { fixed (int* pP = &Buf) { Rq.Data = pP; } }
        unsafe private void pP(ref float Buf) { fixed (float* pP = &Buf) { Rq.Data = pP; } }
        unsafe private void pP(ref double Buf) { fixed (double* pP = &Buf) { Rq.Data = pP; } }
        /// <summary>
        /// An array is pinned in m_Pin, and Rq.Data points at its first element.
        /// </summary>
        unsafe private void pP(Array Buf) { m_Pin = GCHandle.Alloc(Buf, GCHandleType.Pinned); Rq.Data = (void*)m_Pin.AddrOfPinnedObject(); }

        /// <summary>
        /// Copies the request settings into Rq and sizes m_Buf for them. Each setup calls this
        /// before pP, and the order matters: the pin freed here is the previous one, and calling pP
        /// first would free the array it had just pinned. Example: an element size of 4 with Cnt 10
        /// gives m_BufLen 40. A 16-byte m_Buf is then replaced by a 40-byte array, while a 64-byte
        /// one is kept.
        /// </summary>
        private void SetData(char DataArea, int DBNr, int Cnt, int Start, int StartBit, int S7DataType, PCDataType PCDataType)
        {
            Rq.DataArea = DataArea;
            Rq.DataType = S7DataType;
            Rq.DBNr = DBNr;
            Rq.Cnt = Cnt;
            Rq.Start = Start;
            Rq.StartBit = StartBit;
            Rq.PcDataType = (int)PCDataType;
            if (m_Pin.IsAllocated) m_Pin.Free();
            // A Cnt of 0 gives m_BufLen 0, and GetData then copies nothing.
            m_BufLen = PCDtSize[(int)PCDataType] * Cnt;
            // A new array starts zeroed. A kept array still holds bytes from an earlier request
            // until they are overwritten.
            if (m_Buf.GetLength(0) < m_BufLen)
                m_Buf = new byte[m_BufLen];
        }

        /// <summary>
        /// SD only forwards to SetData. The helpers below go through it, each fixing one S7DataType
        /// constant.
        /// </summary>
        private void SD(char DataArea, int DBNr, int Cnt, int Start, int StartBit, int S7DataType, PCDataType PCDataType)
        { SetData(DataArea, DBNr, Cnt, Start, StartBit, S7DataType, PCDataType); }

        /// <summary>
        /// SDBit is the only helper that forwards StartBit; every other helper passes 0. A bit
        /// offset can therefore reach Rq only through Bit.
        /// </summary>
        private void SDBit(char DataArea, int DBNr, int Cnt, int Start, int StartBit, PCDataType PCDataType)
        { SD(DataArea, DBNr, Cnt, Start, StartBit, S7DataTypes.IPS7_BIT, PCDataType); }

        private void SDByte(char DataArea, int DBNr, int Cnt, int Start, PCDataType PCDataType)
        { SD(DataArea, DBNr, Cnt, Start, 0, S7DataTypes.IPS7_BYTE, PCDataType); }

        private void SDWord(char DataArea, int DBNr, int Cnt, int Start, PCDataType PCDataType)
        { SD(DataArea, DBNr, Cnt, Start, 0, S7DataTypes.IPS7_WORD, PCDataType); }
        private void SDInt16(char DataArea, int DBNr, int Cnt, int Start, PCDataType PCDataType)
        { SD(DataArea, DBNr, Cnt, Start, 0, S7DataTypes.IPS7_INT, PCDataType); }

        private void SDDWord(char DataArea, int DBNr, int Cnt, int Start, PCDataType PCDataType)
        { SD(DataArea, DBNr, Cnt, Start, 0, S7DataTypes.IPS7_DWORD, PCDataType); }
        private void SDInt32(char DataArea, int DBNr, int Cnt, int Start, PCDataType PCDataType)
        { SD(DataArea, DBNr, Cnt, Start, 0, S7DataTypes.IPS7_DINT, PCDataType); }

        private void SDReal(char DataArea, int DBNr, int Cnt, int Start, PCDataType PCDataType)
        { SD(DataArea, DBNr, Cnt, Start, 0, S7DataTypes.IPS7_REAL, PCDataType); }

        private void SDTimer(char DataArea, int DBNr, int Cnt, int Start, PCDataType PCDataType)
        { SD(DataArea, DBNr, Cnt, Start, 0, S7DataTypes.IPS7_TIMER, PCDataType); }

        private void SDCounter(char DataArea, int DBNr, int Cnt, int Start, PCDataType PCDataType)
        { SD(DataArea, DBNr, Cnt, Start, 0, S7DataTypes.IPS7_COUNTER, PCDataType); }

        private void SDString(char DataArea, int DBNr, int Cnt, int Start, PCDataType PCDataType)
        { SD(DataArea, DBNr, Cnt, Start, 0, S7DataTypes.IPS7_STRING, PCDataType); }

        /// <summary>
        /// Copies m_BufLen bytes from src to dst, picking the direction from the two addresses so
        /// that overlapping ranges still come out right. With src above dst it copies forward from
        /// the first byte. With src below dst it copies backward from the last byte. For src 100,
        /// dst 102 and 4 bytes, byte 103 goes to 105 before 103 is overwritten. Equal addresses
        /// copy nothing. dst needs room for m_BufLen bytes, because the count comes from the last
        /// setup and not from the destination.
        /// </summary>
        unsafe internal void MemCpy(void* src, void* dst)
        {
            byte* dsrc = (byte*)src;
            byte* ddst = (byte*)dst;

            int cnt = m_BufLen;

            // For two separate arrays both branches give the same bytes; the direction only
            // matters when the ranges overlap.
            if (dsrc > ddst)
            {
                while (cnt-- != 0)
                    *ddst++ = *dsrc++;
            }
            else if (dsrc < ddst)
            {
                // Both pointers move one past the end, so the pre-decrement in the loop handles
                // the last byte first.
                dsrc += cnt;
                ddst += cnt;
                while (cnt-- != 0)
                    * --ddst = *--dsrc;
            }
        }


        /// <summary>
        /// Each GetData copies only when Rq.Result is 0, and every overload returns Rq.Result; a
        /// nonzero Result leaves the destination untouched. The copy reads m_Buf, not Rq.Data, so
        /// the destination here need not be the one given at setup. After a setup with a 2-byte
        /// element and Cnt 3, six bytes are written starting at the given address.
        /// </summary>
        unsafe public int GetData(ref byte Buf) { if (Rq.Result == 0) { fixed (byte* pP = m_Buf) { fixed (byte* pB = &Buf) { MemCpy(pP, pB); } } } return Rq.Result; }
        /// <summary>
        /// The array is fixed only for the copy. Because fixed gives a null pointer for a null or
        /// empty array, the array must be non-empty and span at least m_BufLen bytes.
        /// </summary>
        unsafe public int GetData(byte[] Buf) { if (Rq.Result == 0) { fixed (byte* pP = m_Buf) { fixed (byte* pB = Buf) { MemCpy(pP, pB); } } } return Rq.Result; }
        unsafe public int GetData(ref sbyte Buf) { if (Rq.Result == 0) { fixed (byte* pP = m_Buf) { fixed (sbyte* pB = &Buf) { MemCpy(pP, pB); } } } return Rq.Result; }
        unsafe public int GetData(sbyte[] Buf) { if (Rq.Result == 0) { fixed (byte* pP = m_Buf) { fixed (sbyte* pB = Buf) { MemCpy(pP, pB); } } } return Rq.Result; }
        unsafe public int GetData(ref char Buf) { if (Rq.Result == 0) { fixed (byte* pP = m_Buf) { fixed (char* pB = &Buf) { MemCpy(pP, pB); } } } return Rq.Result; }
        unsafe public int GetData(char[] Buf) { if (Rq.Result == 0) { fixed (byte* pP = m_Buf) { fixed (char* pB = Buf) { MemCpy(pP, pB); } } } return Rq.Result; }
        unsafe public int GetData(ref short Buf) { if (Rq.Result == 0) { fixed (byte* pP = m_Buf) { fixed (short* pB = &Buf) { MemCpy(pP, pB); } } } return Rq.Result; }
        unsafe public int GetData(short[] Buf) { if (Rq.Result == 0) { fixed (byte* pP = m_Buf) { fixed (short* pB = Buf) { MemCpy(pP, pB); } } } return Rq.Result; }
        unsafe public int GetData(ref ushort Buf) { if (Rq.Result == 0) { fixed (byte* pP = m_Buf) { fixed (ushort* pB = &Buf) { MemCpy(pP, pB); } } } return Rq.Result; }
        unsafe public int GetData(ushort[] Buf) { if (Rq.Result == 0) { fixed (byte* pP = m_Buf) { fixed (ushort* pB = Buf) { MemCpy(pP, pB); } } } return Rq.Result; }
        unsafe public int GetData(ref int Buf) { if (Rq.Result == 0) { fixed (byte* pP = m_Buf) { fixed (int* pB = &Buf) { MemCpy(pP, pB); } } } return Rq.Result; }
        unsafe public int GetData(int[] Buf) { if (Rq.Result == 0) { fixed (byte* pP = m_Buf) { fixed (int* pB = Buf) { MemCpy(pP, pB); } } } return Rq.Result; }
        unsafe public int GetData(ref uint Buf) { if (Rq.Result == 0) { fixed (byte* pP = m_Buf) { fixed (uint* pB = &Buf) { MemCpy(pP, pB); } } } return Rq.Result; }
        unsafe public int GetData(uint[] Buf) { if (Rq.Result == 0) { fixed (byte* pP = m_Buf) { fixed (uint* pB = Buf) { MemCpy(pP, pB); } } } return Rq.Result; }
        unsafe public int GetData(ref float Buf) { if (Rq.Result == 0) { fixed (byte* pP = m_Buf) { fixed (float* pB = &Buf) { MemCpy(pP, pB); } } } return Rq.Result; }
        unsafe public int GetData(float[] Buf) { if (Rq.Result == 0) { fixed (byte* pP = m_Buf) { fixed (float* pB = Buf) { MemCpy(pP, pB); } } } return Rq.Result; }
        unsafe public int GetData(ref double Buf) { if (Rq.Result == 0) { fixed (byte* pP = m_Buf) { fixed (double* pB = &Buf) { MemCpy(pP, pB); } } } return Rq.Result; }
        unsafe public int GetData(double[] Buf) { if (Rq.Result == 0) { fixed (byte* pP = m_Buf) { fixed (double* pB = Buf) { MemCpy(pP, pB); } } } return Rq.Result; }
        /// <summary>
        /// m_Buf is read as a zero-terminated run of signed bytes. A new string is built from the
        /// bytes before the first 0, without regard to m_BufLen, and Buf is replaced rather than
        /// filled in place.
        /// </summary>
        unsafe public int GetData(ref string Buf) { if (Rq.Result == 0) { fixed (byte* pP = m_Buf) { Buf = new string((sbyte*)pP); } } return Rq.Result; }


        /// <summary>
        /// Bit sends S7 kind IPS7_BIT and passes StartBit on. The destination type picks the PC
        /// kind: BYTE for byte and sbyte, INT16 for short and char, WORD16 for ushort, INT32 for
        /// int, WORD32 for uint, and FLOAT or DOUBLE for float or double. The public order (Start,
        /// StartBit, Cnt) differs from SDBit's (Cnt, Start, StartBit), and the call reorders the
        /// arguments. A scalar ref skips any size check and returns 0.
        /// </summary>
        public int Bit(char DataArea, int DBNr, int Start, int StartBit, int Cnt, ref byte Buf)
        { SDBit(DataArea, DBNr, Cnt, Start, StartBit, PCDataType.BYTE); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        /// <summary>
        /// Array overloads pin the array and point Rq.Data at its first element. A null array throws
        /// NullReferenceException after Rq has already been changed. The -20 check compares the
        /// element count with Cnt, so an empty array gives -20 for any Cnt above 0.
        /// </summary>
        public int Bit(char DataArea, int DBNr, int Start, int StartBit, int Cnt, byte[] Buf)
        { SDBit(DataArea, DBNr, Cnt, Start, StartBit, PCDataType.BYTE); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        /// <summary>
        /// sbyte shares PCDataType.BYTE with byte, so m_BufLen is the same and GetData copies the
        /// same bytes, which then read as signed values.
        /// </summary>
        public int Bit(char DataArea, int DBNr, int Start, int StartBit, int Cnt, ref sbyte Buf)
        { SDBit(DataArea, DBNr, Cnt, Start, StartBit, PCDataType.BYTE); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        /// <summary>
        /// In every array overload, SetData and pP run before the count check. An array that is too
        /// short is still pinned and referenced by Rq.Data when E_PC_BUFSIZE is returned.
        /// </summary>
        public int Bit(char DataArea, int DBNr, int Start, int StartBit, int Cnt, sbyte[] Buf)
        { SDBit(DataArea, DBNr, Cnt, Start, StartBit, PCDataType.BYTE); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        /// <summary>
        /// char and short both map to INT16, so a char destination gets the same 2-byte patterns a
        /// short would.
        /// </summary>
        public int Bit(char DataArea, int DBNr, int Start, int StartBit, int Cnt, ref char Buf)
        { SDBit(DataArea, DBNr, Cnt, Start, StartBit, PCDataType.INT16); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Bit(char DataArea, int DBNr, int Start, int StartBit, int Cnt, char[] Buf)
        { SDBit(DataArea, DBNr, Cnt, Start, StartBit, PCDataType.INT16); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int Bit(char DataArea, int DBNr, int Start, int StartBit, int Cnt, ref short Buf)
        { SDBit(DataArea, DBNr, Cnt, Start, StartBit, PCDataType.INT16); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Bit(char DataArea, int DBNr, int Start, int StartBit, int Cnt, short[] Buf)
        { SDBit(DataArea, DBNr, Cnt, Start, StartBit, PCDataType.INT16); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        /// <summary>
        /// ushort uses WORD16 while short uses INT16; the two overloads differ only in
        /// Rq.PcDataType.
        /// </summary>
        public int Bit(char DataArea, int DBNr, int Start, int StartBit, int Cnt, ref ushort Buf)
        { SDBit(DataArea, DBNr, Cnt, Start, StartBit, PCDataType.WORD16); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Bit(char DataArea, int DBNr, int Start, int StartBit, int Cnt, ushort[] Buf)
        { SDBit(DataArea, DBNr, Cnt, Start, StartBit, PCDataType.WORD16); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int Bit(char DataArea, int DBNr, int Start, int StartBit, int Cnt, ref int Buf)
        { SDBit(DataArea, DBNr, Cnt, Start, StartBit, PCDataType.INT32); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Bit(char DataArea, int DBNr, int Start, int StartBit, int Cnt, int[] Buf)
        { SDBit(DataArea, DBNr, Cnt, Start, StartBit, PCDataType.INT32); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int Bit(char DataArea, int DBNr, int Start, int StartBit, int Cnt, ref uint Buf)
        { SDBit(DataArea, DBNr, Cnt, Start, StartBit, PCDataType.WORD32); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Bit(char DataArea, int DBNr, int Start, int StartBit, int Cnt, uint[] Buf)
        { SDBit(DataArea, DBNr, Cnt, Start, StartBit, PCDataType.WORD32); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int Bit(char DataArea, int DBNr, int Start, int StartBit, int Cnt, ref float Buf)
        { SDBit(DataArea, DBNr, Cnt, Start, StartBit, PCDataType.FLOAT); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Bit(char DataArea, int DBNr, int Start, int StartBit, int Cnt, float[] Buf)
        { SDBit(DataArea, DBNr, Cnt, Start, StartBit, PCDataType.FLOAT); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int Bit(char DataArea, int DBNr, int Start, int StartBit, int Cnt, ref double Buf)
        { SDBit(DataArea, DBNr, Cnt, Start, StartBit, PCDataType.DOUBLE); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Bit(char DataArea, int DBNr, int Start, int StartBit, int Cnt, double[] Buf)
        { SDBit(DataArea, DBNr, Cnt, Start, StartBit, PCDataType.DOUBLE); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }

        /// <summary>
        /// Byte, Word, Int16, DWord, Int32, Real, Timer and Counter differ only in the S7 kind
        /// their helper sets, and all fix StartBit at 0. The overload's element type still picks
        /// the PC kind. The array check compares element counts, not bytes: a double[] of 4 with
        /// Cnt 4 passes, and m_BufLen is then 4 times the DOUBLE entry of PCDtSize.
        /// </summary>
        public int Byte(char DataArea, int DBNr, int Start, int Cnt, ref byte Buf)
        { SDByte(DataArea, DBNr, Cnt, Start, PCDataType.BYTE); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Byte(char DataArea, int DBNr, int Start, int Cnt, byte[] Buf)
        { SDByte(DataArea, DBNr, Cnt, Start, PCDataType.BYTE); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int Byte(char DataArea, int DBNr, int Start, int Cnt, ref sbyte Buf)
        { SDByte(DataArea, DBNr, Cnt, Start, PCDataType.BYTE); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Byte(char DataArea, int DBNr, int Start, int Cnt, sbyte[] Buf)
        { SDByte(DataArea, DBNr, Cnt, Start, PCDataType.BYTE); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        /// <summary>
        /// With a short destination the element size comes from INT16, so m_BufLen is Cnt times
        /// that entry, not Cnt bytes.
        /// </summary>
        public int Byte(char DataArea, int DBNr, int Start, int Cnt, ref short Buf)
        { SDByte(DataArea, DBNr, Cnt, Start, PCDataType.INT16); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Byte(char DataArea, int DBNr, int Start, int Cnt, short[] Buf)
        { SDByte(DataArea, DBNr, Cnt, Start, PCDataType.INT16); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int Byte(char DataArea, int DBNr, int Start, int Cnt, ref char Buf)
        { SDByte(DataArea, DBNr, Cnt, Start, PCDataType.INT16); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Byte(char DataArea, int DBNr, int Start, int Cnt, char[] Buf)
        { SDByte(DataArea, DBNr, Cnt, Start, PCDataType.INT16); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int Byte(char DataArea, int DBNr, int Start, int Cnt, ref ushort Buf)
        { SDByte(DataArea, DBNr, Cnt, Start, PCDataType.WORD16); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Byte(char DataArea, int DBNr, int Start, int Cnt, ushort[] Buf)
        { SDByte(DataArea, DBNr, Cnt, Start, PCDataType.WORD16); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int Byte(char DataArea, int DBNr, int Start, int Cnt, ref int Buf)
        { SDByte(DataArea, DBNr, Cnt, Start, PCDataType.INT32); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Byte(char DataArea, int DBNr, int Start, int Cnt, int[] Buf)
        { SDByte(DataArea, DBNr, Cnt, Start, PCDataType.INT32); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int Byte(char DataArea, int DBNr, int Start, int Cnt, ref uint Buf)
        { SDByte(DataArea, DBNr, Cnt, Start, PCDataType.WORD32); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Byte(char DataArea, int DBNr, int Start, int Cnt, uint[] Buf)
        { SDByte(DataArea, DBNr, Cnt, Start, PCDataType.WORD32); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int Byte(char DataArea, int DBNr, int Start, int Cnt, ref float Buf)
        { SDByte(DataArea, DBNr, Cnt, Start, PCDataType.FLOAT); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Byte(char DataArea, int DBNr, int Start, int Cnt, float[] Buf)
        { SDByte(DataArea, DBNr, Cnt, Start, PCDataType.FLOAT); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int Byte(char DataArea, int DBNr, int Start, int Cnt, ref double Buf)
        { SDByte(DataArea, DBNr, Cnt, Start, PCDataType.DOUBLE); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Byte(char DataArea, int DBNr, int Start, int Cnt, double[] Buf)
        { SDByte(DataArea, DBNr, Cnt, Start, PCDataType.DOUBLE); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }

        /// <summary>
        /// Word has no byte or sbyte destination; the smallest PC kind it selects is INT16.
        /// </summary>
        public int Word(char DataArea, int DBNr, int Start, int Cnt, ref short Buf)
        { SDWord(DataArea, DBNr, Cnt, Start, PCDataType.INT16); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Word(char DataArea, int DBNr, int Start, int Cnt, short[] Buf)
        { SDWord(DataArea, DBNr, Cnt, Start, PCDataType.INT16); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int Word(char DataArea, int DBNr, int Start, int Cnt, ref char Buf)
        { SDWord(DataArea, DBNr, Cnt, Start, PCDataType.INT16); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Word(char DataArea, int DBNr, int Start, int Cnt, char[] Buf)
        { SDWord(DataArea, DBNr, Cnt, Start, PCDataType.INT16); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int Word(char DataArea, int DBNr, int Start, int Cnt, ref ushort Buf)
        { SDWord(DataArea, DBNr, Cnt, Start, PCDataType.WORD16); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Word(char DataArea, int DBNr, int Start, int Cnt, ushort[] Buf)
        { SDWord(DataArea, DBNr, Cnt, Start, PCDataType.WORD16); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int Word(char DataArea, int DBNr, int Start, int Cnt, ref int Buf)
        { SDWord(DataArea, DBNr, Cnt, Start, PCDataType.INT32); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Word(char DataArea, int DBNr, int Start, int Cnt, int[] Buf)
        { SDWord(DataArea, DBNr, Cnt, Start, PCDataType.INT32); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int Word(char DataArea, int DBNr, int Start, int Cnt, ref uint Buf)
        { SDWord(DataArea, DBNr, Cnt, Start, PCDataType.WORD32); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Word(char DataArea, int DBNr, int Start, int Cnt, uint[] Buf)
        { SDWord(DataArea, DBNr, Cnt, Start, PCDataType.WORD32); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int Word(char DataArea, int DBNr, int Start, int Cnt, ref float Buf)
        { SDWord(DataArea, DBNr, Cnt, Start, PCDataType.FLOAT); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Word(char DataArea, int DBNr, int Start, int Cnt, float[] Buf)
        { SDWord(DataArea, DBNr, Cnt, Start, PCDataType.FLOAT); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int Word(char DataArea, int DBNr, int Start, int Cnt, ref double Buf)
        { SDWord(DataArea, DBNr, Cnt, Start, PCDataType.DOUBLE); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Word(char DataArea, int DBNr, int Start, int Cnt, double[] Buf)
        { SDWord(DataArea, DBNr, Cnt, Start, PCDataType.DOUBLE); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }

        /// <summary>
        /// Int16 accepts the same destination types as Word and differs from it only in passing
        /// IPS7_INT.
        /// </summary>
        public int Int16(char DataArea, int DBNr, int Start, int Cnt, ref short Buf)
        { SDInt16(DataArea, DBNr, Cnt, Start, PCDataType.INT16); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Int16(char DataArea, int DBNr, int Start, int Cnt, short[] Buf)
        { SDInt16(DataArea, DBNr, Cnt, Start, PCDataType.INT16); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int Int16(char DataArea, int DBNr, int Start, int Cnt, ref char Buf)
        { SDInt16(DataArea, DBNr, Cnt, Start, PCDataType.INT16); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Int16(char DataArea, int DBNr, int Start, int Cnt, char[] Buf)
        { SDInt16(DataArea, DBNr, Cnt, Start, PCDataType.INT16); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int Int16(char DataArea, int DBNr, int Start, int Cnt, ref ushort Buf)
        { SDInt16(DataArea, DBNr, Cnt, Start, PCDataType.WORD16); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Int16(char DataArea, int DBNr, int Start, int Cnt, ushort[] Buf)
        { SDInt16(DataArea, DBNr, Cnt, Start, PCDataType.WORD16); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int Int16(char DataArea, int DBNr, int Start, int Cnt, ref int Buf)
        { SDInt16(DataArea, DBNr, Cnt, Start, PCDataType.INT32); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Int16(char DataArea, int DBNr, int Start, int Cnt, int[] Buf)
        { SDInt16(DataArea, DBNr, Cnt, Start, PCDataType.INT32); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int Int16(char DataArea, int DBNr, int Start, int Cnt, ref uint Buf)
        { SDInt16(DataArea, DBNr, Cnt, Start, PCDataType.WORD32); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Int16(char DataArea, int DBNr, int Start, int Cnt, uint[] Buf)
        { SDInt16(DataArea, DBNr, Cnt, Start, PCDataType.WORD32); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int Int16(char DataArea, int DBNr, int Start, int Cnt, ref float Buf)
        { SDInt16(DataArea, DBNr, Cnt, Start, PCDataType.FLOAT); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Int16(char DataArea, int DBNr, int Start, int Cnt, float[] Buf)
        { SDInt16(DataArea, DBNr, Cnt, Start, PCDataType.FLOAT); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int Int16(char DataArea, int DBNr, int Start, int Cnt, ref double Buf)
        { SDInt16(DataArea, DBNr, Cnt, Start, PCDataType.DOUBLE); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Int16(char DataArea, int DBNr, int Start, int Cnt, double[] Buf)
        { SDInt16(DataArea, DBNr, Cnt, Start, PCDataType.DOUBLE); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }

        /// <summary>
        /// DWord accepts int, uint, float and double destinations, with no 16-bit or byte ones.
        /// </summary>
        public int DWord(char DataArea, int DBNr, int Start, int Cnt, ref int Buf)
        { SDDWord(DataArea, DBNr, Cnt, Start, PCDataType.INT32); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int DWord(char DataArea, int DBNr, int Start, int Cnt, int[] Buf)
        { SDDWord(DataArea, DBNr, Cnt, Start, PCDataType.INT32); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int DWord(char DataArea, int DBNr, int Start, int Cnt, ref uint Buf)
        { SDDWord(DataArea, DBNr, Cnt, Start, PCDataType.WORD32); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int DWord(char DataArea, int DBNr, int Start, int Cnt, uint[] Buf)
        { SDDWord(DataArea, DBNr, Cnt, Start, PCDataType.WORD32); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int DWord(char DataArea, int DBNr, int Start, int Cnt, ref float Buf)
        { SDDWord(DataArea, DBNr, Cnt, Start, PCDataType.FLOAT); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int DWord(char DataArea, int DBNr, int Start, int Cnt, float[] Buf)
        { SDDWord(DataArea, DBNr, Cnt, Start, PCDataType.FLOAT); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int DWord(char DataArea, int DBNr, int Start, int Cnt, ref double Buf)
        { SDDWord(DataArea, DBNr, Cnt, Start, PCDataType.DOUBLE); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int DWord(char DataArea, int DBNr, int Start, int Cnt, double[] Buf)
        { SDDWord(DataArea, DBNr, Cnt, Start, PCDataType.DOUBLE); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }

        /// <summary>
        /// Int32 takes the same destinations as DWord and passes IPS7_DINT as the S7 kind.
        /// </summary>
        public int Int32(char DataArea, int DBNr, int Start, int Cnt, ref int Buf)
        { SDInt32(DataArea, DBNr, Cnt, Start, PCDataType.INT32); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Int32(char DataArea, int DBNr, int Start, int Cnt, int[] Buf)
        { SDInt32(DataArea, DBNr, Cnt, Start, PCDataType.INT32); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int Int32(char DataArea, int DBNr, int Start, int Cnt, ref uint Buf)
        { SDInt32(DataArea, DBNr, Cnt, Start, PCDataType.WORD32); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Int32(char DataArea, int DBNr, int Start, int Cnt, uint[] Buf)
        { SDInt32(DataArea, DBNr, Cnt, Start, PCDataType.WORD32); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int Int32(char DataArea, int DBNr, int Start, int Cnt, ref float Buf)
        { SDInt32(DataArea, DBNr, Cnt, Start, PCDataType.FLOAT); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Int32(char DataArea, int DBNr, int Start, int Cnt, float[] Buf)
        { SDInt32(DataArea, DBNr, Cnt, Start, PCDataType.FLOAT); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int Int32(char DataArea, int DBNr, int Start, int Cnt, ref double Buf)
        { SDInt32(DataArea, DBNr, Cnt, Start, PCDataType.DOUBLE); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Int32(char DataArea, int DBNr, int Start, int Cnt, double[] Buf)
        { SDInt32(DataArea, DBNr, Cnt, Start, PCDataType.DOUBLE); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }

        /// <summary>
        /// Real accepts only float and double destinations.
        /// </summary>
        public int Real(char DataArea, int DBNr, int Start, int Cnt, ref float Buf)
        { SDReal(DataArea, DBNr, Cnt, Start, PCDataType.FLOAT); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Real(char DataArea, int DBNr, int Start, int Cnt, float[] Buf)
        { SDReal(DataArea, DBNr, Cnt, Start, PCDataType.FLOAT); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int Real(char DataArea, int DBNr, int Start, int Cnt, ref double Buf)
        { SDReal(DataArea, DBNr, Cnt, Start, PCDataType.DOUBLE); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Real(char DataArea, int DBNr, int Start, int Cnt, double[] Buf)
        { SDReal(DataArea, DBNr, Cnt, Start, PCDataType.DOUBLE); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }

        /// <summary>
        /// Requests Cnt + 1 elements, so Cnt 10 puts 11 in Rq.Cnt and sizes m_Buf for 11 STRING
        /// elements. It does not call pP or change m_ErrMemSize, and it always returns 0. The text
        /// is fetched later through GetData(ref string).
        /// </summary>
        public int String(char DataArea, int DBNr, int Start, int Cnt, ref string Buf)
        { SDString(DataArea, DBNr, Cnt + 1, Start, PCDataType.STRING); return 0; }

        /// <summary>
        /// Timer accepts 32-bit and floating destinations only, with no 16-bit or byte ones.
        /// </summary>
        public int Timer(char DataArea, int DBNr, int Start, int Cnt, ref int Buf)
        { SDTimer(DataArea, DBNr, Cnt, Start, PCDataType.INT32); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Timer(char DataArea, int DBNr, int Start, int Cnt, int[] Buf)
        { SDTimer(DataArea, DBNr, Cnt, Start, PCDataType.INT32); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int Timer(char DataArea, int DBNr, int Start, int Cnt, ref uint Buf)
        { SDTimer(DataArea, DBNr, Cnt, Start, PCDataType.WORD32); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Timer(char DataArea, int DBNr, int Start, int Cnt, uint[] Buf)
        { SDTimer(DataArea, DBNr, Cnt, Start, PCDataType.WORD32); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int Timer(char DataArea, int DBNr, int Start, int Cnt, ref float Buf)
        { SDTimer(DataArea, DBNr, Cnt, Start, PCDataType.FLOAT); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Timer(char DataArea, int DBNr, int Start, int Cnt, float[] Buf)
        { SDTimer(DataArea, DBNr, Cnt, Start, PCDataType.FLOAT); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int Timer(char DataArea, int DBNr, int Start, int Cnt, ref double Buf)
        { SDTimer(DataArea, DBNr, Cnt, Start, PCDataType.DOUBLE); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Timer(char DataArea, int DBNr, int Start, int Cnt, double[] Buf)
        { SDTimer(DataArea, DBNr, Cnt, Start, PCDataType.DOUBLE); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }

        /// <summary>
        /// Counter accepts 16-bit, 32-bit and floating destinations but no byte ones.
        /// </summary>
        public int Counter(char DataArea, int DBNr, int Start, int Cnt, ref short Buf)
        { SDCounter(DataArea, DBNr, Cnt, Start, PCDataType.INT16); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Counter(char DataArea, int DBNr, int Start, int Cnt, short[] Buf)
        { SDCounter(DataArea, DBNr, Cnt, Start, PCDataType.INT16); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int Counter(char DataArea, int DBNr, int Start, int Cnt, ref char Buf)
        { SDCounter(DataArea, DBNr, Cnt, Start, PCDataType.INT16); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Counter(char DataArea, int DBNr, int Start, int Cnt, char[] Buf)
        { SDCounter(DataArea, DBNr, Cnt, Start, PCDataType.INT16); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int Counter(char DataArea, int DBNr, int Start, int Cnt, ref ushort Buf)
        { SDCounter(DataArea, DBNr, Cnt, Start, PCDataType.WORD16); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Counter(char DataArea, int DBNr, int Start, int Cnt, ushort[] Buf)
        { SDCounter(DataArea, DBNr, Cnt, Start, PCDataType.WORD16); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int Counter(char DataArea, int DBNr, int Start, int Cnt, ref int Buf)
        { SDCounter(DataArea, DBNr, Cnt, Start, PCDataType.INT32); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Counter(char DataArea, int DBNr, int Start, int Cnt, int[] Buf)
        { SDCounter(DataArea, DBNr, Cnt, Start, PCDataType.INT32); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int Counter(char DataArea, int DBNr, int Start, int Cnt, ref uint Buf)
        { SDCounter(DataArea, DBNr, Cnt, Start, PCDataType.WORD32); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Counter(char DataArea, int DBNr, int Start, int Cnt, uint[] Buf)
        { SDCounter(DataArea, DBNr, Cnt, Start, PCDataType.WORD32); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int Counter(char DataArea, int DBNr, int Start, int Cnt, ref float Buf)
        { SDCounter(DataArea, DBNr, Cnt, Start, PCDataType.FLOAT); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Counter(char DataArea, int DBNr, int Start, int Cnt, float[] Buf)
        { SDCounter(DataArea, DBNr, Cnt, Start, PCDataType.FLOAT); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }
        public int Counter(char DataArea, int DBNr, int Start, int Cnt, ref double Buf)
        { SDCounter(DataArea, DBNr, Cnt, Start, PCDataType.DOUBLE); pP(ref Buf); m_ErrMemSize = 0; return m_ErrMemSize; }
        public int Counter(char DataArea, int DBNr, int Start, int Cnt, double[] Buf)
        { SDCounter(DataArea, DBNr, Cnt, Start, PCDataType.DOUBLE); pP(Buf); m_ErrMemSize = (Buf.GetLength(0) >= Cnt ? 0 : IPS7.Result.E_PC_BUFSIZE); return m_ErrMemSize; }

        /// <summary>
        /// The caller may overwrite this value; any setup other than String replaces it again.
        /// </summary>
        public int ErrMemSize { get { return m_ErrMemSize; } set { m_ErrMemSize = value; } }
        /// <summary>
        /// Setup stores the char area as its character code, so 'D' reads back as 68. The setter
        /// accepts any int.
        /// </summary>
        public int DataArea { get{ return Rq.DataArea; } set { Rq.DataArea = value; } }
        /// <summary>
        /// Holds the S7DataTypes constant chosen by the setup method, while PcDataType holds the
        /// PCDataType value.
        /// </summary>
        public int DataType { get { return Rq.DataType; } set { Rq.DataType = value; } }
        public int DBNr { get { return Rq.DBNr; } set { Rq.DBNr = value; } }
        /// <summary>
        /// Changing Cnt here does not resize m_Buf or change m_BufLen. GetData still copies the
        /// byte count from the last setup.
        /// </summary>
        public int Cnt { get { return Rq.Cnt; } set { Rq.Cnt = value; } }
        public int Start { get { return Rq.Start; } set { Rq.Start = value; } }
        /// <summary>
        /// Reads 0 after any setup other than Bit.
        /// </summary>
        public int StartBit { get { return Rq.StartBit; } set { Rq.StartBit = value; } }
        /// <summary>
        /// Changing this does not recompute m_BufLen, which still uses the element size from the
        /// last setup.
        /// </summary>
        public int PcDataType { get { return Rq.PcDataType; } set { Rq.PcDataType = value; } }
        /// <summary>
        /// No setup resets Result. GetData copies whenever Result holds 0, so setting 0 here also
        /// copies m_Buf's current bytes.
        /// </summary>
        public int Result { get { return Rq.Result; } set { Rq.Result = value; } }
        /// <summary>
        /// Setting Data only swaps the pointer. It neither pins the new target nor frees m_Pin,
        /// which stays held until the next setup or collection.
        /// </summary>
        unsafe public void* Data { get { return Rq.Data; } set { Rq.Data = value; } }
        /// <summary>
        /// UserData0, UserData1 and pUserData pass straight through to Rq, and setup leaves them
        /// unchanged.
        /// </summary>
        public int UserData0 { get { return Rq.UserData_0; } set { Rq.UserData_0 = value; } }
        public int UserData1 { get { return Rq.UserData_1; } set { Rq.UserData_1 = value; } }
        unsafe public void* pUserData { get { return Rq.pUserData; } set { Rq.pUserData = value; } }
    }
}
