namespace CsIPS7LnkDemo
{
    /// <summary>
    /// Kind of value shown in listData. btnRdMulti_Click stores these numbers in UserData0 and
    /// AddDataToList casts them back, so they must not be renumbered.
    /// </summary>
    enum MyDataType
    {
        Byte = 0,
        Word = 1,
        Real = 2,
        DWord = 3,
        Bit = 4,
        String = 5
    }
}
