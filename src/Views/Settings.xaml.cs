/*
 * Each saved setting is loaded into its control in the constructor, and each control's handler
 * writes its value back to AppSettings.Default and saves it at once. The loaded flag is set only
 * at the end of the constructor. Until then, the SelectionChanged and ValueChanged handlers return
 * early, so filling the controls does not write back or apply anything. The Click handlers skip
 * the check because setting IsChecked in code does not raise Click.
 */
using Ookii.Dialogs.Wpf;
using RaltaRo.Controller;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using AppSettings = RaltaRo.Properties.Settings;

namespace RaltaRo.View
{
    /// <summary>
    /// The settings that the program reads and that no other screen sets.
    /// </summary>
    public partial class Settings : Page
    {
        /// <summary>
        /// Item i of CB_Backup stands for the stored value backupFrequencies[i], so index 0 saves
        /// -1 and index 3 saves 10. The constructor maps back with IndexOf.
        /// </summary>
        private static readonly int[] backupFrequencies = { -1, 1, 5, 10 };

        private readonly bool loaded;

        public Settings()
        {
            InitializeComponent();
            MainWindow.UpdateTitle("Notivity Classic - Settings");

            var settings = AppSettings.Default;

            // Maps the stored mode to a CB_Mode index, which Themes.SetMode later receives as is.
            // System mode gives 0. Theme 0 gives 1 and Theme 1 gives 2. Theme 2 gives ThemeID + 3,
            // so ThemeID 0 gives 3 and ThemeID 2 gives 5.
            CB_Mode.SelectedIndex = settings.IsSystemMode ? 0 : settings.Theme == 2 ? settings.ThemeID + 3 : settings.Theme + 1;
            CHB_Tips.IsChecked = settings.TipsActivated;
            CHB_SidebarCenter.IsChecked = settings.SidebarAligntCenter;
            // A stored value missing from backupFrequencies, such as 3, makes IndexOf return -1,
            // which Math.Max turns into index 0.
            CB_Backup.SelectedIndex = Math.Max(0, Array.IndexOf(backupFrequencies, settings.BU_Frequency));
            TB_BackUpPath.Text = settings.BackUpPath;
            TB_DataLocation.Text = settings.UserDataLocation;
            CB_InputDevice.ItemsSource = Utilities.audioDevices;
            // Utilities.audioDevices holds device names in device-number order, so the stored
            // device number is used directly as the list index.
            CB_InputDevice.SelectedIndex = settings.SoundInputDeviceID;
            S_Gain.Value = settings.SoundInputGain;
            CHB_LoopMedia.IsChecked = settings.LoopMedia;
            CB_MDFont.ItemsSource = Fonts.SystemFontFamilies.OrderBy(f => f.Source);
            CB_MDFont.Text = settings.MDFontFamily;
            TB_ColorH1.Text = settings.ColorH1;
            TB_ColorH2.Text = settings.ColorH2;
            TB_ColorH3.Text = settings.ColorH3;

            // Set last, so that the SelectionChanged and ValueChanged handlers raised while the
            // controls were filled have already returned without saving.
            loaded = true;
        }

        private void CB_Mode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (loaded) Themes.SetMode(CB_Mode.SelectedIndex);
        }

        private void CHB_Tips_Click(object sender, RoutedEventArgs e)
        {
            AppSettings.Default.TipsActivated = CHB_Tips.IsChecked == true;
            AppSettings.Default.Save();
        }

        private void CHB_SidebarCenter_Click(object sender, RoutedEventArgs e)
        {
            AppSettings.Default.SidebarAligntCenter = CHB_SidebarCenter.IsChecked == true;
            AppSettings.Default.Save();
            // Sets the app-wide SidebarAlign resource from the value just saved: Center when
            // checked, Top otherwise.
            Application.Current.Resources["SidebarAlign"] = AppSettings.Default.SidebarAligntCenter ? VerticalAlignment.Center : VerticalAlignment.Top;
        }

        private void CB_Backup_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!loaded) return;
            AppSettings.Default.BU_Frequency = backupFrequencies[CB_Backup.SelectedIndex];
            // BU_Time is set to the same number as the frequency, e.g. 5 for index 2.
            AppSettings.Default.BU_Time = backupFrequencies[CB_Backup.SelectedIndex];
            AppSettings.Default.Save();
        }

        private void BackUpPath_Btn_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new VistaFolderBrowserDialog { SelectedPath = AppSettings.Default.BackUpPath };
            // A cancelled dialog leaves the saved path and the text box unchanged.
            if (dialog.ShowDialog() != true) return;

            AppSettings.Default.BackUpPath = dialog.SelectedPath;
            AppSettings.Default.Save();
            TB_BackUpPath.Text = dialog.SelectedPath;
        }

        private void DataLocation_Btn_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new VistaFolderBrowserDialog { SelectedPath = AppSettings.Default.UserDataLocation };
            // Nothing happens if the dialog is cancelled or the same folder is picked again.
            if (dialog.ShowDialog() != true || dialog.SelectedPath == AppSettings.Default.UserDataLocation) return;

            if (new TellBox("Your notes are copied to the new folder and Notivity restarts. Continue?", "Data folder", Visibility.Visible, TellYesNo.Yes).ShowDialog() != true) return;

            // The old location is kept before it is overwritten, because it is the source for
            // copying the Notivity folder into the new location.
            string oldPath = AppSettings.Default.UserDataLocation;
            AppSettings.Default.UserDataLocation = dialog.SelectedPath;
            AppSettings.Default.Save();
            DataHandler.ImportOlderFiles(Path.Combine(oldPath, "Notivity"), Path.Combine(dialog.SelectedPath, "Notivity"));
        }

        private void CB_InputDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An index of -1, meaning no item is selected, is not saved.
            if (!loaded || CB_InputDevice.SelectedIndex < 0) return;
            AppSettings.Default.SoundInputDeviceID = CB_InputDevice.SelectedIndex;
            AppSettings.Default.Save();
        }

        private void S_Gain_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!loaded) return;
            // The slider's double is stored as a float.
            AppSettings.Default.SoundInputGain = (float)S_Gain.Value;
            AppSettings.Default.Save();
        }

        private void CHB_LoopMedia_Click(object sender, RoutedEventArgs e)
        {
            AppSettings.Default.LoopMedia = CHB_LoopMedia.IsChecked == true;
            AppSettings.Default.Save();
        }

        private void CB_MDFont_LostFocus(object sender, RoutedEventArgs e)
        {
            // Blank text keeps the previous font. Other text is saved trimmed and is not checked
            // against the installed fonts.
            if (string.IsNullOrWhiteSpace(CB_MDFont.Text)) return;
            AppSettings.Default.MDFontFamily = CB_MDFont.Text.Trim();
            AppSettings.Default.Save();
        }

        /// <summary>
        /// One handler serves all three heading boxes and saves all three trimmed texts every time,
        /// with no check of their format.
        /// </summary>
        private void HeadingColor_LostFocus(object sender, RoutedEventArgs e)
        {
            AppSettings.Default.ColorH1 = TB_ColorH1.Text.Trim();
            AppSettings.Default.ColorH2 = TB_ColorH2.Text.Trim();
            AppSettings.Default.ColorH3 = TB_ColorH3.Text.Trim();
            AppSettings.Default.Save();
        }
    }
}
