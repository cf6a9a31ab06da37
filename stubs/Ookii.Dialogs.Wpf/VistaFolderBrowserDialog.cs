// Stand-in for Ookii.Dialogs.Wpf's VistaFolderBrowserDialog (the package is not served here).
// Only the members this program calls, over WPF's own Microsoft.Win32.OpenFolderDialog.
using Microsoft.Win32;

namespace Ookii.Dialogs.Wpf
{
    public class VistaFolderBrowserDialog
    {
        public bool ShowNewFolderButton { get; set; }

        public string SelectedPath { get; set; } = "";

        public bool? ShowDialog()
        {
            var dialog = new OpenFolderDialog { FolderName = SelectedPath };
            bool? result = dialog.ShowDialog();
            if (result == true)
                SelectedPath = dialog.FolderName;
            return result;
        }
    }
}
