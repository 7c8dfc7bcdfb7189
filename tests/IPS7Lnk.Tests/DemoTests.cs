using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CsIPS7LnkDemo;
using Xunit;

namespace IPS7Lnk.Tests
{
    [Collection("PLC")]
    public class DemoTests
    {
        const string Ok = "Aktion erfolgreich. / Action was successfull!";
        const string NoDb = "Datenbereich oder DB nicht vorhanden. / Data area DB does not exist!";
        static readonly string[] ReadButtons = { "btnRdB", "btnRdW", "btnRdDW", "btnRdReal" };
        readonly PlcFixture plc;

        public DemoTests(PlcFixture plc) { this.plc = plc; }

        /// <summary>Chooses the data area (its index in the box) and the fields, then presses a read button.</summary>
        static List<string[]> Read(Form1 form, int area, string db, string start, string count, string button)
        {
            Ui.Get<ComboBox>(form, "cbDataArea").SelectedIndex = area;
            Ui.Get<TextBox>(form, "DBNr").Text = db;
            Ui.Get<TextBox>(form, "Start").Text = start;
            Ui.Get<TextBox>(form, "Count").Text = count;
            Ui.Click(form, button);
            return Ui.Rows(form);
        }

        static bool Enabled(Form form, string name) { return Ui.Get<Control>(form, name).Enabled; }

        [Fact]
        public void StartShowsClosedState()
        {
            using (Form1 form = new Form1())
            {
                form.Show();
                foreach (string b in new[] { "btnRdB", "btnRdW", "btnRdDW", "btnRdReal", "btnRdMulti", "btnRdStr" })
                    Assert.False(Enabled(form, b));
                Assert.Equal("nicht verbunden / not connected", Ui.Text(form, "ConnectStatus"));
            }
        }

        [Fact]
        public void OpenNeedsIpAddressThenEntersOpenState()
        {
            using (Form1 form = new Form1())
            {
                form.Show();
                Ui.Get<TextBox>(form, "IPAddress").Text = "";
                Assert.Equal(new[] { "Bitte IP-Adresse eingeben. / Please enter ip address." },
                    Ui.Boxes(() => Ui.Click(form, "btnOpen")));
                Assert.True(Enabled(form, "btnOpen"));

                Ui.Get<TextBox>(form, "IPAddress").Text = "127.0.0.1";
                Ui.Click(form, "btnOpen");
                Assert.Equal(Ok, Ui.Text(form, "Status"));
                Assert.False(Enabled(form, "btnOpen"));
                Assert.True(Enabled(form, "btnClose"));
                Assert.True(Enabled(form, "btnRdB"));
                Ui.Click(form, "btnClose");
            }
        }

        [Fact]
        public void PlcTypePresetsRackAndSlotAndS71200ForcesThem()
        {
            using (Form1 form = new Form1())
            {
                form.Show();
                Ui.Get<ComboBox>(form, "cbPlcType").SelectedIndex = 2; // S7 200
                Assert.Equal("0", Ui.Text(form, "Rack"));
                Assert.Equal("1", Ui.Text(form, "Slot"));
                Ui.Get<ComboBox>(form, "cbPlcType").SelectedIndex = 1; // S7 1200
                Ui.Get<TextBox>(form, "Rack").Text = "3";
                Ui.Get<TextBox>(form, "Slot").Text = "4";
                Ui.Get<TextBox>(form, "IPAddress").Text = "127.0.0.1";
                Ui.Click(form, "btnOpen");
                Assert.Equal("0", Ui.Text(form, "Rack"));
                Assert.Equal("1", Ui.Text(form, "Slot"));
                Ui.Click(form, "btnClose");
            }
        }

        [Fact]
        public void DataAreaEnablesTheFittingReadButtons()
        {
            using (Form1 form = Ui.OpenForm())
            {
                ComboBox area = Ui.Get<ComboBox>(form, "cbDataArea");
                area.SelectedIndex = 4; // Timer
                Assert.Equal(new[] { false, false, true, false }, Array.ConvertAll(ReadButtons, b => Enabled(form, b)));
                area.SelectedIndex = 5; // Counter
                Assert.Equal(new[] { false, true, false, false }, Array.ConvertAll(ReadButtons, b => Enabled(form, b)));
                Assert.False(Enabled(form, "DBNr"));
                area.SelectedIndex = 3; // DB
                Assert.Equal(new[] { true, true, true, true }, Array.ConvertAll(ReadButtons, b => Enabled(form, b)));
                Assert.True(Enabled(form, "DBNr"));
                Ui.Click(form, "btnClose");
            }
        }

        [Fact]
        public void ReadBytes()
        {
            IPS7 s7 = Plc.Open();
            s7.Wr(IPS7.DA.DB, 10, 0, 3, new byte[] { 0x41, 0, 0xFF });
            s7.Close();
            using (Form1 form = Ui.OpenForm())
            {
                List<string[]> rows = Read(form, 3, "10", "0", "3", "btnRdB");
                Assert.Equal(Ok, Ui.Text(form, "Status"));
                Assert.Equal(3, rows.Count);
                Assert.Equal(new[] { "DB10.DBB0", "65", "0x41", "'A'" }, rows[0]);
                Assert.Equal(new[] { "DB10.DBB1", "0", "0x00", "' '" }, rows[1]);
                Ui.Click(form, "btnClose");
            }
        }

        [Fact]
        public void ReadWords()
        {
            IPS7 s7 = Plc.Open();
            s7.Wr(IPS7.DA.DB, 10, 4, 2, new ushort[] { 0x4142, 0x1234 });
            s7.Close();
            using (Form1 form = Ui.OpenForm())
            {
                List<string[]> rows = Read(form, 3, "10", "4", "2", "btnRdW");
                Assert.Equal(Ok, Ui.Text(form, "Status"));
                Assert.Equal(new[] { "DB10.DBW4", "16706", "0x4142", "'AB'" }, rows[0]);
                Assert.Equal(new[] { "DB10.DBW6", "4660", "0x1234", "'\u0012" + "4'" }, rows[1]);
                Ui.Click(form, "btnClose");
            }
        }

        [Fact]
        public void ReadDoubleWordsAndTimers()
        {
            IPS7 s7 = Plc.Open();
            s7.Wr(IPS7.DA.DB, 10, 8, 0x41424344u);
            s7.Wr(IPS7.DA.Timer, 0, 3, 1500u);
            s7.Close();
            using (Form1 form = Ui.OpenForm())
            {
                Assert.Equal(new[] { "DB10.DBD8", "1094861636", "0x41424344", "'ABCD'" },
                    Read(form, 3, "10", "8", "1", "btnRdDW")[0]);
                Assert.Equal(new[] { "T 3", "1500", "0x000005DC", "'  \u0005\u00DC'" },
                    Read(form, 4, "", "3", "1", "btnRdDW")[0]);
                Assert.Equal(Ok, Ui.Text(form, "Status"));
                Ui.Click(form, "btnClose");
            }
        }

        [Fact]
        public void ReadReals()
        {
            IPS7 s7 = Plc.Open();
            s7.Wr(IPS7.DA.DB, 10, 12, 2, new[] { 1.5, -0.25 });
            s7.Close();
            using (Form1 form = Ui.OpenForm())
            {
                List<string[]> rows = Read(form, 3, "10", "12", "2", "btnRdReal");
                Assert.Equal(Ok, Ui.Text(form, "Status"));
                Assert.Equal(new[] { "DB10.DBD12", 1.5.ToString("F") }, rows[0]);
                Assert.Equal(new[] { "DB10.DBD16", (-0.25).ToString("F") }, rows[1]);
                Ui.Click(form, "btnClose");
            }
        }

        [Fact]
        public void ReadString()
        {
            IPS7 s7 = Plc.Open();
            s7.Wr(IPS7.DA.DB, 100, 60, 1, new byte[] { 20 });
            s7.Wr(IPS7.DA.DB, 100, 60, "Hi!");
            s7.Close();
            using (Form1 form = Ui.OpenForm())
            {
                Assert.Equal(new[] { "DB100.DBB60", "Hi!", " 48 69 21" }, Read(form, 3, "100", "60", "10", "btnRdStr")[0]);
                Assert.Equal(Ok, Ui.Text(form, "Status"));
                Ui.Click(form, "btnClose");
            }
        }

        [Fact]
        public void ReadOfAMissingDbOrAnEmptyFieldShowsWhy()
        {
            using (Form1 form = Ui.OpenForm())
            {
                Assert.Empty(Read(form, 3, "11", "0", "1", "btnRdB"));
                Assert.Equal(NoDb, Ui.Text(form, "Status"));
                Assert.Equal(new[] { "Bitte Anzahl eingeben. / Please enter a value for count." },
                    Ui.Boxes(() => Read(form, 3, "10", "0", "", "btnRdW")));
                Ui.Click(form, "btnClose");
            }
        }

        [Fact]
        public void SocketErrorShowsItsNumber()
        {
            using (Form1 form = new Form1())
            {
                form.Show();
                Ui.Get<TextBox>(form, "IPAddress").Text = "127.0.0.2";
                Ui.Click(form, "btnOpen");
                Read(form, 2, "", "0", "1", "btnRdB");
                Assert.Equal("Socketfehler Nr: 111 aufgetreten. / Socket error no:111 occurred!", Ui.Text(form, "Status"));
                Ui.Click(form, "btnClose");
            }
        }

        /// <summary>The values that btnRdMulti_Click reads: DB10.DBD0.., EB0.., T5.., DB100.DBB0.</summary>
        static void WriteMultiValues()
        {
            IPS7 s7 = Plc.Open();
            s7.Wr(IPS7.DA.DB, 10, 0, 10, new[] { 1.5, 2.5, 3.5, 4.5, 5.5, 6.5, 7.5, 8.5, 9.5, 10.5 });
            byte[] inputs = new byte[20];
            for (int i = 0; i < inputs.Length; i++) inputs[i] = (byte)(0x41 + i);
            s7.Wr(IPS7.DA.Input, 0, 0, 20, inputs);
            uint[] times = new uint[10];
            for (int i = 0; i < times.Length; i++) times[i] = 100u * (uint)(i + 1);
            s7.Wr(IPS7.DA.Timer, 0, 5, 10, times);
            if (s7.Wr(IPS7.DA.DB, 100, 0, 1, new byte[] { 20 }) == 0)
                s7.Wr(IPS7.DA.DB, 100, 0, "Hello");
            s7.Close();
        }

        [Fact]
        public void RdMultiShowsAllSevenRequests()
        {
            WriteMultiValues();
            using (Form1 form = Ui.OpenForm())
            {
                Ui.Click(form, "btnRdMulti");
                List<string[]> rows = Ui.Rows(form);
                Assert.Equal(Ok, Ui.Text(form, "Status"));
                Assert.Equal(2 + 32 + 20 + 10 + 10 + 10 + 1, rows.Count);
                Assert.Equal(new[] { "DB10.DBD0", 16320.0.ToString("F") }, rows[0]); // 0x3FC0, the first word of 1.5
                Assert.Equal(new[] { "E0.0", "1", "0x01", "'\u0001'" }, rows[2]);  // 0x41: bits 1, 0, ...
                Assert.Equal(new[] { "E0.1", "0", "0x00", "' '" }, rows[3]);
                Assert.Equal(new[] { "EB0", "65", "0x41", "'A'" }, rows[34]);
                Assert.Equal(new[] { "EB1", "66", "0x42", "'B'" }, rows[35]);
                Assert.Equal(new[] { "DB10.DBW0", "16320", "0x3FC0", "'?\u00C0'" }, rows[54]);
                Assert.Equal("DB10.DBW2", rows[55][0]);
                Assert.Equal(new[] { "DB10.DBD4", 2.5.ToString("F") }, rows[65]);
                Assert.Equal(new[] { "T 14", "1000", "0x000003E8", "'  \u0003\u00E8'" }, rows[83]);
                Assert.Equal(new[] { "DB100.DBB0", "Hello", " 48 65 6C 6C 6F" }, rows[84]);
                Ui.Click(form, "btnClose");
            }
        }

        [Fact]
        public void RdMultiShowsEachRequestsOwnResult()
        {
            WriteMultiValues();
            byte[] db100 = plc.Server.Dbs[100];
            plc.Server.Dbs.Remove(100);
            try
            {
                using (Form1 form = Ui.OpenForm())
                {
                    Ui.Click(form, "btnRdMulti");
                    List<string[]> rows = Ui.Rows(form);
                    Assert.Equal(new[] { "DB10.DBD4", 2.5.ToString("F") }, rows[65]);
                    Assert.Equal(new[] { "DB100.DBB0", NoDb }, rows[84]);

                    // a byte request's error shows in its rows, as in every other kind
                    IPS7RdMulti rq = new IPS7RdMulti();
                    byte b = 0;
                    rq.Byte('E', 0, 0, 1, ref b);
                    rq.Result = IPS7.Result.E_NODATA;
                    Ui.Get<ListView>(form, "listData").Items.Clear();
                    typeof(Form1).GetMethod("AddDataToList", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { rq });
                    Assert.Equal(new[] { "EB0", NoDb }, Ui.Rows(form)[0]);
                    Ui.Click(form, "btnClose");
                }
            }
            finally
            {
                plc.Server.Dbs[100] = db100;
            }
        }

        [Fact]
        public void PlcInfoShowsClockAndTexts()
        {
            using (Form1 form = Ui.OpenForm())
            {
                List<string> boxes = Ui.Boxes(() => Ui.Click(form, "btnPLCInfo"));
                Assert.Single(boxes);
                Assert.Contains("SPS-Name / Name of the PLC:\n'Test-PLC'", boxes[0]);
                Assert.Contains("Orstkennzeichen der SPS / Location designation PLC:\n'Hall 3'", boxes[0]);
                Assert.Contains(string.Format("PLC-Time: {0:d}.{1:d}.{2:d4} ", DateTime.Now.Day, DateTime.Now.Month, DateTime.Now.Year), boxes[0]);
                Ui.Click(form, "btnClose");
            }
        }

        [Fact]
        public void ConnectAndStatusPolling()
        {
            using (Form1 form = Ui.OpenForm())
            {
                Assert.Equal("nicht verbunden / not connected", Ui.Text(form, "ConnectStatus"));
                Read(form, 2, "", "0", "1", "btnRdB"); // connects on the way
                for (int i = 0; i < 30 && Ui.Text(form, "ConnectStatus") != "verbunden / connected"; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(100);
                }
                Assert.Equal("verbunden / connected", Ui.Text(form, "ConnectStatus"));
                Ui.Click(form, "btnClose");
                Assert.Equal("nicht verbunden / not connected", Ui.Text(form, "ConnectStatus"));
                Ui.Click(form, "btnOpen");
                Ui.Click(form, "btnConnect");
                Assert.Equal("verbunden / connected", Ui.Text(form, "ConnectStatus"));
                Ui.Click(form, "btnClose");
            }
        }

        [Fact]
        public void CloseReturnsToClosedStateAndEndClosesTheWindow()
        {
            Form1 form = Ui.OpenForm();
            Ui.Click(form, "btnClose");
            Assert.Equal(Ok, Ui.Text(form, "Status"));
            Assert.True(Enabled(form, "btnOpen"));
            Assert.False(Enabled(form, "btnRdB"));
            Ui.Click(form, "btnEnd");
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void HelpOpensTheHelpFileInTheViewer()
        {
            string dir = Path.GetDirectoryName(typeof(Form1).Assembly.Location), seen = Path.GetTempFileName();
            string viewer = Path.Combine(Path.GetTempPath(), "viewer.sh");
            File.WriteAllText(viewer, "#!/bin/sh\nhead -c 4 \"$1\" > " + seen + "\n");
            System.Diagnostics.Process.Start("chmod", "+x " + viewer).WaitForExit();
            Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", viewer);
            Environment.CurrentDirectory = dir; // the demo starts from its folder
            using (Form1 form = new Form1())
            {
                form.Show();
                Ui.Click(form, "btnHelp");
                for (int i = 0; i < 50 && new FileInfo(seen).Length == 0; i++) Thread.Sleep(100);
                Assert.Equal("ITSF", File.ReadAllText(seen));
            }
        }
    }
}
