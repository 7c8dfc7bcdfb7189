namespace IPS7Lnk
{
    /// <summary>
    /// Returns the data types defined by the S7 PLC family members as predefined constants.
    /// </summary>
    public struct S7DataTypes
    {
        public const int IPS7_BIT = 0x00; /// <summary>The data type is a single bit (1 bit).</summary>
        public const int IPS7_BYTE = 0x01; /// <summary>The data type is a byte (8 bits).</summary>
        public const int IPS7_WORD = 0x02; /// <summary>The data type is a WORD (16 bits).</summary>
        public const int IPS7_INT = 0x03; /// <summary>The data type is an Integer value (16 bits).</summary>
        public const int IPS7_DWORD = 0x04; /// <summary>The data type is a double WORD (32 bits).</summary>
        public const int IPS7_DINT = 0x05; /// <summary>The data type is a double Integer value (32 bits) .</summary>
        public const int IPS7_REAL = 0x06; /// <summary>The data type is a floating point value in IEEE standard.</summary>
        public const int IPS7_TIMER = 0x07; /// <summary>The data type is a timer value.</summary>
        public const int IPS7_COUNTER = 0x08; /// <summary>The data type is a counter value.</summary>
        public const int IPS7_STRING = 0x09; /// <summary>The data type is an alphanumeric string.</summary>
    }
}
