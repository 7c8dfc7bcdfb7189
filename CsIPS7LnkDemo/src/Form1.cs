/*
 * A Windows Forms demo front end for an S7 PLC link library. The user sets the IP address, rack,
 * slot, PLC type, channel and keep-alive values, then opens the link. Each read button checks the
 * area, DB number, start and count fields, reads typed values into shared fixed buffers and lists
 * them in a grid with decimal, hex and ASCII columns. A multi-read sends several typed requests in
 * one call; each request carries its buffer offset and display type, and the list is rebuilt from
 * those. A timer polls the connection state, and the last library result is kept in one field and
 * shown in the status box.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using IPS7Lnk;

namespace CsIPS7LnkDemo
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Single library handle used by every open, read, info and close call on this form.
        /// </summary>
        IPS7 Plc = new IPS7();
        /// <summary>
        /// Live connection flag, updated by the timer poll and the Connect button; kept apart from
        /// m_bOpened because a link can be opened but not yet connected.
        /// </summary>
        private bool m_bConnected;
        private bool m_bOpened;
        private uint m_uStartAt;
        private char m_DataArea;
        private uint m_uCount;
        private uint m_uDBNo;
        private uint m_uRackNr;
        private uint m_uSlotNr;
        private uint m_uPlcType;
        private uint m_uChannel;
        private uint m_uAccessMode;
        private uint m_KeepAliveInterval;
        private uint m_KeepAliveTime;
        private bool m_bUseKeepAlive;
        /// <summary>
        /// Last library result; 0 means success. Every read, close and info call overwrites it, and
        /// ShowStatus and the list fillers read it.
        /// </summary>
        private int m_Err;
        /// <summary>
        /// Shared result buffers. Single reads fill them from index 0, while the multi-read puts
        /// each request at its own offset so the requests do not overlap.
        /// </summary>
        private ushort[] m_WordBuf = new ushort[2048];
        private double[] m_DoubleBuf = new double[2048];
        private uint[] m_DWordBuf = new uint[2048];
        private byte[] m_ByteBuf = new byte[2048];
        private string[] m_StrBuf = new string[256];
        /// <summary>
        /// Area letters indexed by the cbDataArea selection, so their order must stay the same as
        /// the combo items: input, output, flags, DB, timer, counter.
        /// </summary>
        private char[] m_DataAreas = { 'E', 'A', 'M', 'D', 'T', 'Z' };
        private BindingSource bsD = new BindingSource();

        /// <summary>
        /// Builds the controls, picks the first entry of each combo box and puts the form into its
        /// closed state before the list and help are set up.
        /// </summary>
        public Form1()
        {
            // Must run first, since it creates the controls and wires the SelectedIndexChanged
            // handlers that the next assignments trigger.
            InitializeComponent();
            // Setting the index fires cbDataArea_SelectedIndexChanged; m_bOpened is still false
            // here, so that handler only disables the read buttons.
            cbDataArea.SelectedIndex = 0;
            // Fires cbPlcType_SelectedIndexChanged; for index 0 that handler leaves Rack and Slot
            // at their designer values.
            cbPlcType.SelectedIndex = 0;
            cbChannel.SelectedIndex = 0;
            SetbOpened(false);

            listData.GridLines = true;
            // Adr. / Wert dez. / Wert hex. / ASCII
            listData.Columns[0].Text = "Adr / Addr";
            listData.Columns[1].Text = "Wert/Value(dec.)";
            listData.Columns[2].Text = "Wert/Value(hex)";
            listData.Columns[3].Text = "ASCII";
            // Sizes each column to its header text, so the widths set in the designer are
            // replaced.
            listData.Columns[0].AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
            listData.Columns[1].AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
            listData.Columns[2].AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
            listData.Columns[3].AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);

            // The help path is built from the directory of the running assembly, so F1 help works
            // whatever the current working directory is.
            System.IO.FileInfo fi =
                new System.IO.FileInfo(
                System.Reflection.Assembly.GetExecutingAssembly().Location);
            // Set up the help file
            helpProvider.HelpNamespace = System.IO.Path.Combine(fi.DirectoryName, "ips7lnk.chm");
            // Starts the connection poll; the designer sets its interval to 2000 ms.
            StatusTimer.Start();
            // A relative path, so the logo file is looked up in the current working directory. If
            // it is absent, the picture box stays empty.
            if (System.IO.File.Exists("oem.bmp"))
                Logo.Load("oem.bmp");
        }

        /// <summary>
        /// Switches the whole form between the open and closed states; the open path and the close
        /// path both call it.
        /// </summary>
        void SetbOpened(bool bOpened)
        {
            // Resets the connection flag on every switch. The next timer tick or Connect click
            // sets it again.
            m_bConnected = false;
            // The chained assignment sets every read control and m_bOpened to the same value.
            // btnRdMulti, btnPLCInfo, btnRdStr and btnConnect keep this state, because the
            // data-area handler below never touches them.
            Start.Enabled = Count.Enabled = DBNr.Enabled = btnClose.Enabled = btnRdB.Enabled =
                cbDataArea.Enabled = btnRdReal.Enabled = btnRdDW.Enabled = btnRdW.Enabled =
                btnRdMulti.Enabled = btnPLCInfo.Enabled = btnRdStr.Enabled = btnConnect.Enabled =
                m_bOpened = bOpened;
            // Connection parameters can only be edited while the link is closed, which keeps them
            // matching the open link.
            cbChannel.Enabled = cbPlcType.Enabled = Rack.Enabled = Slot.Enabled =
                btnOpen.Enabled = IPAddress.Enabled = checkUseKeepAlive.Enabled =
                    KeepAliveInterval.Enabled = KeepAliveTime.Enabled = !bOpened;
            // Narrows the read buttons and DBNr to the selected data area.
            cbDataArea_SelectedIndexChanged(this, EventArgs.Empty);
            // Shows "not connected" at once, because m_bConnected was just cleared.
            ShowConnectStatus();
        }

        /// <summary>
        /// Checks the connection fields, maps PLC type and channel to an access mode, opens the
        /// link and, only if that works, turns on keep-alive.
        /// </summary>
        private void btnOpen_Click(object sender, EventArgs e)
        {
            if (IPAddress.Text.Length == 0)
            {
                MessageBox.Show(
                    "Bitte IP-Adresse eingeben. / Please enter ip address.",
                    this.Text);
                return;
            }
            // TryParse rejects empty, negative or non-numeric text without throwing. The parsed
            // values go straight into the fields that OpenEx uses.
            if (!uint.TryParse(Rack.Text, out m_uRackNr) || !uint.TryParse(Slot.Text, out m_uSlotNr))
            {
                MessageBox.Show(
                    "Bitte Rack und Slot eingeben. / Please enter rack and slot.",
                    this.Text);
                return;
            }
            m_uChannel = (uint)cbChannel.SelectedIndex;
            m_uPlcType = (uint)cbPlcType.SelectedIndex;
            m_bUseKeepAlive = checkUseKeepAlive.Checked;
            // PLC type 0 and type 1 pick the OP or PG mode from the channel (index 0 is OP/HMI).
            // Types 2 and 3 each have one fixed mode and ignore the channel. An index outside 0..3
            // matches no case and leaves the previous access mode in place.
            switch (m_uPlcType)
            {
                case 0:
                    if (m_uChannel == 0)
                        m_uAccessMode = IPS7.AM.OP_S7300_400;
                    else m_uAccessMode = IPS7.AM.PG_S7300_400;
                    break;
                case 1:
                    if (m_uChannel == 0)
                        m_uAccessMode = IPS7.AM.OP_S7300_400;
                    else
                        m_uAccessMode = IPS7.AM.PG_S7300_400;
                    // For type 1, the user's rack and slot are overridden with 0 and 1, and the
                    // boxes are updated so the form shows what is actually used.
                    m_uRackNr = 0;
                    m_uSlotNr = 1;
                    Rack.Text = m_uRackNr.ToString();
                    Slot.Text = m_uSlotNr.ToString();
                    break;
                case 2:
                    m_uAccessMode = IPS7.AM.S7200;
                    break;
                case 3:
                    m_uAccessMode = IPS7.AM.SiemensLogo;
                    break;
            }
            int retval = Plc.OpenEx(IPAddress.Text,
                m_uRackNr,
                m_uSlotNr,
                0,
                0,
                m_uAccessMode,
                10000,
                10000,
                10000);
            // Any negative return is kept as the error code. Any non-negative return counts as
            // success and is stored as 0, so later checks only compare with 0.
            if (retval < 0)
                m_Err = retval;
            else
                m_Err = 0;
            ShowStatus();
            if (m_Err == 0)
            {
                // Switching to the open state before the keep-alive setup means the form stays
                // usable even if keep-alive setup throws.
                SetbOpened(true);
                if (m_bUseKeepAlive)
                {
                    // uint.Parse throws on empty or non-numeric text, because these boxes are not
                    // validated like Rack and Slot.
                    m_KeepAliveInterval = uint.Parse(KeepAliveInterval.Text);
                    m_KeepAliveTime = uint.Parse(KeepAliveTime.Text);
                    // Values below 10 ms for the interval or 100 ms for the time skip SetKeepAlive
                    // without any message; these are the limits printed on the form's labels.
                    if (m_KeepAliveInterval >= 10 && m_KeepAliveTime >= 100)
                    {
                        Plc.SetKeepAlive(m_KeepAliveInterval, m_KeepAliveTime);
                    }
                }
            }
        }

        /// <summary>
        /// Turns a library result code into a bilingual message. Codes without a case of their own
        /// fall through to the default branch, which checks the rest with if/else.
        /// </summary>
        private string GetResultString(int Err)
        {
            int i;
            string s;
            switch (Err)
            {
                case IPS7.Result.E_NOERR:
                    s = "Aktion erfolgreich. / Action was successfull!";
                    break;
                case IPS7.Result.E_TIMEOUT:
                    s = "Zeitüberlauf! / Timeout!";
                    break;
                case IPS7.Result.E_NODATA:
                    s = "Datenbereich oder DB nicht vorhanden. / Data area DB does not exist!";
                    break;
                default:
                    // This one numeric code is matched before the named constants and gets its own
                    // message.
                    if (Err == 4660)
                        s = "Demozeit ist abgelaufen (neu starten). / The demo period has expired (restart).";
                    else if (Err == IPS7.Result.E_SOCKERR)
                    {
                        // For socket errors, the detailed number comes from the library and is
                        // printed in both the German and the English half.
                        i = Plc.GetSockErr();
                        s = string.Format(
                            "Socketfehler Nr: {0:D} aufgetreten. / Socket error no:{1:D} occurred!",
                            i, i);
                    }
                    else if (Err == IPS7.Result.E_TYPE_NOTSUPPORTED)
                    {
                        s = "Datentyp oder Format wird nicht unterstützt! / Data type or data format not supported!";
                    }
                    else if (Err == IPS7.Result.E_PC_BUFSIZE)
                    {
                        s = "Das übergebene Array hat zuwenig Elemente. / The Array you passed is to small.";
                    }
                    else if (Err == IPS7.Result.E_ALREADY_OPENED)
                    {
                        s = "Die Open-Funktion wurde bereits aufgerufen. / The Open was called already.";
                    }
                    else if (Err == IPS7.Result.E_BADDATATYPE)
                    {
                        s = "Multi-Access : Gewünschter SPS oder PC Datentyp nicht möglich / desired PLC or PC data type not available";
                    }
                    else if (Err == IPS7.Result.E_PC_S7_DATATYPE_BAD_REL)
                    {
                        s = "Multi-Access : PC und S7-Datentyp stehen int falscher Relation / PC and S7 -datatype beeing in bad relations";
                    }
                    else if (Err == IPS7.Result.E_BADDATACOUNT)
                    {
                        s = "Multi-Access : SPS liefert falsche Anzahl an Daten / PLC sends bad count of data";
                    }
                    else
                    {
                        // Any code not listed here is shown with its number, so new library codes
                        // still produce a readable message.
                        s = string.Format("Unbekannter Fehler aufgetreten. / Unknown error occured! (Nummer/Number: {0:d})",
                            Err);
                    }
                    break;
            }
            return s;
        }

        /// <summary>
        /// Shows the text for m_Err, pink for an error and green for success.
        /// </summary>
        void ShowStatus()
        {
            Status.Text = GetResultString(m_Err);
            if (m_Err != 0)
                Status.BackColor = System.Drawing.Color.LightPink;
            else
                Status.BackColor = System.Drawing.Color.LightGreen;
        }

        private void btnEnd_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Word read: checks the inputs, reads m_uCount 16-bit values into m_WordBuf and lists
        /// them.
        /// </summary>
        private void btnRdW_Click(object sender, EventArgs e)
        {
            if (UpdateData(true))
            {
                // Refresh repaints the status box at once. The read blocks the UI thread, so
                // without it the busy text would not appear until afterwards.
                Status.Text = "Beschäftigt ... / busy ...";
                Status.Refresh();
                this.Cursor = Cursors.WaitCursor;
                m_Err = Plc.Rd(m_DataArea, m_uDBNo, m_uStartAt,
                    m_uCount, m_WordBuf);
                FillDataList(MyDataType.Word);
                this.Cursor = Cursors.Default;
            }
            // Runs even when UpdateData rejected the input, in which case it shows the previous
            // result again.
            ShowStatus();
        }

        /// <summary>
        /// Same flow as the word read, but into m_DoubleBuf, and the list shows only decimal
        /// values.
        /// </summary>
        private void btnRdReal_Click(object sender, EventArgs e)
        {
            if (UpdateData(true))
            {
                Status.Text = "Beschäftigt ... / busy ...";
                Status.Refresh();
                this.Cursor = Cursors.WaitCursor;
                m_Err = Plc.Rd(m_DataArea, m_uDBNo, m_uStartAt, m_uCount,
                    m_DoubleBuf);
                FillDataList(MyDataType.Real);
                this.Cursor = Cursors.Default;
            }
            ShowStatus();
        }

        /// <summary>
        /// Same flow into m_DWordBuf. In the timer area this is the only enabled read button.
        /// </summary>
        private void btnRdDW_Click(object sender, EventArgs e)
        {
            if (UpdateData(true))
            {
                Status.Text = "Beschäftigt ... / busy ...";
                Status.Refresh();
                this.Cursor = Cursors.WaitCursor;
                m_Err = Plc.Rd(m_DataArea, m_uDBNo, m_uStartAt, m_uCount,
                    m_DWordBuf);
                FillDataList(MyDataType.DWord);
                this.Cursor = Cursors.Default;
            }
            ShowStatus();
        }

        /// <summary>
        /// Copies the area, DB number, count and start from the form into the fields that the read
        /// calls use. It returns false after showing a message when a required box is empty.
        /// </summary>
        bool UpdateData(bool bGet)
        {
            // A false argument changes nothing and returns false.
            if (bGet)
            {
                m_DataArea = m_DataAreas[cbDataArea.SelectedIndex];
                if (m_DataArea == 'D')
                {
                    if (DBNr.Text.Length == 0)
                    {
                        MessageBox.Show(
                            "Bitte DB-Nummer eingeben. / Please enter number of DB.",
                            this.Text);
                        return false;
                    }
                    // uint.Parse throws on non-numeric text; only the empty case is caught above.
                    m_uDBNo = uint.Parse(DBNr.Text);
                }
                else
                {
                    // Areas other than DB always send DB number 0, whatever the DBNr box holds.
                    m_uDBNo = 0;
                }
                if (Count.Text.Length == 0)
                {
                    MessageBox.Show(
                        "Bitte Anzahl eingeben. / Please enter a value for count.",
                        this.Text);
                    return false;
                }
                // A count of 0 passes this check, and the list then stays empty.
                m_uCount = uint.Parse(Count.Text);
                if (Start.Text.Length == 0)
                {
                    MessageBox.Show(
                        "Bitte Start eingeben. / Please enter a value for start.",
                       this.Text);
                    return false;
                }
                m_uStartAt = uint.Parse(Start.Text);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Byte read. Unlike the other reads, it restores the cursor before filling the list rather
        /// than after.
        /// </summary>
        private void btnRdB_Click(object sender, EventArgs e)
        {
            if (UpdateData(true))
            {
                Status.Text = "Beschäftigt ... / busy ...";
                Status.Refresh();
                this.Cursor = Cursors.WaitCursor;
                m_Err = Plc.Rd(m_DataArea, m_uDBNo, m_uStartAt,
                    m_uCount, m_ByteBuf);
                this.Cursor = Cursors.Default;
                FillDataList(MyDataType.Byte);
            }
            ShowStatus();
        }

        /// <summary>
        /// Closes the link, resets the form to the closed state and shows the result of the close.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            m_Err = Plc.Close();
            SetbOpened(false);
            ShowStatus();
        }

        /// <summary>
        /// Builds the address prefix that the list writers put before each numeric address. For
        /// example, DB 10 with Word gives "DB10.DBW" and, with start 4, the row "DB10.DBW4". Input
        /// with Byte gives "EB", and a timer gives "T ".
        /// </summary>
        string GetAddrName(MyDataType DataType, char DataArea, uint DBNo)
        {
            if (DataArea == 'D')
            {
                if (DataType == MyDataType.Byte || DataType == MyDataType.Word ||
                    DataType == MyDataType.String)
                {
                    // Strings share the byte prefix, because a string is addressed by its byte
                    // offset.
                    return string.Format("DB{0}.DB{1}", DBNo,
                        DataType == MyDataType.Byte || DataType == MyDataType.String ? "B" : "W");
                }
                else if (DataType == MyDataType.DWord || DataType == MyDataType.Real)
                    return string.Format("DB{0}.DBD", DBNo);
                else if (DataType == MyDataType.Bit) return string.Format("DB{0}.DBX", DBNo);
                else return "";
            }
            else if (DataArea == 'T')
                return "T ";
            else if (DataArea == 'Z')
                return "Z ";
            else // Input, Output, Merker
            {
                // The area letter itself starts the prefix, so E, A and M give EB/EW, AB/AW and
                // MB/MW.
                if (DataType == MyDataType.Byte || DataType == MyDataType.Word ||
                    DataType == MyDataType.String)
                {
                    return string.Format("{0}{1}", DataArea,
                        DataType == MyDataType.Byte || DataType == MyDataType.String ? 'B' : 'W');
                }

                if (DataType == MyDataType.DWord || DataType == MyDataType.Real)
                    return string.Format("{0}D", DataArea);
                // A bit address is just the letter; AddDataToList adds "byte.bit" after it.
                if (DataType == MyDataType.Bit) return string.Format("{0}", DataArea);
                return "";
            }
        }

        /// <summary>
        /// Uses the area and DB number from the last UpdateData, so it is only right after a single
        /// read has refreshed them.
        /// </summary>
        string GetAddrName(MyDataType DataType)
        {
            return GetAddrName(DataType, m_DataArea, m_uDBNo);
        }

        /// <summary>
        /// Rebuilds the list from the shared buffer that matches DataType, using the start and
        /// count of the last single read. On error the list is only cleared.
        /// </summary>
        void FillDataList(MyDataType DataType)
        {
            int i;
            string sAddr;
            ListViewItem lvi;
            char c;
            string s;
            int aInc;
            // BeginUpdate stops redrawing while many rows are added, and the EndUpdate at the end
            // draws once. The two calls must stay paired.
            listData.BeginUpdate();
            listData.Items.Clear();
            if (m_Err == 0)
            {
                sAddr = GetAddrName(DataType);
                if (DataType == MyDataType.Byte)
                {
                    for (i = 0; i < m_uCount; i++)
                    {
                        // Each byte takes one address: start 5 and i = 2 give address 7.
                        lvi = listData.Items.Add(sAddr + string.Format("{0}",
                            m_uStartAt + i));
                        lvi.SubItems.Add(string.Format("{0:D}", m_ByteBuf[i]));
                        lvi.SubItems.Add(string.Format("0x{0:X2}", m_ByteBuf[i]));
                        // Convert.ToChar maps the byte to the char with the same code. A zero byte
                        // is shown as a space, so the cell is not empty.
                        c = Convert.ToChar(m_ByteBuf[i]);
                        s = string.Format("'{0}'", (c == 0 ? ' ' : c));
                        lvi.SubItems.Add(s);
                    }
                }
                else if (DataType == MyDataType.String)
                {
                    // A string read produces one row at the start address, filled from m_StrBuf[0]
                    // whatever the count is.
                    lvi = listData.Items.Add(sAddr + string.Format("{0}", m_uStartAt));
                    string sHexVal = null;
                    foreach(var ch in m_StrBuf[0].ToCharArray())
                    {
                        // (byte)ch keeps only the low 8 bits of each char. sHexVal starts as null,
                        // and the first += turns it into a string.
                        sHexVal += string.Format(" {0:X2}", (byte)ch);
                    }
                    lvi.SubItems.Add(m_StrBuf[0]);
                    lvi.SubItems.Add(sHexVal);
                }
                else
                {
                    if (DataType == MyDataType.Word)
                    {
                        // Words are 2 bytes apart: start 10 gives addresses 10, 12, 14.
                        aInc = 2;
                        for (i = 0; i < m_uCount; i++)
                        {
                            lvi = listData.Items.Add(sAddr + string.Format("{0}",
                                m_uStartAt + i * aInc));
                            lvi.SubItems.Add(string.Format("{0:D}", m_WordBuf[i]));
                            lvi.SubItems.Add(string.Format("0x{0:X4}", m_WordBuf[i]));
                            c = Convert.ToChar((m_WordBuf[i] & 0xff));
                            // The high byte is printed first, so 0x4142 shows as 'AB', the same
                            // order as the bytes in the hex column.
                            char c2 = Convert.ToChar((m_WordBuf[i] >> 8));
                            s = string.Format("'{0}{1}'",
                                (c2 == 0 ? ' ' : c2), (c == 0 ? ' ' : c));
                            lvi.SubItems.Add(s);
                        }
                    }
                    else if (DataType == MyDataType.Real)
                    {
                        // Timers are counted one by one, so timer rows step by 1. Other areas step
                        // by the 4 bytes of each value.
                        if (m_DataArea == 'T')
                            aInc = 1;
                        else
                            aInc = 4;
                        for (i = 0; i < m_uCount; i++)
                        {
                            lvi = listData.Items.Add(sAddr + string.Format("{0}",
                                m_uStartAt + i * aInc));
                            // {0:F} uses the culture's default of two decimals. Reals get no hex
                            // or ASCII column.
                            lvi.SubItems.Add(string.Format("{0:F}", m_DoubleBuf[i]));
                        }
                    }
                    else if (DataType == MyDataType.DWord)
                    {
                        if (m_DataArea == 'T')
                            aInc = 1;
                        else
                            aInc = 4;
                        for (i = 0; i < m_uCount; i++)
                        {
                            lvi = listData.Items.Add(sAddr + string.Format("{0}",
                                m_uStartAt + i * aInc));
                            lvi.SubItems.Add(string.Format("{0:D}", m_DWordBuf[i]));
                            lvi.SubItems.Add(string.Format("0x{0:X8}", m_DWordBuf[i]));
                            // The four bytes are shown most significant first: 0x41424344 gives
                            // 'ABCD'.
                            c = Convert.ToChar((m_DWordBuf[i] & 0xff));
                            char c2 = Convert.ToChar((m_DWordBuf[i] >> 8) & 0xff);
                            char c3 = Convert.ToChar((m_DWordBuf[i] >> 16) & 0xff);
                            char c4 = Convert.ToChar((m_DWordBuf[i] >> 24) & 0xff);
                            s = string.Format("'{0}{1}{2}{3}'",
                                (c4 == 0 ? ' ' : c4), (c3 == 0 ? ' ' : c3),
                                (c2 == 0 ? ' ' : c2), (c == 0 ? ' ' : c));
                            lvi.SubItems.Add(s);
                        }
                    }
                }
            }
            listData.EndUpdate();
        }

        /// <summary>
        /// Stores the selected area and enables only the reads that make sense for it. SetbOpened
        /// also calls it to re-apply this after every open or close.
        /// </summary>
        private void cbDataArea_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_DataArea = m_DataAreas[cbDataArea.SelectedIndex];
            // Everything is disabled first, so a closed form, or an area that allows fewer reads,
            // never keeps an old enabled button.
            DBNr.Enabled = btnRdW.Enabled = btnRdB.Enabled = btnRdDW.Enabled
                = btnRdReal.Enabled = false;
            if (!m_bOpened)
                return;
            // Timers allow only the dword read and counters only the word read. Input, output,
            // flags and DB allow all four typed reads.
            if (m_DataArea == 'T')
                btnRdDW.Enabled = true;
            else if (m_DataArea == 'Z')
                btnRdW.Enabled = true;
            else // Input, Output, Merker, DB
                btnRdW.Enabled = btnRdB.Enabled = btnRdDW.Enabled
                    = btnRdReal.Enabled = true;
            if (m_DataArea == 'D')
                DBNr.Enabled = true;
        }

        /// <summary>
        /// Opens the help file whose full path the constructor put in helpProvider.HelpNamespace.
        /// </summary>
        private void btnHelp_Click(object sender, EventArgs e)
        {
            Help.ShowHelp(this, helpProvider.HelpNamespace);
        }

        /// <summary>
        /// Reads seven fixed, mixed-type requests in one call and lists each at its own buffer
        /// offset. The offsets are 0 and 60 in m_DoubleBuf, 0 and 40 in m_ByteBuf, 10 in m_WordBuf
        /// and 100 in m_DWordBuf, so the requests do not overlap.
        /// </summary>
        private void btnRdMulti_Click(object sender, EventArgs e)
        {
            int Rqs = 30;
            // Thirty request objects are created, but only the first Rqs of them are sent, so the
            // array only limits how many requests can be added.
            IPS7RdMulti[] Rqa = new IPS7RdMulti[Rqs];
            int i;
            for (i = 0; i < Rqs; i++)
            {
                Rqa[i] = new IPS7RdMulti();
            }
            // Rqs is reused from here on as a running count of the requests filled in, and its
            // final value is passed as the request count.
            Rqs = 0; // number of read request
            Rqa[Rqs].Int16('D', 10, 0, 2, ref m_DoubleBuf[0]);
            // UserData0 picks the display type for AddDataToList. UserData1 must equal the buffer
            // index passed to the request, because AddDataToList reads the values from that index.
            Rqa[Rqs].UserData0 = (int)MyDataType.Real; // type der anzeige
            Rqa[Rqs].UserData1 = 0;
            Rqs++;
            Rqa[Rqs].Bit('E', 0, 0, 0, 32, m_ByteBuf);
            Rqa[Rqs].UserData0 = (int)MyDataType.Bit; // type der anzeige
            Rqa[Rqs].UserData1 = 0;
            Rqs++;
            // Bytes start at index 40 so they do not share slots with the bit request, whose
            // values AddDataToList reads one byte per bit from index 0.
            Rqa[Rqs].Byte('E', 0, 0, 20, ref m_ByteBuf[40]);
            Rqa[Rqs].UserData0 = (int)MyDataType.Byte; // type der anzeige
            Rqa[Rqs].UserData1 = 40;
            Rqs++;
            Rqa[Rqs].Word('D', 10, 0, 10, ref m_WordBuf[10]);
            Rqa[Rqs].UserData0 = (int)MyDataType.Word; // type der anzeige
            Rqa[Rqs].UserData1 = 10;
            Rqs++;
            Rqa[Rqs].Real('D', 10, 0, 10, ref m_DoubleBuf[60]);
            Rqa[Rqs].UserData0 = (int)MyDataType.Real; // type der anzeige
            Rqa[Rqs].UserData1 = 60;
            Rqs++;
            // Timer values go into the dword buffer and are shown as DWord rows that step by 1.
            Rqa[Rqs].Timer('T', 0, 5, 10, ref m_DWordBuf[100]);
            Rqa[Rqs].UserData0 = (int)MyDataType.DWord; // type der anzeige
            Rqa[Rqs].UserData1 = 100;
            Rqs++;
            Rqa[Rqs].String('D', 100, 0, 10, ref m_StrBuf[0]);
            Rqa[Rqs].UserData0 = (int)MyDataType.String; // type der anzeige
            Rqa[Rqs].UserData1 = 0;
            Rqs++;
            // The result covers the whole call. Each request also has its own Result, which
            // AddDataToList checks row by row.
            m_Err = Plc.RdMultiBuffered(Rqa, (uint)Rqs);
            // Das entstehende Aufrufmuster (Anzahl, Art usw.) kann vom PC-Programm 
            // zwischengespeichert werden. Das iBuffered sorgt dann dafür, dass bei 
            // gleichem Aufrufmuster bei den folgenden Aufrufen keine an den PC zu  übertragenden 
            // Rq-Daten von der SPS gelesen werden müssen, also im Ergebnis Telegramm-
            // Overhead eingespart wird.

            // fetch the answer data of each request into its buffer
            i = 0;
            // The GetData calls must follow the same order and buffer positions as the requests
            // above, because i steps through Rqa in step with them.
            Rqa[i++].GetData(ref m_DoubleBuf[0]); // int16 values, shown as real
            Rqa[i++].GetData(m_ByteBuf); // bit values
            Rqa[i++].GetData(ref m_ByteBuf[40]); // byte values
            Rqa[i++].GetData(ref m_WordBuf[10]); // word values
            Rqa[i++].GetData(ref m_DoubleBuf[60]); // real values
            Rqa[i++].GetData(ref m_DWordBuf[100]); // times
            Rqa[i++].GetData(ref m_StrBuf[0]);  // read str data
            
            // fill the list with the reply data of all requests
            BeginDataListUpdate();
            // A request that failed on its own still gets its rows, with error text in place of
            // values.
            for (i = 0; i < Rqs; i++)
                this.AddDataToList(Rqa[i]);
            EndDataListUpdate();
            ShowStatus();
        }

        /// <summary>
        /// Pairs with EndDataListUpdate around the rows added by AddDataToList, so the list is
        /// cleared and redrawn once.
        /// </summary>
        void BeginDataListUpdate()
        {
            listData.BeginUpdate();
            listData.Items.Clear();
        }

        void EndDataListUpdate()
        {
            listData.EndUpdate();
        }

        /// <summary>
        /// Adds the rows for one multi-read request. It takes the address from the request and the
        /// values from the shared buffers, starting at UserData1.
        /// </summary>
        void AddDataToList(IPS7RdMulti Rq)
        {
            int i;
            string s;
            int cnt = Rq.Cnt;
            int start = Rq.Start;
            int addr1 = Rq.UserData1;
            MyDataType datatype = (MyDataType)Rq.UserData0;
            int dataarea = Rq.DataArea;
            // Checks for a non-negative result rather than exactly 0, so any non-negative result
            // from the multi-read still lists the rows.
            if (m_Err >= 0)
            {
                string sAddr = GetAddrName(datatype, (char)Rq.DataArea, (uint)Rq.DBNr);
                if (datatype == MyDataType.Bit)
                {
                    // Bit addresses roll over after bit 7: start byte 0, bit 6, with 4 bits gives
                    // 0.6, 0.7, 1.0, 1.1.
                    int iBitAdr = Rq.StartBit;
                    int iByteAdr = Rq.Start;
                    for (i = 0; i < cnt; i++, addr1++)
                    {
                        ListViewItem lvi = listData.Items.Add(sAddr + string.Format("{0}.{1}", iByteAdr, iBitAdr));
                        if (Rq.Result == 0)
                        {
                            // Each bit is shown from its own byte slot at addr1, which moves one
                            // slot per bit.
                            lvi.SubItems.Add(string.Format("{0:D}", (m_ByteBuf[addr1])));
                            lvi.SubItems.Add(string.Format("0x{0:X2}", (m_ByteBuf[addr1])));
                            char c2 = Convert.ToChar(m_ByteBuf[(addr1)]);
                            s = string.Format("'{0}'", (c2 == 0 ? ' ' : c2));
                        }
                        else
                        {
                            s = GetResultString(Rq.Result);
                        }
                        lvi.SubItems.Add(s);
                        if (++iBitAdr > 7)
                        {
                            iBitAdr = 0;
                            iByteAdr++;
                        }
                    }
                }
                else if (datatype == MyDataType.String)
                {
                    ListViewItem lvi = listData.Items.Add(sAddr + string.Format("{0}", start));
                    string sHexVal = null;
                    // When the request failed, only the error text goes into the second column.
                    if (Rq.Result == 0)
                    {
                        foreach(var ch in m_StrBuf[addr1].ToCharArray())
                        {
                            sHexVal += string.Format(" {0:X2}", (byte)ch); 
                        }
                        lvi.SubItems.Add(m_StrBuf[addr1]);
                        lvi.SubItems.Add(sHexVal);
                    }
                    else
                    {
                        lvi.SubItems.Add(GetResultString(Rq.Result));
                    }
                }
                else if (datatype == MyDataType.Byte)
                {
                    // Bytes step by 1 from the request's start address, while addr1 steps through
                    // the buffer from UserData1.
                    for (i = 0; i < cnt; i++, addr1++)
                    {
                        ListViewItem lvi = listData.Items.Add(sAddr + string.Format("{0}",
                            (start + i)));
                        if (Rq.Result == 0)
                        {
                            lvi.SubItems.Add(string.Format("{0:D}", (m_ByteBuf[addr1])));
                            lvi.SubItems.Add(string.Format("0x{0:X2}", (m_ByteBuf[addr1])));
                            char c = Convert.ToChar((m_ByteBuf[addr1]));
                            s = string.Format("'{0}'", (c == 0 ? ' ' : c));
                        }
                        else
                        {
                            s = GetResultString(Rq.Result);
                        }
                        lvi.SubItems.Add(s);
                    }
                }
                else if (datatype == MyDataType.Word)
                {
                    // Word rows step by 2 in the PLC address and by 1 in m_WordBuf, and the ASCII
                    // column shows the high byte first.
                    int aInc = 2;
                    for (i = 0; i < cnt; i++, addr1++)
                    {
                        ListViewItem lvi = listData.Items.Add(sAddr + string.Format("{0}",
                            (start + i * aInc)));
                        if (Rq.Result == 0)
                        {
                            lvi.SubItems.Add(string.Format("{0:D}", (m_WordBuf[addr1])));
                            lvi.SubItems.Add(string.Format("0x{0:X4}", (m_WordBuf[addr1])));
                            char c = Convert.ToChar((m_WordBuf[addr1] & 0xff));
                            char c2 = Convert.ToChar((m_WordBuf[addr1] >> 8));
                            s = string.Format("'{0}{1}'",
                                (c2 == 0 ? ' ' : c2), (c == 0 ? ' ' : c));
                        }
                        else
                        {
                            s = GetResultString(Rq.Result);
                        }
                        lvi.SubItems.Add(s);
                    }
                }
                else if (datatype == MyDataType.Real)
                {
                    int aInc;
                    // Rq.DataArea is an int and is compared with char codes. Timer and counter
                    // rows step by 1, others by 4 bytes.
                    if (dataarea == 'T' || dataarea == 'Z')
                        aInc = 1;
                    else
                        aInc = 4;
                    for (i = 0; i < cnt; i++, addr1++)
                    {
                        ListViewItem lvi = listData.Items.Add(sAddr + string.Format("{0}",
                            (start + i * aInc)));
                        if (Rq.Result == 0)
                        {
                            lvi.SubItems.Add(string.Format("{0:F}", (m_DoubleBuf[addr1])));
                        }
                        else
                        {
                            // For reals, the error text goes into the decimal column, because no
                            // hex or ASCII column is written.
                            lvi.SubItems.Add(string.Format("{0}", GetResultString(Rq.Result)));
                        }
                    }
                }
                else if (datatype == MyDataType.DWord)
                {
                    int aInc;
                    // Same stepping rule as for reals. Timers read through the multi-read land
                    // here, because they are tagged as DWord.
                    if (dataarea == 'T' || dataarea == 'Z')
                        aInc = 1;
                    else
                        aInc = 4;
                    for (i = 0; i < cnt; i++, addr1++)
                    {
                        ListViewItem lvi = listData.Items.Add(sAddr +
                            string.Format("{0}", (start + i * aInc)));
                        if (Rq.Result == 0)
                        {
                            lvi.SubItems.Add(string.Format("{0:D}", (m_DWordBuf[addr1])));
                            lvi.SubItems.Add(string.Format("0x{0:X8}", (m_DWordBuf[addr1])));
                            char c = Convert.ToChar((m_DWordBuf[addr1] & 0xff));
                            char c2 = Convert.ToChar(((m_DWordBuf[addr1] >> 8) & 0xff));
                            char c3 = Convert.ToChar(((m_DWordBuf[addr1] >> 16) & 0xff));
                            char c4 = Convert.ToChar(((m_DWordBuf[addr1] >> 24) & 0xff));
                            s = string.Format("'{0}{1}{2}{3}'",
                                (c4 == 0 ? ' ' : c4), (c3 == 0 ? ' ' : c3),
                                (c2 == 0 ? ' ' : c2), (c == 0 ? ' ' : c));
                        }
                        else
                        {
                            s = GetResultString(Rq.Result);
                        }
                        lvi.SubItems.Add(s);
                    }
                }
            }
        }

        /// <summary>
        /// Polls the library while the link is open. A link that is not open always counts as not
        /// connected.
        /// </summary>
        private void StatusTimer_Tick(object sender, EventArgs e)
        {
            bool bCon = false;
            if (m_bOpened && Plc.GetConnectStatus() == 1)
            {
                bCon = true;
            }
            // The status box is only redrawn when the state changes, not on every tick.
            if (bCon != m_bConnected)
            {
                m_bConnected = bCon;
                ShowConnectStatus();
            }
        }

        private void ShowConnectStatus()
        {
            if (m_bConnected)
            {
                ConnectStatus.Text = "verbunden / connected";
                ConnectStatus.BackColor = System.Drawing.Color.LightGreen;
            }
            else
            {
                ConnectStatus.Text = "nicht verbunden / not connected";
                ConnectStatus.BackColor = System.Drawing.Color.LightPink;
            }
        }

        /// <summary>
        /// Asks the library to connect now instead of waiting for the next poll. Only a return of 1
        /// counts as connected.
        /// </summary>
        private void btnConnect_Click(object sender, EventArgs e)
        {
            if (m_bOpened)
            {
                if (Plc.Connect() == 1)
                    m_bConnected = true;
                else
                    m_bConnected = false;
            }
            ShowConnectStatus();
        }

        private void Form1_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Reads the PLC clock and, only if that works, gathers the optional identity fields into
        /// one message box.
        /// </summary>
        private void btnPLCInfo_Click(object sender, EventArgs e)
        {
            DateTime dt = new DateTime();
            string sRes = "";
            string s = "";

            Status.Text = "Beschäftigt ... / busy ...";
            Status.Refresh();
            // The clock read decides m_Err. If it fails, none of the other queries are made and
            // only the status shows the error.
            m_Err = Plc.GetPLCTime(ref dt);
            if (m_Err == 0)
            {
                // Written day.month.year with a four-digit year, for example 5.3.2021 14:07:09 +
                // 250(ms).
                string sPlcTime =
                    string.Format("PLC-Time: {0:d}.{1:d}.{2:d4} {3:d2}:{4:d2}:{5:d2} + {6:d}(ms)", 
                    dt.Day, dt.Month, dt.Year, dt.Hour, dt.Minute, dt.Second, dt.Millisecond);
                // Each query that does not return 0 is left out of the text. s is reused, so only
                // the value from a successful call is appended.
                if (Plc.GetPLCName(ref s) == 0)
                {
                    sRes += "SPS-Name / Name of the PLC:\n'";
                    sRes += s;
                    sRes += "'\n------------------------------\n";
                }
                if (Plc.GetModuleName(ref s) == 0)
                {
                    sRes += "Baugruppenname / Name of the Module:\n'";
                    sRes += s;
                    sRes += "'\n------------------------------\n";
                }
                if (Plc.GetPlantIdName(ref s) == 0)
                {
                    sRes += "Anlagenname  / Plant identification of PLC:\n'";
                    sRes += s;
                    sRes += "'\n------------------------------\n";
                }
                if (Plc.GetCopyrightEntry(ref s) == 0)
                {
                    sRes += "Copyright Eintrag / entry:\n'";
                    sRes += s;
                    sRes += "'\n------------------------------\n";
                }
                if (Plc.GetModuleSNr(ref s) == 0)
                {
                    sRes += "Seriennummer der Baugruppe / Serial number of the module:\n'";
                    sRes += s;
                    sRes += "'\n------------------------------\n";
                }
                if (Plc.GetModuleTypeName(ref s) == 0)
                {
                    sRes += "Baugruppentyp / Module type name:\n'";
                    sRes += s;
                    sRes += "'\n------------------------------\n";
                }
                if (Plc.GetMMCSNr(ref s) == 0)
                {
                    sRes += "Seriennummer der MMC / Serial number of MMC:\n'";
                    sRes += s;
                    sRes += "'\n------------------------------\n";
                }
                if (Plc.GetLocationDesignation(ref s) == 0)
                {
                    sRes += "Orstkennzeichen der SPS / Location designation PLC:\n'";
                    sRes += s;
                    sRes += "'\n------------------------------\n";
                }
                // The time line always comes last, after whatever identity sections succeeded.
                sRes += sPlcTime;
                MessageBox.Show(sRes, "SPS-Info / PLC-Info");
            }
            ShowStatus();
        }

        /// <summary>
        /// Fills in rack 0 and slot 1 for PLC types 1, 2 and 3. Type 0 leaves whatever the user
        /// typed. btnOpen reads the boxes again, and for type 1 it forces these same values there
        /// too.
        /// </summary>
        private void cbPlcType_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_uPlcType = (uint)cbPlcType.SelectedIndex;
            if (m_uPlcType == 1)
            {
                m_uRackNr = 0;
                m_uSlotNr = 1;
                Rack.Text = m_uRackNr.ToString();
                Slot.Text = m_uSlotNr.ToString();
            }
            else if (m_uPlcType == 2 || m_uPlcType == 3)
            {
                m_uRackNr = 0;
                m_uSlotNr = 1;
                Rack.Text = m_uRackNr.ToString();
                Slot.Text = m_uSlotNr.ToString();
            }
        }

        /// <summary>
        /// Reads a string from the selected area, start and count into m_StrBuf[0], and
        /// FillDataList shows it as a single row.
        /// </summary>
        private void btnRdStr_Click(object sender, EventArgs e)
        {
            if (UpdateData(true))
            {
                Status.Text = "Beschäftigt ... / busy ...";
                Status.Refresh();
                this.Cursor = Cursors.WaitCursor;

                // The string is passed by ref to the first buffer slot; FillDataList and the
                // multi-read also use slot 0.
                m_Err = Plc.Rd(m_DataArea, m_uDBNo, m_uStartAt, // Datenbereich, DB-Nr, Startadresse
                    m_uCount,  //Anzahl Elemente
                    ref m_StrBuf[0]); // Datenpuffer
                this.Cursor = Cursors.Default;
                FillDataList(MyDataType.String); //Anzeige
            }
            ShowStatus();
        }

  
    }
}
