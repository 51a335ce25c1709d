using System;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using AppSelWindow.AppSelectInterface;
using AppSelWindow.ViewModel;

namespace AppSelWindow
{
    /// <summary>
    /// AppSelWindow.exe show_dialog [styleMode]: shows the picker and prints the choice on stdout
    /// as Base64 of the UTF-16 text name|path|type|fullName|verification|result, where type is
    /// the AppType number and result the DialogResult number.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length == 0 || args[0] != "show_dialog")
            {
                return 1;
            }

            var window = new MainWindow(new AppSelectTreeViewModel());
            new System.Windows.Application().Run(window);
            Console.Out.Write(window.Output);
            return 0;
        }

        internal static string FormatSelection(string name, string path, AppType type, string fullName, string verification, DialogResult result)
        {
            string text = string.Join("|", name, path, ((int)type).ToString(), fullName, verification, ((int)result).ToString());
            return Convert.ToBase64String(Encoding.Unicode.GetBytes(text));
        }
    }
}
