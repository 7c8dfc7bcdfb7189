using System;
using System.Windows.Forms;

namespace CsIPS7LnkDemo
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new Form1());
        }
    }
}
