using System;
using System.Runtime.InteropServices;
using System.Text;
namespace IPS7Lnk
{
    //	AM	Zugriffsmodus
    #region AM
    //	AM	Zugriffsmodus
    public class IPS7
    {
        /// <summary>
        /// Access mode values accepted as AccessMode by OpenEx.
        /// </summary>
        public struct AM
        {
            public const int OP_S7300_400 = 0;
            public const int PG_S7300_400 = 1;
            public const int S7200        = 2;
            public const int SiemensLogo  = 3;
            public const int Other_S7300_400 = 4;
            public const int OP_S7300_400_SubNet = 10;
            public const int PG_S7300_400_SubNet = 11;
            public const int Other_S7300_400_SubNet = 14;
        };
    #endregion

    //	DA	DataArea
    #region DA
    //	DA	DataArea
    public struct DA
        {
            /// <summary>
            /// Area codes are passed as UInt32 char codes. The German and English names share the
            /// same letters, for example Input and Eingang both map to 'E'.
            /// </summary>
            public const char DB      = 'D';
            public const char Eingang = 'E';
            public const char Input = 'E';
            public const char Ausgang = 'A';
            public const char Output = 'A';
            public const char Merker = 'M';
            public const char Flags = 'M';
            public const char Timer = 'T';
            public const char Counter = 'Z';
            public const char Zaehler = 'Z';
        };
    #endregion

    //	Fehlercodes
    #region Result
    //	Fehlerrueckgabecodes
    public struct Result
        {
            /// <summary>
            /// Negative values are errors and 0 is success, except E_NODATA (2) and E_DEMOOVER
            /// (0x1234 = 4660), which are positive. For that reason the wrappers test for == 0
            /// rather than &gt;= 0.
            /// </summary>
            public const int E_NOERR        =      0; // Kein Fehler
            public const int E_NODATA       =      2; // Kein Daten-Telegramm empfangen
            public const int E_TIMEOUT      =     -1; // TimeOut beim Empfang einer Antwort
            public const int E_NORESOURCE   =     -2; // Nicht genügend PC-Ressourcen
            public const int E_REFNOTOPEN   =     -3; // Falsche Referenznummer, bzw. Open fehlerhaft
            public const int E_GENERAL      =     -5; // Interner Fehler
            public const int E_CPU_NOTFOUND =     -6; // siehe E_GENERAL
            public const int E_SOCKERR      =     -7; // siehe E_GENERAL
            public const int E_MEMERR       =     -8; // siehe E_GENERAL
            public const int E_RANGEERR     =     -9; // Falscher Parameter (z.B.: DBNr>255)
            public const int E_ACCESSMODE   =    -10;	// Falscher Zugriffsmodus bzw. S7200-Zugriff falsch
            public const int E_TYPE_NOTSUPPORTED = -11;
            public const int E_PC_BUFSIZE   =    -20;	// Datenbuffer zu klein
            public const int E_ALREADY_OPENED =  -21;	// Verbindung schon geöffnet
            public const int E_BADDATATYPE  =    -30;   // Der Datentyp wird nicht unterstützt. Nur beim Zugriff auf eine ANY oder VARIANT S7-Variable
            public const int E_PC_S7_DATATYPE_BAD_REL =  -31;    //Datentyp unterschiedlich zu angeforderten Datentyp
            public const int E_BADDATACOUNT  =   -32; // Der Bereich der zu übertragenden S7-Daten ist zu groß, bzw. muss ausgeweitet werden (Diese Fehlermeldung sollte nur senkrecht sein, für den Fall über WAN oder ISDN Verbindungen).
            public const int E_SUPPORT_NO_BITARRAY = -33;	//  Kein BitArray Zugriff möglich. Entweder ist der ausgewählte Operand falsch (ist kein Merker, Ausgabe, Eingang oder DB-Operand), bzw. bei TIMER und ZAEHLER können keine Bitarrayzugriffe gemacht werden.
            public const int IPS7_E_BADREF    =  -99; // NULL-Referenz
            public const int E_DEMOOVER   =    0x1234;	// DemoSoftware OVER
            public const int E_NOT_YET_PROCESSED = -88; //Einige Memoryrequests sind nicht bearbeitet worden
        };
    #endregion

//	Fehlercodeübersetzung
#region KonstantenUebersetzung
/*
            0	Keine Fehler
            -1	Timeout-Fehler
            -2	PC-Ressourcen-Fehler
            -3	Die Verbindungsnummer ist falsch
            -5	Interner Fehler
            -6	siehe interner Fehlercode
            -7	siehe interner Fehlercode
            -8	siehe interner Fehlercode
            -9	Falsche Parameter
            -10	Falscher Zugriffsmodus
            -11      AccessMode wird nicht unterstützt
            -20	PCBuffer zu klein
            -21	Verbindung wurde schon geöffnet
            -30	Der Datentyp wird nicht unterstützt. Nur beim Zugriff auf eine ANY oder VARIANT S7-Variable
            -31	Datentyp unterschiedlich zu angeforderten Datentyp
            -32	Der Bereich der zu übertragenden S7-Daten ist zu groß, bzw. muss ausgeweitet werden (Diese Fehlermeldung sollte nur senkrecht sein, für den Fall über WAN oder ISDN Verbindungen).
            -33	Kein BitArray Zugriff möglich. Entweder ist der ausgewählte Operand falsch (ist kein Merker, Ausgabe, Eingang oder DB-Operand), bzw. bei TIMER und ZAEHLER können keine Bitarrayzugriffe gemacht werden.
            -99	Ungültige Verbindungsnummer
           4660	Demosoftware ist abgelaufen
          -88      Einige Memoryrequests sind nicht bearbeitet worden.
*/
#endregion

//	Parameter
#region PublicMembers
	protected int m_Ref;
	/// <summary>
	/// Set to 1 by the constructor and not read elsewhere in this class.
	/// </summary>
	internal int m_BufLen;
#endregion
//		open
#region open
    [DllImport("ips7lnk.dll")]
    internal static extern  Int32 IPS7OpenEx (String IPAdr, UInt32 Rack, UInt32 Slot, UInt32 SubNetId, UInt32 DstMPIAdr, 
            UInt32 AccessMode, UInt32 RxTimeout, UInt32 TxTimeout, UInt32 ConnectTimeout);
    [DllImport("ips7lnk.dll")]
    internal static extern Int32 IPS7OpenS7200 (String IPAdr, UInt32 Rack, UInt32 Slot, UInt32 RxTimeout, 
            UInt32 TxTimeout, UInt32 ConnectTimeout);
    [DllImport("ips7lnk.dll")]
    internal static extern Int32 IPS7OpenPG(String IPAdr, UInt32 Rack, UInt32 Slot, UInt32 RxTimeout, 
                                UInt32 TxTimeout, UInt32 ConnectTimeout);
    [DllImport("ips7lnk.dll")]
    internal static extern Int32 IPS7Open(String IPAdr, UInt32 Rack, UInt32 Slot, UInt32 RxTimeout, UInt32 TxTimeout, UInt32 ConnectTimeout);

#endregion
//		close
#region close
    [DllImport("ips7lnk.dll")]
    private static extern Int32 IPS7Close(Int32 Ref);
#endregion
    [DllImport("ips7lnk.dll")]
    private static extern Int32 IPS7GetSockErr(Int32 Ref);
//		S7-Datenzugriff_lesen
#region LesenS7
    [DllImport("ips7lnk.dll")]
    private static extern Int32 IPS7RdPlcW (Int32 Ref, UInt32 Typ, UInt32 DBNr, UInt32 AbWort, UInt32 WortAnz, [MarshalAs(UnmanagedType.LPArray)] UInt16[] Buf);
    /// <summary>
    /// Pointer overloads let the wrappers pass stack locals and pinned arrays without copying
    /// through the marshaller.
    /// </summary>
    [DllImport("ips7lnk.dll")]
    private unsafe static extern Int32 IPS7RdPlcW (Int32 Ref, UInt32 Typ, UInt32 DBNr, UInt32 AbWort, UInt32 WortAnz, UInt16* Buf);
    [DllImport("ips7lnk.dll")]
    private static extern Int32 IPS7RdPlcW (Int32 Ref, UInt32 Typ, UInt32 DBNr, UInt32 AbWort, UInt32 WortAnz, [MarshalAs(UnmanagedType.LPArray)] Int16[] Buf);
    [DllImport("ips7lnk.dll")]
    private static extern Int32 IPS7RdDW (Int32 Ref, UInt32 Typ, UInt32 DBNr, UInt32 AbWort, UInt32 WortAnz, [MarshalAs(UnmanagedType.LPArray)] UInt32[] Buf);

    /// <summary>
    /// The void* forms accept any pinned element type. The native side interprets the data by the
    /// function used, not by the pointer type.
    /// </summary>
    [DllImport("ips7lnk.dll")]
	private static extern unsafe Int32 IPS7RdPlcW (Int32 Ref, UInt32 Typ, UInt32 DBNr, UInt32 AbWort, UInt32 WortAnz, void* Buf);
    [DllImport("ips7lnk.dll")]
	private static extern unsafe Int32 IPS7RdDW (Int32 Ref, UInt32 Typ, UInt32 DBNr, UInt32 AbWort, UInt32 WortAnz, void* Buf);

    [DllImport("ips7lnk.dll")]
    private static extern Int32 IPS7RdDW (Int32 Ref, UInt32 Typ, UInt32 DBNr, UInt32 AbWort, UInt32 WortAnz, [MarshalAs(UnmanagedType.LPArray)] Int32[] Buf);

    [DllImport("ips7lnk.dll")]
    private static extern Int32 IPS7WrPlcW (Int32 Ref, UInt32 Typ, UInt32 DBNr, UInt32 Ab, UInt32 Anz, [MarshalAs(UnmanagedType.LPArray)] UInt16[] Buf);
    [DllImport("ips7lnk.dll")]
    private static extern Int32 IPS7WrPlcW (Int32 Ref, UInt32 Typ, UInt32 DBNr, UInt32 Ab, UInt32 Anz, [MarshalAs(UnmanagedType.LPArray)] Int16[] Buf);
    [DllImport("ips7lnk.dll")]
    private static extern Int32 IPS7WrDW (Int32 Ref, UInt32 Typ, UInt32 DBNr, UInt32 Ab, UInt32 Anz, [MarshalAs(UnmanagedType.LPArray)] UInt32[] Buf);
    [DllImport("ips7lnk.dll")]
    private static extern Int32 IPS7WrDW (Int32 Ref, UInt32 Typ, UInt32 DBNr, UInt32 Ab, UInt32 Anz, [MarshalAs(UnmanagedType.LPArray)] Int32[] Buf);

    [DllImport("ips7lnk.dll")]
	private static extern unsafe Int32 IPS7WrPlcW (Int32 Ref, UInt32 Typ, UInt32 DBNr, UInt32 Ab, UInt32 Anz, void* Buf);
    [DllImport("ips7lnk.dll")]
	private static extern unsafe Int32 IPS7WrDW (Int32 Ref, UInt32 Typ, UInt32 DBNr, UInt32 Ab, UInt32 Anz, void* Buf);

    [DllImport("ips7lnk.dll")]
	private static extern  Int32 IPS7RdReal(Int32 Ref, UInt32 Typ, UInt32 DBNr, UInt32 Ab, UInt32 Anz, [MarshalAs(UnmanagedType.LPArray)]  double[] Buf);
	[DllImport("ips7lnk.dll")]
	private unsafe static extern  Int32 IPS7RdReal(Int32 Ref, UInt32 Typ, UInt32 DBNr, UInt32 Ab, UInt32 Anz, void* Buf);
    [DllImport("ips7lnk.dll")]
    private static extern  Int32 IPS7WrReal(Int32 Ref, UInt32 Typ, UInt32 DBNr, UInt32 Ab, UInt32 Anz, [MarshalAs(UnmanagedType.LPArray)] double[] Buf);
    [DllImport("ips7lnk.dll")]
    private unsafe static extern  Int32 IPS7WrReal(Int32 Ref, UInt32 Typ, UInt32 DBNr, UInt32 Ab, UInt32 Anz, void* Buf);

    [DllImport("ips7lnk.dll")]
    private static extern Int32 IPS7RdB(Int32 Ref, UInt32 Typ, UInt32 DBNr, UInt32 Ab, UInt32 Anz, [MarshalAs(UnmanagedType.LPArray)] Byte[] Buf);
    [DllImport("ips7lnk.dll")]
    private static extern Int32 IPS7RdB(Int32 Ref, UInt32 Typ, UInt32 DBNr, UInt32 Ab, UInt32 Anz, [MarshalAs(UnmanagedType.LPArray)] char[] Buf);
    [DllImport("ips7lnk.dll")]
    private static extern Int32 IPS7WrB(Int32 Ref, UInt32 Typ, UInt32 DBNr, UInt32 Ab, UInt32 Anz, [MarshalAs(UnmanagedType.LPArray)] Byte[] Buf);
    [DllImport("ips7lnk.dll")]
    private static extern Int32 IPS7WrB(Int32 Ref, UInt32 Typ, UInt32 DBNr, UInt32 Ab, UInt32 Anz, [MarshalAs(UnmanagedType.LPArray)] char[] Buf);

    [DllImport("ips7lnk.dll")]
    private static extern unsafe Int32 IPS7WrB(Int32 Ref, UInt32 Typ, UInt32 DBNr, UInt32 Ab, UInt32 Anz, void* Buf);
	[DllImport("ips7lnk.dll")]
    private static extern unsafe Int32 IPS7RdB(Int32 Ref, UInt32 Typ, UInt32 DBNr, UInt32 Ab, UInt32 Anz, void* Buf);

	[DllImport("ips7lnk.dll")]
    private static extern unsafe Int32 IPS7RdBit(Int32 Ref, UInt32 Typ, UInt32 DBNr, UInt32 Byte, UInt32 Bit, void* Buf);
	[DllImport("ips7lnk.dll")]
    private static extern Int32 IPS7WrBit(Int32 Ref, UInt32 Typ, UInt32 DBNr, UInt32 Byte, UInt32 Bit, UInt32 Wert);
	[DllImport("ips7lnk.dll")]
	private static extern Int32 IPS7SetBit  (Int32 Ref, UInt32 Typ, UInt32 DBNr, UInt32 Byte, UInt32 Bit);
	[DllImport("ips7lnk.dll")]
	private static extern Int32 IPS7ResetBit(Int32 Ref, UInt32 Typ, UInt32 DBNr, UInt32 Byte, UInt32 Bit);

//		IPS7RdMulti
	[DllImport("ips7lnk.dll")]
	private static extern unsafe Int32 IPS7RdMulti( Int32 Ref, IPS7_RQ_MULTI* pRqList, UInt32 Cnt);
	[DllImport("ips7lnk.dll")]
	private static extern unsafe Int32 IPS7RdMultiCalcPacketCnt( Int32 Ref, IPS7_RQ_MULTI* pRqList, UInt32 Cnt);

#endregion

	/// <summary>
	/// Shared output buffer with capacity 512 for all device-identity queries.
	/// </summary>
	internal System.Text.StringBuilder m_StrInfo = new System.Text.StringBuilder(512);
	/// <summary>
	/// Single-byte buffer. This class only initialises it and does not use it elsewhere.
	/// </summary>
	internal Byte[] m_Buf = new Byte[1];

	[DllImport("ips7lnk.dll")]
	private static extern Int32 IPS7GetConnectStatus(Int32 Ref);
	[DllImport("ips7lnk.dll")]
	private static extern Int32 IPS7SetKeepAlive(Int32 Ref, UInt32 AliveInterval, UInt32 AliveTime);
	[DllImport("ips7lnk.dll")]
	private static extern Int32 IPS7Connect(Int32 Ref);
    [DllImport("ips7lnk.dll")]
	private static extern Int32 IPS7GetPLCTime(Int32 Ref, [MarshalAs(UnmanagedType.LPArray)] Int32[] pYear, 
	[MarshalAs(UnmanagedType.LPArray)] Int32[] pMonth,[MarshalAs(UnmanagedType.LPArray)] Int32[] pDay,
    [MarshalAs(UnmanagedType.LPArray)] Int32[] pHour,[MarshalAs(UnmanagedType.LPArray)] Int32[] pMin, 
    [MarshalAs(UnmanagedType.LPArray)] Int32[] pSec,[MarshalAs(UnmanagedType.LPArray)] Int32[] pMs);
	[DllImport("ips7lnk.dll")]
    private static extern unsafe Int32 IPS7GetPLCTime(Int32 Ref, Int32* pYear, Int32* pMonth, Int32* pDay, Int32* pHour, Int32* pMin, Int32* pSec, Int32* pMs);
    [DllImport("ips7lnk.dll")]
	private static extern Int32 IPS7SetPLCTime(Int32 Ref, Int32 Year, Int32 Month, Int32 Day, Int32 Hour, Int32 Min, Int32 Sec, Int32 Ms);

    [DllImport("ips7lnk.dll")]
    private static extern Int32 IPS7GetPLCName(Int32 Ref, [MarshalAs(UnmanagedType.LPStr), In, Out] StringBuilder Str);
    [DllImport("ips7lnk.dll")]
	private static extern Int32 IPS7GetModuleName(Int32 Ref, [MarshalAs(UnmanagedType.LPStr), In, Out] StringBuilder Str);
    [DllImport("ips7lnk.dll")]
	private static extern Int32 IPS7GetPlantIdName(Int32 Ref, [MarshalAs(UnmanagedType.LPStr), In, Out] StringBuilder Str);
    [DllImport("ips7lnk.dll")]
	private static extern Int32 IPS7GetCopyrightEntry(Int32 Ref, [MarshalAs(UnmanagedType.LPStr), In, Out] StringBuilder Str);
    [DllImport("ips7lnk.dll")]
	private static extern Int32 IPS7GetModuleSNr(Int32 Ref, [MarshalAs(UnmanagedType.LPStr), In, Out] StringBuilder Str);
    [DllImport("ips7lnk.dll")]
	private static extern Int32 IPS7GetModuleTypeName(Int32 Ref, [MarshalAs(UnmanagedType.LPStr), In, Out] StringBuilder Str);
    [DllImport("ips7lnk.dll")]
	private static extern Int32 IPS7GetMMCSNr(Int32 Ref, [MarshalAs(UnmanagedType.LPStr), In, Out] StringBuilder Str);
    [DllImport("ips7lnk.dll")]
	private static extern Int32 IPS7GetOEMId(Int32 Ref, [MarshalAs(UnmanagedType.LPStr), In, Out] StringBuilder Str);
    [DllImport("ips7lnk.dll")]
	private static extern Int32 IPS7GetLocationDesignation(Int32 Ref, [MarshalAs(UnmanagedType.LPStr), In, Out] StringBuilder Str);
	[DllImport("ips7lnk.dll")]
    private static extern int IPS7WrStr(Int32 Ref, UInt32 Typ, UInt32 DBNr,
		UInt32 Ab, [MarshalAs(UnmanagedType.LPStr), In]String Str);
	[DllImport("ips7lnk.dll")]
    private static extern int IPS7RdStr(Int32 Ref, UInt32 Typ, UInt32 DBNr,
		UInt32 Start, UInt32 Cnt, [MarshalAs(UnmanagedType.LPStr), In, Out]StringBuilder Buffer);

//		open
	public IPS7() { m_Ref = -1; m_BufLen = 1; }
	
	/// <summary>
	/// m_Ref &gt;= 0 means a handle is held, so a second Open returns E_ALREADY_OPENED (-21) and
	/// keeps the existing connection. The native result is stored as-is, so a negative error code
	/// leaves the instance reusable for another Open.
	/// </summary>
	public Int32 Open(String IPAdr, UInt32 Rack, UInt32 Slot, UInt32 RxTimeout, 
		UInt32 TxTimeout, UInt32 ConnectTimeout)
	{
		if(m_Ref >= 0) return Result.E_ALREADY_OPENED;
		m_Ref =  IPS7Open( IPAdr,  Rack,  Slot,  RxTimeout,  TxTimeout,  ConnectTimeout);
		return m_Ref;
	}

	/// <summary>
	/// Same open guard as Open, with the S7-200 open call.
	/// </summary>
	public Int32 OpenS7200(String IPAdr, UInt32 Rack, UInt32 Slot, UInt32 RxTimeout, 
		UInt32 TxTimeout, UInt32 ConnectTimeout)
	{
		if(m_Ref >= 0) return Result.E_ALREADY_OPENED;
		m_Ref =  IPS7OpenS7200( IPAdr,  Rack,  Slot,  RxTimeout,  TxTimeout,  ConnectTimeout);
		return m_Ref;
	}

	/// <summary>
	/// Same open guard as Open, with the PG open call.
	/// </summary>
	public Int32 OpenPG(String IPAdr, UInt32 Rack, UInt32 Slot, UInt32 RxTimeout, 
		UInt32 TxTimeout, UInt32 ConnectTimeout)
	{
		if(m_Ref >= 0) return Result.E_ALREADY_OPENED;
		m_Ref =  IPS7OpenPG( IPAdr,  Rack,  Slot,  RxTimeout,  TxTimeout,  ConnectTimeout);
		return m_Ref;
	}

	/// <summary>
	/// AccessMode takes the AM constants. The SubNet variants (10, 11, 14) are the ones that come
	/// with a SubNetId and DstMPIAdr.
	/// </summary>
	public Int32 OpenEx(String IPAdr, UInt32 Rack, UInt32 Slot, UInt32 SubNetId, UInt32 DstMPIAdr, 
				UInt32 AccessMode, UInt32 RxTimeout, 
		UInt32 TxTimeout, UInt32 ConnectTimeout)
	{
		if(m_Ref >= 0) return Result.E_ALREADY_OPENED;
		m_Ref =  IPS7OpenEx( IPAdr,  Rack,  Slot,  SubNetId, DstMPIAdr, AccessMode, RxTimeout,  TxTimeout,  ConnectTimeout);
		return m_Ref;
	}
	
//		close
	public Int32 Close()
	{
		// The handle is reset to -1 whatever the native close returns, so a later Open is always
		// allowed. Calling Close while not open passes -1 to the native side.
		Int32 Result = IPS7Close(m_Ref);
		m_Ref = -1;
		return Result;
	}

	/// <summary>
	/// Uses the current handle, and passes -1 when no connection is open.
	/// </summary>
	public Int32 GetSockErr()
	{
		return IPS7GetSockErr(m_Ref);
	}

		public Int32 Rd(Char DataArea, UInt32 DBNo, UInt32 Start, UInt32 Cnt, ref String Buf)
		{
			Int32 ret;
			// The builder capacity is at least 256 and otherwise Cnt + 1, which leaves room for a
			// terminator. For example, Cnt = 300 gives a capacity of 301.
			StringBuilder Buf1 = new StringBuilder(Math.Max(256, (int)Cnt + 1));
			ret = IPS7RdStr(m_Ref, DataArea, DBNo, Start, Cnt, Buf1);
			// Buf is assigned even when ret is nonzero, so on failure the caller gets whatever the
			// builder holds.
			Buf = Buf1.ToString();
			return ret;
		}
		/// <summary>
		/// Cnt counts bytes. A buffer shorter than Cnt returns E_PC_BUFSIZE without a native call,
		/// so native code never writes past the pinned array. A null Buf throws before the check.
		/// </summary>
		public unsafe Int32 Rd(Char DataArea, UInt32 DBNo, UInt32 Start, UInt32 Cnt, Byte[] Buf)
		{
			Int32 ret;
			if(Buf.GetLength(0) < (int)Cnt) return Result.E_PC_BUFSIZE;
			fixed(Byte* pBUf = Buf)
			{
				ret = IPS7RdB(m_Ref, DataArea,  DBNo,  Start, Cnt, pBUf);
			}
			return ret;
		}

		/// <summary>
		/// Cnt bytes are read into a byte buffer, and each becomes one char (its code 0 to 255).
		/// Buf changes only on success.
		/// </summary>
		public Int32 Rd(Char DataArea, UInt32 DBNo, UInt32 Start, UInt32 Cnt, char[] Buf)
		{
			Int32 ret;
			if(Buf.GetLength(0) < (int)Cnt) return Result.E_PC_BUFSIZE;
			Byte[] bBuf = new Byte[Cnt];
			ret = Rd(DataArea, DBNo, Start, Cnt, bBuf);
			if(ret == 0) for(int i = 0; i < Cnt; i++) Buf[i] = (char)bBuf[i];
			return ret;
		}
		/// <summary>
		/// Single-word read through a stack local. The ref argument changes only when ret is 0, so
		/// on failure the caller's value is left as it was.
		/// </summary>
		public unsafe Int32 Rd(Char DataArea, UInt32 DBNo, UInt32 Start, ref UInt16 Buf)
		{
			Int32 ret;
			UInt16 lBuf;
			
			ret = IPS7RdPlcW(m_Ref, DataArea,  DBNo,  Start, 1, &lBuf);
			if(ret == 0) Buf = lBuf;
			return ret;
		}

		public unsafe Int32 Rd(Char DataArea, UInt32 DBNo, UInt32 Start, UInt32 Cnt, UInt16[] Buf)
		{
            Int32 ret;
            if(Buf.GetLength(0) < (int)Cnt) return Result.E_PC_BUFSIZE;
			fixed(UInt16* pBUf = Buf)
			{
				ret = IPS7RdPlcW(m_Ref, DataArea,  DBNo,  Start, Cnt, pBUf);
			}
			return ret;
		}

		public unsafe Int32 Rd(Char DataArea, UInt32 DBNo, UInt32 Start, ref Int16 Buf)
		{
			Int32 ret;
			Int16 lBuf;
			
			// The signed overload reuses the word call through its void* form, so no bit pattern
			// is converted.
			ret = IPS7RdPlcW(m_Ref, DataArea,  DBNo,  Start, 1, &lBuf);
			if(ret == 0) Buf = lBuf;
			return ret;
		}

		public unsafe Int32 Rd(Char DataArea, UInt32 DBNo, UInt32 Start, UInt32 Cnt, Int16[] Buf)
		{
            Int32 ret;
            if(Buf.GetLength(0) < (int)Cnt) return Result.E_PC_BUFSIZE;
			fixed(Int16* pBUf = Buf)
			{
				ret = IPS7RdPlcW(m_Ref, DataArea,  DBNo,  Start, Cnt, pBUf);
			}
			return ret;
		}

		/// <summary>
		/// Double-word read, with the same rule that the ref argument is assigned only on success.
		/// </summary>
		public unsafe Int32 Rd(Char DataArea, UInt32 DBNo, UInt32 Start, ref UInt32 Buf)
		{
			Int32 ret;
			UInt32 lBuf;
			
			ret = IPS7RdDW(m_Ref, DataArea,  DBNo,  Start, 1, &lBuf);
			if(ret == 0) Buf = lBuf;
			return ret;
		}

		public unsafe Int32 Rd(Char DataArea, UInt32 DBNo, UInt32 Start, UInt32 Cnt, UInt32[] Buf)
		{
            Int32 ret;
            if(Buf.GetLength(0) < (int)Cnt) return Result.E_PC_BUFSIZE;
            fixed (UInt32* pBUf = Buf)
            {
                ret = IPS7RdDW(m_Ref, DataArea, DBNo, Start, Cnt, pBUf);
            }
            return ret;
        }

		public unsafe Int32 Rd(Char DataArea, UInt32 DBNo, UInt32 Start, ref Int32 Buf)
		{
			Int32 ret;
			Int32  lBuf;
			
			ret = IPS7RdDW(m_Ref, DataArea,  DBNo,  Start, 1, &lBuf);
			if(ret == 0) Buf = lBuf;
			return ret;
		}

		public unsafe Int32 Rd(Char DataArea, UInt32 DBNo, UInt32 Start, UInt32 Cnt, Int32[] Buf)
		{
            Int32 ret;
            if(Buf.GetLength(0) < (int)Cnt) return Result.E_PC_BUFSIZE;
            fixed (Int32* pBUf = Buf)
            {
                ret = IPS7RdDW(m_Ref, DataArea,  DBNo,  Start, Cnt, pBUf);
            }
            return ret;
		}
		/// <summary>
		/// The string is marshalled as an ANSI, null-terminated LPStr, and its length is not
		/// passed, so the native side sees only the characters up to the terminator.
		/// </summary>
		public int Wr(Char DataArea, UInt32 DBNo, UInt32 Start, String Buf)
		{
			return IPS7WrStr(m_Ref, DataArea,  DBNo,  Start, Buf);
		}
		
		/// <summary>
		/// Write overloads check that the array holds at least Cnt elements, then pin it for the
		/// duration of the native call.
		/// </summary>
		public unsafe Int32 Wr(Char DataArea, UInt32 DBNo, UInt32 Start, UInt32 Cnt, Byte[] Buf)
		{
			Int32 ret;
            if(Buf.GetLength(0) < (int)Cnt) return Result.E_PC_BUFSIZE;
            fixed (Byte* pBUf = Buf)
            {
                ret = IPS7WrB(m_Ref, DataArea, DBNo, Start, Cnt, pBUf);
            }
			return ret;
		}
		
		/// <summary>
		/// Each char is sent as one byte, its low eight bits.
		/// </summary>
		public Int32 Wr(Char DataArea, UInt32 DBNo, UInt32 Start, UInt32 Cnt, Char[] Buf)
		{
            if(Buf.GetLength(0) < (int)Cnt) return Result.E_PC_BUFSIZE;
            Byte[] bBuf = new Byte[Cnt];
            for (int i = 0; i < Cnt; i++) bBuf[i] = (Byte)Buf[i];
            return Wr(DataArea, DBNo, Start, Cnt, bBuf);
		}
		
		/// <summary>
		/// A pointer to the value itself is passed as a one-element buffer.
		/// </summary>
		public unsafe Int32 Wr(Char DataArea, UInt32 DBNo, UInt32 Start, UInt16 Value)
		{
			return IPS7WrPlcW(m_Ref, DataArea,  DBNo,  Start, 1, &Value);
		}
		
		public unsafe Int32 Wr(Char DataArea, UInt32 DBNo, UInt32 Start, UInt32 Cnt, UInt16[] Buf)
		{
			Int32 ret;
            if(Buf.GetLength(0) < (int)Cnt) return Result.E_PC_BUFSIZE;
            fixed (UInt16* pBUf = Buf)
            {
                ret = IPS7WrPlcW(m_Ref, DataArea, DBNo, Start, Cnt, pBUf);
            }
			return ret;
		}
		
		public unsafe Int32 Wr(Char DataArea, UInt32 DBNo, UInt32 Start, UInt32 Cnt, Int16[] Buf)
		{
			Int32 ret;
            if(Buf.GetLength(0) < (int)Cnt) return Result.E_PC_BUFSIZE;
            fixed (Int16* pBUf = Buf)
            {
                ret = IPS7WrPlcW(m_Ref, DataArea, DBNo, Start, Cnt, pBUf);
            }
			return ret;
		}

		public unsafe Int32 Wr(Char DataArea, UInt32 DBNo, UInt32 Start, Int16 Value)
		{
			return IPS7WrPlcW(m_Ref, DataArea,  DBNo,  Start, 1, &Value);
		}

		public unsafe Int32 Wr(Char DataArea, UInt32 DBNo, UInt32 Start, UInt32 Value)
		{
			return IPS7WrDW(m_Ref, DataArea,  DBNo,  Start, 1, &Value);
		}

		public unsafe Int32 Wr(Char DataArea, UInt32 DBNo, UInt32 Start, UInt32 Cnt, UInt32[] Buf)
		{
			Int32 ret;
            if(Buf.GetLength(0) < (int)Cnt) return Result.E_PC_BUFSIZE;
            fixed (UInt32* pBUf = Buf)
            {
                ret = IPS7WrDW(m_Ref, DataArea, DBNo, Start, Cnt, pBUf);
            }
			return ret;
		}

		public unsafe Int32 Wr(Char DataArea, UInt32 DBNo, UInt32 Start, Int32 Value)
		{
			return IPS7WrDW(m_Ref, DataArea,  DBNo,  Start, 1, &Value);
		}

		public unsafe Int32 Wr(Char DataArea, UInt32 DBNo, UInt32 Start, UInt32 Cnt, Int32[] Buf)
		{
			Int32 ret;
            if(Buf.GetLength(0) < (int)Cnt) return Result.E_PC_BUFSIZE;
            fixed (Int32* pBUf = Buf)
            {
                ret = IPS7WrDW(m_Ref, DataArea, DBNo, Start, Cnt, pBUf);
            }
			return ret;
		}

		/// <summary>
		/// Raw-pointer variants do no length check. The caller must supply at least Cnt elements at
		/// Buf for the length of the call.
		/// </summary>
		public unsafe Int32 WrB(Char DataArea, UInt32 DBNo,
			UInt32 Start, UInt32 Cnt, Byte* Buf)
		{
			return IPS7WrB(m_Ref, DataArea,  DBNo,  Start, Cnt, Buf);
		}
		
		public unsafe Int32 WrW(Char DataArea, UInt32 DBNo,
			UInt32 Start, UInt32 Cnt, UInt16* Buf)
		{
			return IPS7WrPlcW(m_Ref, DataArea,  DBNo,  Start, Cnt, Buf);
		}

		public unsafe Int32 RdB(Char DataArea, UInt32 DBNo,
			UInt32 Start, UInt32 Cnt, Byte* Buf)
		{
			return IPS7RdB(m_Ref, DataArea,  DBNo,  Start, Cnt, Buf);
		}

		public unsafe Int32 RdW(Char DataArea, UInt32 DBNo,
			UInt32 Start, UInt32 Cnt, UInt16* Buf)
		{
			return IPS7RdPlcW(m_Ref, DataArea,  DBNo,  Start, Cnt, Buf);
		}

		/// <summary>
		/// REAL values go through a double buffer. Single-value reads assign the ref argument only
		/// when ret is 0.
		/// </summary>
		public unsafe Int32 Rd(Char DataArea, UInt32 DBNo, UInt32 Start, ref double Buf)
		{
			Int32 ret;
			double lBuf;
			
			ret = IPS7RdReal(m_Ref, DataArea,  DBNo,  Start, 1, &lBuf);
			if(ret == 0) Buf = lBuf;
			return ret;
		}

		public unsafe Int32 Rd(Char DataArea, UInt32 DBNo, UInt32 Start, UInt32 Cnt, double[] Buf)
		{
            Int32 ret;
            if(Buf.GetLength(0) < (int)Cnt) return Result.E_PC_BUFSIZE;
            fixed (double* pBUf = Buf)
            {
                ret = IPS7RdReal(m_Ref, DataArea, DBNo, Start, Cnt, pBUf);
            }
			return ret;
		}

		public unsafe Int32 Wr(Char DataArea, UInt32 DBNo, UInt32 Start, double Value)
		{
			return IPS7WrReal(m_Ref, DataArea,  DBNo,  Start, 1, &Value);
		}

		public unsafe Int32 Wr(Char DataArea, UInt32 DBNo, UInt32 Start, UInt32 Cnt, double[] Buf)
		{
			Int32 ret;
            if(Buf.GetLength(0) < (int)Cnt) return Result.E_PC_BUFSIZE;
            fixed (double* pBUf = Buf)
            {
                ret = IPS7WrReal(m_Ref, DataArea, DBNo, Start, Cnt, pBUf);
            }
			return ret;
		}

		/// <summary>
		/// Reads one bit into a byte. Buf changes only on success.
		/// </summary>
		public unsafe Int32 RdBit(Char DataArea, UInt32 DBNo,
			UInt32 Byte, UInt32 Bit, ref Byte Buf)
		{
			Int32 ret;
			Byte lBuf;

            ret = IPS7RdBit(m_Ref, DataArea, DBNo, Byte, Bit, &lBuf);
			if(ret == 0) Buf = lBuf;
			return ret;
		}

		/// <summary>
		/// Same bit read, widened to UInt32 for callers that keep flags as integers.
		/// </summary>
		public unsafe Int32 RdBit(Char DataArea, UInt32 DBNo,
			UInt32 Byte, UInt32 Bit, ref UInt32 Buf)
		{
			Int32 ret;
			Byte lBuf;

            ret = IPS7RdBit(m_Ref, DataArea, DBNo, Byte, Bit, &lBuf);
			if(ret == 0) Buf = lBuf;
			return ret;
		}

		/// <summary>
		/// Value is passed unchanged to the native call. SetBit and ResetBit address the same
		/// Byte/Bit location without a value argument.
		/// </summary>
		public Int32 WrBit(Char DataArea, UInt32 DBNo,
			UInt32 Byte, UInt32 Bit, UInt32 Value)
		{
			return IPS7WrBit(m_Ref, DataArea, DBNo, Byte, Bit, Value);
		}

		public int SetBit(Char DataArea, UInt32 DBNo, UInt32 Byte, UInt32 Bit)
		{
			return IPS7SetBit(m_Ref, DataArea, DBNo, Byte, Bit);
		}

		public int ResetBit(Char DataArea, UInt32 DBNo, UInt32 Byte, UInt32 Bit)
		{
			return IPS7ResetBit(m_Ref, DataArea, DBNo, Byte, Bit);
		}

		/// <summary>
		/// Copies each request's Rq into a private array so the block handed to native code stays
		/// pinned and contiguous. Cnt may be smaller than the list, but a list shorter than Cnt
		/// returns E_PC_BUFSIZE before anything is sent.
		/// </summary>
		public unsafe Int32 RdMulti(IPS7RdMulti[] pRqList, UInt32 Cnt)
		{
			Int32 ret;
			Int32 ret_multi = 0;
			Int32 i;
            IPS7_RQ_MULTI[] Rd_Multi;
			if(pRqList.GetLength(0) < Cnt) return Result.E_PC_BUFSIZE;
            Rd_Multi = new IPS7_RQ_MULTI[Cnt];
			for(i = 0; i < Cnt;i++)
			{	
				Rd_Multi[i] = pRqList[i].Rq;
				// ErrMemSize is seeded into Result, so a request that already carries a nonzero
				// code blocks the whole batch. If several requests carry one, the last nonzero
				// code in list order is the one returned.
				Rd_Multi[i].Result = pRqList[i].ErrMemSize;
				if(Rd_Multi[i].Result != 0) ret_multi = Rd_Multi[i].Result;
			}
			// The native read runs only when no request carries a preset error. Otherwise nothing
			// goes to the controller.
			if(ret_multi == 0)
			{
                fixed (IPS7_RQ_MULTI* pBUf = Rd_Multi)
                {
                    ret = IPS7RdMulti(m_Ref, pBUf, Cnt);
					for(i=0;i < Cnt;i++)
					{
						// Only the Result field is copied back into each caller request. The rest
						// of the native array, including anything the call wrote into it, stays in
						// the private copy.
						pRqList[i].Rq.Result = Rd_Multi[i].Result;
					}
				}
			}
			else
			{
				for(i = 0; i < Cnt;i++)
				{	
					// When the batch is refused, every request that had no error of its own is
					// marked E_NOT_YET_PROCESSED (-88). The caller can then tell requests that
					// failed from ones that were skipped.
					if(Rd_Multi[i].Result == 0) Rd_Multi[i].Result = Result.E_NOT_YET_PROCESSED;
					pRqList[i].Rq.Result = Rd_Multi[i].Result;
				}
				ret = ret_multi;
			}
			return ret;
		}
		/// <summary>
		/// RdMulti, with each request's Data pointed at its own m_Buf, pinned for the call, so that
		/// the native side fills m_Buf and the request's GetData calls that follow get the values.
		/// Each Data is put back afterwards.
		/// </summary>
		public unsafe Int32 RdMultiBuffered(IPS7RdMulti[] pRqList, UInt32 Cnt)
		{
			Int32 i;
			if(pRqList.GetLength(0) < Cnt) return Result.E_PC_BUFSIZE;
			GCHandle[] pins = new GCHandle[Cnt];
			void*[] data = new void*[Cnt];
			try
			{
				for(i = 0; i < Cnt;i++)
				{
					data[i] = pRqList[i].Rq.Data;
					pins[i] = GCHandle.Alloc(pRqList[i].m_Buf, GCHandleType.Pinned);
					pRqList[i].Rq.Data = (void*)pins[i].AddrOfPinnedObject();
				}
				return RdMulti(pRqList, Cnt);
			}
			finally
			{
				for(i = 0; i < Cnt;i++)
				{
					if(!pins[i].IsAllocated) break;
					pins[i].Free();
					pRqList[i].Rq.Data = data[i];
				}
			}
		}
		/// <summary>
		/// Same pre-check and refusal path as RdMulti, but it asks the native side for the packet
		/// count without reading. On success the per-request Result values are not copied back.
		/// </summary>
		public unsafe Int32 RdMultiCalcPacketCnt(IPS7RdMulti[] pRqList, UInt32 Cnt)
		{
			Int32 ret;
			Int32 ret_multi = 0;
			Int32 i;
            IPS7_RQ_MULTI[] Rd_Multi;
			if(pRqList.GetLength(0) < Cnt) return Result.E_PC_BUFSIZE;
            Rd_Multi = new IPS7_RQ_MULTI[Cnt];
			for(i = 0; i < Cnt;i++)
			{	
				Rd_Multi[i] = pRqList[i].Rq;
				Rd_Multi[i].Result = pRqList[i].ErrMemSize;
				if(Rd_Multi[i].Result != 0) ret_multi = Rd_Multi[i].Result;
			}
			if(ret_multi == 0)
			{
                fixed (IPS7_RQ_MULTI* pBUf = Rd_Multi)
                {
                    ret = IPS7RdMultiCalcPacketCnt(m_Ref, pBUf, Cnt);
				}
			}
			else
			{
				for(i = 0; i < Cnt;i++)
				{	
					if(Rd_Multi[i].Result == 0) Rd_Multi[i].Result = Result.E_NOT_YET_PROCESSED;
					pRqList[i].Rq.Result = Rd_Multi[i].Result;
				}
				ret = ret_multi;
			}
			return ret;
		}
		public Int32 GetConnectStatus()
		{
			return IPS7GetConnectStatus(m_Ref);
		}
		public Int32 SetKeepAlive(UInt32 AliveInterval,UInt32 AliveTime)
		{
			return IPS7SetKeepAlive(m_Ref, AliveInterval, AliveTime);
		}
		public Int32 Connect()
		{
			return IPS7Connect(m_Ref);
		}

		/// <summary>
		/// All identity queries share the single 512-capacity m_StrInfo builder, so concurrent
		/// calls on one instance would overwrite each other's text. strInfo changes only when
		/// Result is 0.
		/// </summary>
		public Int32 GetPLCName(ref String strInfo)
		{
			Int32 Result;
			Result =  IPS7GetPLCName(m_Ref, m_StrInfo);
			if(Result == 0) strInfo = m_StrInfo.ToString();
			return Result;
		}

		public Int32 GetModuleName(ref String strInfo)
		{
			Int32 Result;
			Result = IPS7GetModuleName(m_Ref, m_StrInfo);
			if(Result == 0) strInfo = m_StrInfo.ToString();
			return Result;
		}

		public Int32 GetPlantIdName(ref String strInfo)
		{
			Int32 Result;
			Result = IPS7GetPlantIdName(m_Ref, m_StrInfo);
			if(Result == 0) strInfo = m_StrInfo.ToString();
			return Result;
		}

		public Int32 GetCopyrightEntry(ref String strInfo)
		{
			Int32 Result;
			Result = IPS7GetCopyrightEntry(m_Ref, m_StrInfo);
			if(Result == 0) strInfo = m_StrInfo.ToString();
			return Result;
		}

		public Int32 GetModuleSNr(ref String strInfo)
		{
			Int32 Result;
			Result = IPS7GetModuleSNr(m_Ref, m_StrInfo);
			if(Result == 0) strInfo = m_StrInfo.ToString();
			return Result;
		}

		public Int32 GetModuleTypeName(ref String strInfo)
		{
			Int32 Result;
			Result = IPS7GetModuleTypeName(m_Ref, m_StrInfo);
			if(Result == 0) strInfo = m_StrInfo.ToString();
			return Result;
		}

		public Int32 GetMMCSNr(ref String strInfo)
		{
			Int32 Result;
			Result = IPS7GetMMCSNr(m_Ref, m_StrInfo);
			if(Result == 0) strInfo = m_StrInfo.ToString();
			return Result;
		}

		public Int32 GetOEMId(ref String strInfo)
		{
			Int32 Result;
			Result = IPS7GetOEMId(m_Ref, m_StrInfo);
			if(Result == 0) strInfo = m_StrInfo.ToString();
			return Result;
		}

		public Int32 GetLocationDesignation(ref String strInfo)
	{
		Int32 Result;
		Result = IPS7GetLocationDesignation(m_Ref, m_StrInfo);
		if(Result == 0) strInfo = m_StrInfo.ToString();
		return Result;
	}

	/// <summary>
	/// The locals start at 0, and DateTime is built only on success. Fields outside DateTime's
	/// ranges (for example month 0) make the constructor throw ArgumentOutOfRangeException.
	/// </summary>
	public unsafe Int32 GetPLCTime(ref DateTime PlcTime)
	{
		Int32 Result;
		Int32 year = 0, month = 0, day = 0,  hour = 0,  min = 0,  sec = 0,  ms = 0;
		Result = IPS7GetPLCTime(m_Ref, &year, &month, &day, &hour, &min, &sec, &ms);
		if(Result == 0) 
		{
			PlcTime = new DateTime(year,month, day, hour, min, sec, ms);
		}
		return Result;
	}

	/// <summary>
	/// Sends the individual DateTime fields. Ticks below one millisecond are dropped, and
	/// DateTime.Kind is ignored.
	/// </summary>
	public Int32 SetPLCTime(DateTime PlcTime)
	{
		return IPS7SetPLCTime(m_Ref, PlcTime.Year, PlcTime.Month, PlcTime.Day, 
			PlcTime.Hour, PlcTime.Minute, PlcTime.Second, PlcTime.Millisecond);
	}
    }
}
