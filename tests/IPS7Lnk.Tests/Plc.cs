using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using IPS7Lnk;
using PlcStandIn;
using Xunit;

namespace IPS7Lnk.Tests
{
    /// <summary>The PLC stand-in on 127.0.0.1:102 for every test, started once.</summary>
    public class PlcFixture : IDisposable
    {
        public readonly PlcServer Server = new PlcServer(IPAddress.Loopback, new[] {
            "DB10:64", "DB100:256", "PLCName=Test-PLC", "ModuleName=CPU 1", "PlantIdName=Plant 7",
            "CopyrightEntry=(c) test", "ModuleSNr=S-123", "ModuleTypeName=CPU-T", "MMCSNr=MMC-9",
            "OEMId=OEM-5", "LocationDesignation=Hall 3" });

        public PlcFixture() { Server.Start(); }
        public void Dispose() { Server.Stop(); }
    }

    [CollectionDefinition("PLC")]
    public class PlcCollection : ICollectionFixture<PlcFixture> { }

    static class Plc
    {
        /// <summary>An IPS7 opened on the stand-in.</summary>
        public static IPS7 Open()
        {
            IPS7 plc = new IPS7();
            Assert.True(plc.Open("127.0.0.1", 0, 2, 2000, 2000, 2000) >= 0);
            return plc;
        }
    }

    /// <summary>Drives Form1 as a user does: fields, buttons, message boxes.</summary>
    static class Ui
    {
        public static T Get<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        public static string Text(Form form, string name) { return Get<Control>(form, name).Text; }

        public static void Click(Form form, string name) { Get<Button>(form, name).PerformClick(); }

        /// <summary>Runs action, closing each message box that it opens; gives their texts.</summary>
        public static List<string> Boxes(Action action)
        {
            List<string> texts = new List<string>();
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += delegate
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                    {
                        FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (text == null) continue;
                        texts.Add((string)text.GetValue(f));
                        f.Close();
                    }
                };
                timer.Start();
                action();
            }
            return texts;
        }

        /// <summary>A shown Form1, opened on the stand-in.</summary>
        public static CsIPS7LnkDemo.Form1 OpenForm()
        {
            CsIPS7LnkDemo.Form1 form = new CsIPS7LnkDemo.Form1();
            form.Show();
            Get<TextBox>(form, "IPAddress").Text = "127.0.0.1";
            Click(form, "btnOpen");
            return form;
        }

        /// <summary>Rows of listData, each as its cells.</summary>
        public static List<string[]> Rows(Form form)
        {
            List<string[]> rows = new List<string[]>();
            foreach (ListViewItem item in Get<ListView>(form, "listData").Items)
            {
                string[] cells = new string[item.SubItems.Count];
                for (int i = 0; i < cells.Length; i++) cells[i] = item.SubItems[i].Text;
                rows.Add(cells);
            }
            return rows;
        }
    }
}
