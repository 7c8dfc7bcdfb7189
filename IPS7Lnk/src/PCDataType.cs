namespace IPS7Lnk
{
    /// <summary>
    /// Data type enumaration for IPS7 client
    /// </summary>
    public enum PCDataType
    {
        BYTE = 0, /// <summary>The data type is byte (8 bits).</summary>
        WORD16 = 1, /// <summary>The data type is a word with 16 bits.</summary>
        INT16 = 2, /// <summary>The data type is an integer with 16 bits.</summary>
        WORD32 = 3, /// <summary>The data type is a word with 32 bits.</summary>
        INT32 = 4, /// <summary>The data type is an integer with 32 bits.</summary>
        FLOAT = 5, /// <summary>The data type is a float value.</summary>
        DOUBLE = 6, /// <summary>The data type is a double value.</summary>
        STRING = 7, /// <summary>The data type is an alphanumeric string.</summary>
    }
}
