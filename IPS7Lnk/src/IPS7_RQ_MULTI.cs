/*
 * Describes one request item as a fixed-layout record of ten integers followed by two raw
 * pointers.
 */
using System;
using System.Runtime.InteropServices;

namespace IPS7Lnk
{
    /// <summary>
    /// Pack = 1 removes alignment padding, so the ten ints fill exactly the first 40 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    [Serializable()]
    internal struct IPS7_RQ_MULTI
    {
        public int DataArea;
        public int DataType;
        public int DBNr;
        public int Cnt;
        public int Start;
        public int StartBit;
        public int PcDataType;
        public int Result;
        public int UserData_0;
        public int UserData_1;
        /// <summary>
        /// The two pointers are 4 bytes each in a 32-bit process and 8 bytes each in a 64-bit one.
        /// </summary>
        public unsafe void* Data;
        public unsafe void* pUserData;
    }
}
