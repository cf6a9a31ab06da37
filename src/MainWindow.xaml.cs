/*
 * Runs the main window of a note app. At startup it loads user data and settings, restores the
 * last opened note into MainFrame, and then handles navigation between the notes list, calendar,
 * settings and the tasks, text and drawing editors. Two DispatcherTimers keep the UI in step with
 * shared state such as currentNotesIndex, listNotes and listNotePads. A 5 ms timer polls
 * shortcuts, syncs the sidebar buttons and ends other same-named processes; a 200 ms timer
 * refreshes the notepad side panel and workspace edit dates. A window hook fits the maximized
 * borderless window to the monitor work area, and each settings change is saved at once.
 */
using RaltaRo.ListContent;
using RaltaRo.Sound;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using RaltaRo.Model;
using AppSettings = RaltaRo.Properties.Settings;
using static RaltaRo.Model.Utilities;
using RaltaRo.Web;
using RaltaRo.Controller;
using System.Windows.Controls.Primitives;
using RaltaRo.View;
using Ookii.Dialogs.Wpf;
using Window = System.Windows.Window;
using Microsoft.Win32;

namespace RaltaRo;

public partial class MainWindow : Window
{
	/// <summary>
	/// Entries shown in the title search popup; rebuilt on every search text change, and each
	/// entry's Index points into listNotes or listNotePads depending on its Type.
	/// </summary>
	private List<SearchbarContent> searchList = new List<SearchbarContent>();
	/// <summary>
	/// Notes belonging to the current note's notepad, rebuilt by UpdateNoteManagement and bound to
	/// LB_NotesinPad; Index is the position in listNotes.
	/// </summary>
	private List<SearchbarContent> NotepadList = new List<SearchbarContent>();

	/// <summary>
	/// lastButton holds which side panel (1 notepad, 2 structure, 3 pages) was opened last,
	/// starting at 0 until a panel is opened; oldIndex is the note index seen on the previous
	/// management tick.
	/// </summary>
	private int lastButton, oldIndex;

	/// <summary>
	/// While true, the next management tick may reopen the side panel automatically; it is set to
	/// true only when the open note changes and reset by ToggleNoteManaging, so the panel reopens
	/// at most once per note change.
	/// </summary>
	private bool allowextend = true;

	/// <summary>
	/// Name of the workspace whose last-edited date was stamped most recently; starts empty, so the
	/// first note opened inside a named workspace triggers a stamp.
	/// </summary>
	private string workspace = "";

	/// <summary>
	/// Mirrors currentNotesIndex on each 5 ms tick.
	/// </summary>
	private int noteIndex = -1;

	/// <summary>
	/// Edge flags for polled shortcuts: a flag is set when its combination fires and cleared once
	/// the key is seen released, so holding a key down fires its action once instead of on every 5
	/// ms tick.
	/// </summary>
	private bool upPressed, downPressed, leftPressed, rightPressed, hPressed, wPressed, pPressed, sPressed, iPressed;

	/// <summary>
	/// Items shown in the Ctrl+Tab menu, either pages of the open note or all notes; OpenNote reads
	/// its entries by the list box's selected index.
	/// </summary>
	private List<SearchbarContent> tabList = new List<SearchbarContent>();
	public MainWindow()
	{
		// Runs before InitializeComponent, so the accent color resources exist by the time the
		// XAML is loaded.
		CheckAccentColor();
		InitializeComponent();

		// The window handle only exists after SourceInitialized, so the message hook for maximize
		// sizing is attached here rather than directly in the constructor.
		SourceInitialized += (s, e) =>
		{
			IntPtr handle = ((HwndSource)PresentationSource.FromVisual(this)).Handle;
			HwndSource? srcHwnd = HwndSource.FromHwnd(handle);
			srcHwnd.AddHook(WindowProc);
		};

		// Minimize and close switch to a bordered style first; OnActivated switches back to
		// WindowStyle.None once the dispatcher is idle.
		min_btn.Click += (s, e) => { WindowStyle = WindowStyle.SingleBorderWindow; WindowState = WindowState.Minimized; };
		max_btn.Click += max_btn_Click;
		close_btn.Click += (s, e) => { WindowStyle = WindowStyle.SingleBorderWindow; Close(); };

		// On the first run the default DataHandler.path is stored as the data location; on later
		// runs the stored location overrides DataHandler.path before any data is created or
		// loaded.
		if (string.IsNullOrEmpty(AppSettings.Default.UserDataLocation))
		{
			AppSettings.Default.UserDataLocation = DataHandler.path;
			AppSettings.Default.Save();
		}
		else
		{
			DataHandler.path = AppSettings.Default.UserDataLocation;
		}

		if (string.IsNullOrEmpty(AppSettings.Default.BackUpPath))
			AppSettings.Default.BackUpPath = Path.Combine(DataHandler.path, "Notivity", "BackUps");

		// Create runs before Load and LoadEvents, so loading works against the folder layout that
		// Create prepares.
		DataHandler.Create();

		DataHandler.Load();

		calendarEvents = DataHandler.LoadEvents();

		UpdateOverview();

		// In system mode the OS dark mode result (0 or 1) is copied into Theme and saved; any
		// other result leaves Theme unchanged. Outside system mode only Theme 2 needs an explicit
		// call, which applies the custom theme chosen by ThemeID.
		if (AppSettings.Default.IsSystemMode)
		{
			if (Utilities.IsDarkModeEnabled() == 0)
			{
				AppSettings.Default.Theme = 0;
				AppSettings.Default.Save();
			}
			else if (Utilities.IsDarkModeEnabled() == 1)
			{
				AppSettings.Default.Theme = 1;
				AppSettings.Default.Save();
			}
		}
		else
		{
			if (AppSettings.Default.Theme == 2)
			{
				Themes.SetTheme(AppSettings.Default.ThemeID);
			}
		}

		// The notes list is the default page; it is replaced below when a valid last note index is
		// stored.
		MainFrame.Content = new Notes();
		Home_Btn.IsChecked = true;

		// The stored index is range-checked against listNotes because notes may have been removed
		// since it was saved. The note's folder file is created before the editor page is built,
		// and an exception is written to the console and leaves the notes list shown.
		if (AppSettings.Default.LastNoteIndex >= 0 && AppSettings.Default.LastNoteIndex < listNotes.Count)
		{

			try
			{
				currentNotesIndex = AppSettings.Default.LastNoteIndex;
				var type = listNotes[currentNotesIndex].Type;
				if (type == NoteTypes.Tasks)
				{
					DataHandler.CreateNoteFolderFile(listNotes[currentNotesIndex].Name, type);
					MainFrame.Content = new EditTasks();
				}
				else if (type == NoteTypes.Text)
				{
					DataHandler.CreateNoteFolderFile(listNotes[currentNotesIndex].Name, type);
					MainFrame.Content = new EditText();
				}
				else if (type == NoteTypes.Draw)
				{
					DataHandler.CreateNoteFolderFile(listNotes[currentNotesIndex].Name, type);
					MainFrame.Content = new EditDrawing();
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
			
		}

		Console.WriteLine(Environment.SpecialFolder.MyDocuments);

		// Seeds the search list with every note and notepad, so the popup has entries before the
		// user types anything.
		for (int i = 0; i < listNotes.Count; i++)
		{
			searchList.Add(new SearchbarContent { Text = "Open " + listNotes[i].Name, Type = SearchEnum.Note, Index = i, Link = "" });
		}

		for (int i = 0; i < listNotePads.Count; i++)
		{
			searchList.Add(new SearchbarContent { Text = "View Notes in " + listNotePads[i].Name, Type = SearchEnum.Workspace, Index = i, Link = "" });
		}

		LB_search.ItemsSource = null;
		LB_search.ItemsSource = searchList;

		if (AppSettings.Default.AutoStart)
		{
			CB_AutoStart.SelectedIndex = 0;
		}
		else
		{
			CB_AutoStart.SelectedIndex = 1;
		}

		// Maps the stored backup frequency to its radio button; any value other than 1, 5 or 10
		// shows "never".
		switch (AppSettings.Default.BU_Frequency)
		{
			case -1:
				RB_never.IsChecked = true;
				break;
			case 1:
				RB_bu_always.IsChecked = true;
				break;
			case 5:
				RB_bu_five.IsChecked = true;
				break;
			case 10:
				RB_bu_ten.IsChecked = true;
				break;
			default:
				RB_never.IsChecked = true;
				break;
		}

		// CB_Mode index mapping: 0 is system mode, 1 is Theme 0, 2 is Theme 1, and custom themes
		// start at 3. For example, ThemeID 2 selects index 5. CB_Mode_SelectionChanged passes the
		// same index to Themes.SetMode.
		if (AppSettings.Default.IsSystemMode)
		{
			CB_Mode.SelectedIndex = 0;
		}
		else
		{
			if (AppSettings.Default.Theme == 0)
			{
				CB_Mode.SelectedIndex = 1;
			}
			else if (AppSettings.Default.Theme == 1)
			{
				CB_Mode.SelectedIndex = 2;
			}
			else if (AppSettings.Default.Theme == 2)
			{
				CB_Mode.SelectedIndex = AppSettings.Default.ThemeID + 3;
			}
		}

		// The setup dialog and the daily hint are mutually exclusive: the hint only appears once
		// the welcome flag has been cleared by finishing or skipping setup.
		if (AppSettings.Default.IsWelcome)
		{
			SetupDialog.Visibility = Visibility.Visible;
			isDialogOpen = true;
		}
		else
		{
			if (AppSettings.Default.TipsActivated)
			{
				DailyHint dh = new DailyHint();
				dh.Show();
			}
		}

		if (AppSettings.Default.SidebarAligntCenter)
		{
			Application.Current.Resources["SidebarAlign"] = VerticalAlignment.Center;
		}
		else
		{
			Application.Current.Resources["SidebarAlign"] = VerticalAlignment.Top;
		}

		// Starts the 5 ms UI and shortcut polling timer, then the 200 ms side panel timer.
		Timer();

		ManagementTimer();

		CheckAudioInputDevice();
	}

	/// <summary>
	/// Refreshes audioDevices and resets the stored input device index to 0 when it is out of
	/// range. For example, a stored ID of 3 with only 2 devices becomes 0 and is saved.
	/// </summary>
	private void CheckAudioInputDevice()
	{
		Audio.GetAudioInputDevices();

		if (AppSettings.Default.SoundInputDeviceID >= audioDevices.Count)
		{
			AppSettings.Default.SoundInputDeviceID = 0;
			AppSettings.Default.Save();
		}
	}
	/// <summary>
	/// Adds the red, green and blue channels of the window glass color. A sum of 200 or less, or of
	/// 500 or more, writes the fallback brush to the SystemColor resource and returns. Only a sum
	/// from 201 to 499 reaches the last line, which stores the glass color itself under
	/// SystemColorColor. For example, (40, 120, 215) sums to 375 and takes that last path.
	/// </summary>
	private void CheckAccentColor()
	{
		System.Windows.Media.Color col = SystemParameters.WindowGlassColor;

		var val = col.R + col.G + col.B;

		if (val <= 200)
		{
			Application.Current.Resources["SystemColor"] = Brushes.DeepSkyBlue;
			return;
		}
		else if (val >= 500)
		{
			Application.Current.Resources["SystemColor"] = Brushes.DeepSkyBlue;
			return;
		}

		Application.Current.Resources["SystemColorColor"] = SystemParameters.WindowGlassColor;
	}

	/// <summary>
	/// Runs its body only when the stored NewUpdate flag equals showUpdate, then flips the stored
	/// flag so it no longer matches that value. It may offer a one-time import of notes from an
	/// older documents folder, saves the flag, and opens the changelog page in the default browser.
	/// </summary>
	private void UpdateOverview()
	{
		if (AppSettings.Default.NewUpdate == showUpdate)
		{
			AppSettings.Default.NewUpdate = !AppSettings.Default.NewUpdate;

			if (Utilities.Version == "v0.9.0")
			{
				TellBox tb = new TellBox("Would you like to import your old notes? If so, make sure your notes are backed up in case something goes wrong with the import!\nRestart required!", "Update to v0.9.0", Visibility.Visible, TellYesNo.Yes);

				if (tb.ShowDialog() == true)
				{

					// Both the old and the new folder under My Documents must exist before the
					// import is attempted; otherwise an error box is shown and nothing is
					// imported.
					string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "PLP-NoTas");
					string path2 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Notivity");

					if (Directory.Exists(path) && Directory.Exists(path2))
					{
						DataHandler.ImportOlderFiles(path, path2);
					}
					else
					{
						new TellBox("At least one of the required file paths does not exist!", "Error").ShowDialog();
					}
				}
			}

			AppSettings.Default.Save();

			Process.Start(new ProcessStartInfo("https://gallavo.net/changelogs?app=Notivity") { UseShellExecute = true });
		}
	}

	/// <summary>
	/// Declared as a class, so the runtime marshals it by reference to GetMonitorInfo, which fills
	/// rcMonitor and rcWork in place. cbSize must hold the structure's marshaled size before the
	/// call, which the field initializer ensures.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
	public class MONITORINFO
	{
		public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));
		public RECT rcMonitor;
		public RECT rcWork;
		public int dwFlags;
	}

	/// <summary>
	/// Sequential layout of four ints in the same order as the native RECT, so it can be marshaled
	/// inside MONITORINFO.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct RECT
	{
		public int left;
		public int top;
		public int right;
		public int bottom;

		public static readonly RECT Empty;

		public int Width => Math.Abs(right - left);
		public int Height => bottom - top;

		public RECT(int left, int top, int right, int bottom)
		{
			this.left = left;
			this.top = top;
			this.right = right;
			this.bottom = bottom;
		}

		public RECT(RECT rcSrc)
		{
			left = rcSrc.left;
			top = rcSrc.top;
			right = rcSrc.right;
			bottom = rcSrc.bottom;
		}

		public bool IsEmpty => left >= right || top >= bottom;

		public override string ToString()
		{
			// Compares against the default value, so a rectangle with every side at zero prints as
			// empty.
			if (this == Empty) { return "RECT {Empty}"; }
			return "RECT { left : " + left + " / top : " + top + " / right : " + right + " / bottom : " + bottom + " }";
		}

		public override bool Equals(object obj)
		{
			if (!(obj is RECT)) { return false; }
			return (this == (RECT)obj);
		}

		/// <summary>Return the HashCode for this struct (not garanteed to be unique)</summary>
		public override int GetHashCode() => left.GetHashCode() + top.GetHashCode() + right.GetHashCode() + bottom.GetHashCode();


		/// <summary> Determine if 2 RECT are equal (deep compare)</summary>
		public static bool operator ==(RECT rect1, RECT rect2)
		{ return (rect1.left == rect2.left && rect1.top == rect2.top && rect1.right == rect2.right && rect1.bottom == rect2.bottom); }

		/// <summary> Determine if 2 RECT are different(deep compare)</summary>
		public static bool operator !=(RECT rect1, RECT rect2) { return !(rect1 == rect2); }
	}

	/// <summary>
	/// GetMonitorInfo and MonitorFromWindow come from user32 and are used only by WmGetMinMaxInfo.
	/// </summary>
	[DllImport("user32")]
	internal static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);

	[DllImport("User32")]
	internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);

	/// <summary>
	/// Hook attached in the constructor. Only WM_GETMINMAXINFO (0x0024) is acted on; handled stays
	/// false, so WPF still runs its own processing of the message after the structure is adjusted.
	/// </summary>
	private static IntPtr WindowProc(
			  IntPtr hwnd,
			  int msg,
			  IntPtr wParam,
			  IntPtr lParam,
			  ref bool handled)
	{
		switch (msg)
		{
			case 0x0024:
				WmGetMinMaxInfo(hwnd, lParam);
				handled = false;
				break;
		}

		return (IntPtr)0;
	}

	/// <summary>
	/// Reads MINMAXINFO from lParam, replaces the maximized position and size with the work area of
	/// the nearest monitor, and writes it back. Without this, a borderless maximized window covers
	/// the taskbar.
	/// </summary>
	private static void WmGetMinMaxInfo(System.IntPtr hwnd, System.IntPtr lParam)
	{

		MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));

		// Adjust the maximized size and position to fit the work area of the correct monitor
		int MONITOR_DEFAULTTONEAREST = 0x00000002;
		System.IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);

		if (monitor != System.IntPtr.Zero)
		{

			MONITORINFO monitorInfo = new MONITORINFO();
			GetMonitorInfo(monitor, monitorInfo);
			RECT rcWorkArea = monitorInfo.rcWork;
			RECT rcMonitorArea = monitorInfo.rcMonitor;
			// Max position is relative to the monitor origin and max size is the work area size.
			// Example: monitor (0,0,1920,1080) with a 60 px taskbar on the left gives work area
			// (60,0,1920,1080), so the position is (60,0) and the size is 1860x1080.
			mmi.ptMaxPosition.x = Math.Abs(rcWorkArea.left - rcMonitorArea.left);
			mmi.ptMaxPosition.y = Math.Abs(rcWorkArea.top - rcMonitorArea.top);
			mmi.ptMaxSize.x = Math.Abs(rcWorkArea.right - rcWorkArea.left);
			mmi.ptMaxSize.y = Math.Abs(rcWorkArea.bottom - rcWorkArea.top);
		}

		// The structure is copied back into the caller's buffer so that Windows sees the new
		// values.
		Marshal.StructureToPtr(mmi, lParam, true);
	}

	/// <summary>
	/// POINT aka POINTAPI
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct POINT
	{
		/// <summary>
		/// POINT aka POINTAPI
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		public POINT(int x, int y)
		{
			this.x = x;
			this.y = y;
		}
		/// <summary>
		/// x coordinate of point.
		/// </summary>
		public int x;
		/// <summary>
		/// y coordinate of point.
		/// </summary>
		public int y;
	}

	/// <summary>
	/// Field order matches the native MINMAXINFO layout that Marshal.PtrToStructure reads from
	/// lParam; only ptMaxSize and ptMaxPosition are changed here.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct MINMAXINFO
	{
		public POINT ptReserved;
		public POINT ptMaxSize;
		public POINT ptMaxPosition;
		public POINT ptMinTrackSize;
		public POINT ptMaxTrackSize;
	};

	/// <summary>
	/// Switches to a bordered style before toggling between maximized and normal; OnActivated
	/// restores the borderless style afterwards.
	/// </summary>
	private void max_btn_Click(object sender, RoutedEventArgs e)
	{
		WindowStyle = WindowStyle.SingleBorderWindow;

		WindowState = (this.WindowState == WindowState.Maximized) ? WindowState.Normal : WindowState.Maximized;
	}

	/// <summary>
	/// Backup countdown: BU_Time drops by one each time the window closes while the frequency is
	/// not -1. At zero it resets to BU_Frequency and a backup is made. For example, a frequency of
	/// 5 starting at BU_Time 5 backs up on every fifth close, and a frequency of 1 backs up on
	/// every close. When BU_Time is 0 or below, the countdown does nothing.
	/// </summary>
	protected override void OnClosed(EventArgs e)
	{
		if (AppSettings.Default.BU_Frequency > -1)
		{
			if (AppSettings.Default.BU_Time > 0)
			{
				AppSettings.Default.BU_Time -= 1;

				if (AppSettings.Default.BU_Time == 0)
				{
					AppSettings.Default.BU_Time = AppSettings.Default.BU_Frequency;
					Console.WriteLine("BACKUP!!!");
					DataHandler.CreateBackUp();
				}

				AppSettings.Default.Save();
			}
		}

		base.OnClosed(e);

		// The open note index is stored so that the constructor can reopen the same note on the
		// next start; -1 means a non-note page was open.
		AppSettings.Default.LastNoteIndex = currentNotesIndex;
		AppSettings.Default.Save();

		Application.Current.Shutdown();
	}

	protected override void OnActivated(EventArgs e)
	{
		base.OnActivated(e);
		// Restores the borderless style at ApplicationIdle priority, after the pending state
		// change has been processed, undoing the temporary SingleBorderWindow set by the title bar
		// buttons.
		if (WindowStyle != WindowStyle.None)
		{
			Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, (DispatcherOperationCallback)delegate (object unused)
			{
				WindowStyle = WindowStyle.None;
				return null;
			}, null);
		}

		// The search popup is anchored at the left edge of the search bar, or shifted by its full
		// width, depending on MenuDropAlignment.
		if (MenuDropAlignment == "0")
		{
			SearchResults_PopUp.HorizontalOffset = 0;
		}
		else
		{
			SearchResults_PopUp.HorizontalOffset = TitleSearchBar.ActualWidth;
		}
	}

	/// <summary>
	/// Swaps the maximize button glyph and, when maximized, adds a 7.5 px margin on the left, right
	/// and bottom of the content grid.
	/// </summary>
	private void mainwindow_StateChanged(object sender, EventArgs e)
	{
		if (mainwindow.WindowState == WindowState.Normal)
		{
			max_btn.Content = "\uF065";

			ContentGrid.Margin = new Thickness(0,0,0,0);
		}
		else if (mainwindow.WindowState == WindowState.Maximized)
		{
			max_btn.Content = "\uF066";

			ContentGrid.Margin = new Thickness(7.5,0,7.5,7.5);

		}
	}

	/// <summary>
	/// Sets the shared WindowTitle resource; UI bound to that resource picks up the change.
	/// </summary>
	public static void UpdateTitle(string title)
	{
		Application.Current.Resources["WindowTitle"] = title;
	}

	/// <summary>
	/// Collapses the side panel when it is open (at least 50 px wide) and the same button is
	/// pressed again; otherwise opens it at 200 star units and remembers the button. Example:
	/// pressing button 2 while panel 1 is open keeps the panel open and switches lastButton to 2.
	/// Either path clears allowextend, so the auto-open in UpdateNoteManagement waits for the next
	/// note change.
	/// </summary>
	private void ToggleNoteManaging(int button)
	{
		allowextend = false;

		if (Notemanaging.ActualWidth >= 50 && lastButton == button)
		{
			Notemanaging.Width = new GridLength(0, GridUnitType.Star);
			Corner.Visibility = Visibility.Visible;
			NotesInPad_Btn.IsChecked = false;
		}
		else
		{
			Notemanaging.Width = new GridLength(200, GridUnitType.Star);
			Corner.Visibility = Visibility.Hidden;
			lastButton = button;
		}
	}

	/// <summary>
	/// Home, Planner and Settings all clear the open note and its stored index, close owned child
	/// windows, and collapse the side panel before the new page is shown.
	/// </summary>
	private void Home_Btn_Click(object sender, RoutedEventArgs e)
	{
		currentNotesIndex = -1;
		AppSettings.Default.LastNoteIndex = currentNotesIndex;
		AppSettings.Default.Save();

		MainFrame.Content = new Notes();
		CloseChilds();
		Notemanaging.Width = new GridLength(0, GridUnitType.Star);
		Corner.Visibility = Visibility.Visible;
		NotesInPad_Btn.IsChecked = false;
	}
	private void Planner_Btn_Click(object sender, RoutedEventArgs e)
	{
		currentNotesIndex = -1;
		AppSettings.Default.LastNoteIndex = currentNotesIndex;
		AppSettings.Default.Save();
		MainFrame.Content = new CalendarPage();
		CloseChilds();
		Notemanaging.Width = new GridLength(0, GridUnitType.Star);
		Corner.Visibility = Visibility.Visible;
		NotesInPad_Btn.IsChecked = false;
	}
	/// <summary>
	/// allowextend is also cleared here, after ToggleNoteManaging has already cleared it.
	/// </summary>
	private void NotesInPad_Btn_Click(object sender, RoutedEventArgs e)
	{
		ToggleNoteManaging(1);
		g_Notepad.Visibility = Visibility.Visible;
		allowextend = false;
	}

	private void Structure_Btn_Click(object sender, RoutedEventArgs e)
	{
		ToggleNoteManaging(2);
		g_Notepad.Visibility = Visibility.Hidden;
	}

	private void Pages_Btn_Click(object sender, RoutedEventArgs e)
	{
		ToggleNoteManaging(3);
		g_Notepad.Visibility = Visibility.Hidden;
	}

	private void Settings_btn_Click(object sender, RoutedEventArgs e)
	{
		Settings();
	}

	private void Settings()
	{
		currentNotesIndex = -1;
		AppSettings.Default.LastNoteIndex = currentNotesIndex;
		AppSettings.Default.Save();
		MainFrame.Content = new Settings();
		CloseChilds();
		Notemanaging.Width = new GridLength(0, GridUnitType.Star);
		Corner.Visibility = Visibility.Visible;
		NotesInPad_Btn.IsChecked = false;
	}

	/// <summary>
	/// Called every 200 ms unless presentation mode is on. When the open note changes, auto-open is
	/// re-enabled. If the notepad panel is checked, the panel is rebuilt from the open note's
	/// notepad; if it is unchecked and a note is open, the last used panel is reopened once.
	/// </summary>
	private void UpdateNoteManagement()
	{
		if (oldIndex != currentNotesIndex)
		{
			allowextend = true;
			oldIndex = currentNotesIndex;
		}

		if (NotesInPad_Btn.IsChecked == true)
		{
			// Nothing is rebuilt while the notepad name box has focus, so a rename in progress is
			// not overwritten by the next tick.
			if (currentNotesIndex >= 0 && !NotepadName_TB.IsFocused)
			{
				int index = 0;

				NotepadList.Clear();

				var curNote = listNotes[currentNotesIndex].NotePad;

				NotepadName_TB.IsReadOnly = false;
				NewNoteinWS_Btn.Visibility = Visibility.Visible;
				import_btn.Visibility = Visibility.Visible;
				ViewWS_Btn.Visibility = Visibility.Visible;
				EditWorkspace_Btn.Visibility = Visibility.Visible;
				DeleteWorkspace_Btn.Visibility = Visibility.Visible;
				WS_Image.Visibility = Visibility.Visible;

				// The cover image is reloaded only when the notepad name differs from the text
				// box. If no notepad has that name, index stays 0 and the first notepad's image is
				// tried. A failing URI falls back to the bundled cover.
				if (!string.IsNullOrEmpty(curNote))
				{
					if (curNote != NotepadName_TB.Text)
					{
						for (int i = 0; i < listNotePads.Count; i++)
						{
							if (listNotePads[i].Name == curNote)
							{
								index = i;
								break;
							}
						}

						try
						{
							WS_Image.Source = new BitmapImage(new Uri(listNotePads[index].Image));
						}
						catch (Exception ex)
						{
							Console.WriteLine(ex.Message);
							WS_Image.Source = new BitmapImage(new Uri("pack://application:,,,/img/workspace_cover.png"));
						}
					}

					NotepadName_TB.Text = curNote;
				}
				else
				{
					NotepadName_TB.Text = "Other Notes without a Notepad";
				}

				string NoteTypesIcon = "";

				// The icon variable keeps its previous value for a note whose type matches none of
				// the three cases. Notes are matched by exact NotePad text, so an empty notepad
				// name lists the notes that share that same empty or null value.
				for (int i = 0; i < listNotes.Count; i++)
				{
					switch (listNotes[i].Type)
					{
						case NoteTypes.Tasks:
							NoteTypesIcon = "\uF0AE";
							break;
						case NoteTypes.Text:
							NoteTypesIcon = "\uF15C";
							break;
						case NoteTypes.Draw:
							NoteTypesIcon = "\uF5AE";
							break;
					}

					if (listNotes[i].NotePad == curNote)
					{
						NotepadList.Add(new SearchbarContent { Index = i, Link = "", Text = listNotes[i].Name, Type = SearchEnum.Note, TypeIcon = NoteTypesIcon });
					}
				}

				LB_NotesinPad.ItemsSource = null;
				LB_NotesinPad.ItemsSource = NotepadList;
			}
			else if (!NotepadName_TB.IsFocused)
			{
				LB_NotesinPad.ItemsSource = null;
				NotepadName_TB.Text = "No Workspace opened";
				NotepadName_TB.IsReadOnly = true;
				NewNoteinWS_Btn.Visibility = Visibility.Hidden;
				import_btn.Visibility = Visibility.Hidden;
				EditWorkspace_Btn.Visibility = Visibility.Hidden;
				WS_Image.Visibility = Visibility.Hidden;
				DeleteWorkspace_Btn.Visibility = Visibility.Hidden;
				ViewWS_Btn.Visibility = Visibility.Hidden;

				return;
			}
		}
		else if (NotesInPad_Btn.IsChecked == false && currentNotesIndex >= 0 && allowextend)
		{
			if (lastButton == 1)
			{
				g_Notepad.Visibility = Visibility.Visible;
				NotesInPad_Btn.IsChecked = true;
				ToggleNoteManaging(1);
			}
			else if (lastButton == 2)
			{
				g_Notepad.Visibility = Visibility.Hidden;
				ToggleNoteManaging(2);
			}
			else if (lastButton == 3)
			{
				g_Notepad.Visibility = Visibility.Hidden;
				ToggleNoteManaging(3);
			}
			else
			{
				g_Notepad.Visibility = Visibility.Visible;
				NotesInPad_Btn.IsChecked = true;
				ToggleNoteManaging(1);
			}
		}
	}

	/// <summary>
	/// Stamps the workspace of the open note with the current time and saves, but only when that
	/// workspace differs from the one stamped last. Moving between notes of the same workspace
	/// therefore does not save again.
	/// </summary>
	private void UpdateWSLastEdited()
	{
		if (currentNotesIndex >= 0 && currentNotesIndex < listNotes.Count)
		{
			var curNote = listNotes[currentNotesIndex].NotePad;

			if (workspace != curNote)
			{
				workspace = curNote;
				for (int i = 0; i < listNotePads.Count; i++)
				{
					if (workspace == listNotePads[i].Name)
					{
						listNotePads[i].LastEditedDate = DateTime.Now;
						DataHandler.Save();
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// 200 ms timer for the side panel and the edit dates; both are skipped while isPresentation is
	/// set.
	/// </summary>
	private void ManagementTimer()
	{
		DispatcherTimer timer = new DispatcherTimer();
		timer.Interval = TimeSpan.FromMilliseconds(200);

		timer.Tick += (s, a) =>
		{
			if (!isPresentation)
			{
				UpdateNoteManagement();
				UpdateWSLastEdited();
			}
		};

		timer.Start();
	}

	/// <summary>
	/// Ends every other running process whose process name matches this one, leaving the current
	/// process; a failure to end one is written to the console.
	/// </summary>
	private void KillOtherAppWindows()
	{
		Process[] processes = Process.GetProcesses();
		string appName = Process.GetCurrentProcess().ProcessName;
		foreach (var proc in processes)
		{
			if (proc.ProcessName == appName)
			{
				if (proc.Id != Environment.ProcessId)
				{
					try
					{
						proc.Kill();
					}
					catch (Exception ex)
					{
						Console.WriteLine(ex.Message);
					}
				}
			}
		}
	}

	/// <summary>
	/// 5 ms polling loop: handles shortcuts only while ApplicationIsActivated returns true, updates
	/// the checked sidebar button when MainFrame shows a different page, enables the notepad button
	/// only while a note is open, and calls KillOtherAppWindows on every tick.
	/// </summary>
	private void Timer()
	{
		DispatcherTimer timer = new DispatcherTimer();
		timer.Interval = TimeSpan.FromMilliseconds(5);

		timer.Tick += (s, a) =>
		{

			if (ApplicationIsActivated())
			{
				Keys();
			}

			if (Utilities.currentPage != MainFrame.Content)
			{
				Utilities.currentPage = MainFrame.Content;

				// Editors, the notes list and the notepad view all light up Home; calendar and
				// dashboard light up Planner.
				if (Utilities.currentPage is Settings _)
				{
					Settings_btn.IsChecked = true;
				}
				else if (Utilities.currentPage is Notes || Utilities.currentPage is EditDrawing || Utilities.currentPage is EditTasks || Utilities.currentPage is EditText || Utilities.currentPage is ViewNotePad)
				{
					Home_Btn.IsChecked = true;
				}
				else if (Utilities.currentPage is CalendarPage || Utilities.currentPage is DashboardPage)
				{
					Planner_Btn.IsChecked = true;
				}
			}

			if (currentNotesIndex != noteIndex)
			{
				noteIndex = currentNotesIndex;
			}

			NotesInPad_Btn.IsEnabled = currentNotesIndex >= 0;

			KillOtherAppWindows();
		};

		timer.Start();
	}

	/// <summary>
	/// Shortcuts are polled from the keyboard state, not taken from key events. Left Ctrl is
	/// required, Left Shift picks the second set, and Left Win or Left Alt cancel all of them.
	/// </summary>
	private void Keys()
	{
		// Because this is an else-if chain, at most one edge flag is cleared per tick, in the
		// order H, W, P, S, I.
		if (Keyboard.IsKeyUp(Key.H) && hPressed)
		{
			hPressed = false;
		}
		else if (Keyboard.IsKeyUp(Key.W) && wPressed)
		{
			wPressed = false;
		}
		else if (Keyboard.IsKeyUp(Key.P) && pPressed)
		{
			pPressed = false;
		}
		else if (Keyboard.IsKeyUp(Key.S) && sPressed)
		{
			sPressed = false;
		}
		else if (Keyboard.IsKeyUp(Key.I) && iPressed)
		{
			iPressed = false;
		}

		// Ctrl+F has no edge flag, so focus and select-all repeat on every tick while the keys are
		// held.
		if (Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.LWin) && !Keyboard.IsKeyDown(Key.LeftAlt) && Keyboard.IsKeyDown(Key.F))
		{
			TitleSearchBar.Focus();
			TitleSearchBar.SelectAll();
		}

		// Ctrl+H goes home, repeating the Home button's steps; Ctrl+Shift+H below shares the same
		// hPressed flag.
		if (Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.LWin) && !Keyboard.IsKeyDown(Key.LeftAlt) && Keyboard.IsKeyDown(Key.H) && !hPressed)
		{
			currentNotesIndex = -1;
			AppSettings.Default.LastNoteIndex = currentNotesIndex;
			AppSettings.Default.Save();

			MainFrame.Content = new Notes();
			CloseChilds();
			Notemanaging.Width = new GridLength(0, GridUnitType.Star);
			Corner.Visibility = Visibility.Visible;
			NotesInPad_Btn.IsChecked = false;
			hPressed = true;
		}

		if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.LWin) && !Keyboard.IsKeyDown(Key.LeftAlt) && Keyboard.IsKeyDown(Key.W) && !wPressed)
		{
			ToggleNoteManaging(1);
			g_Notepad.Visibility = Visibility.Visible;
			allowextend = false;
			NotesInPad_Btn.IsChecked = true;
			wPressed = true;
		}

		// Ctrl+N has no edge flag; it opens the add-note dialog for the open note's notepad and
		// only works while that button is visible.
		if (Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.LWin) && !Keyboard.IsKeyDown(Key.LeftAlt) && Keyboard.IsKeyDown(Key.N) && NewNoteinWS_Btn.Visibility == Visibility.Visible && currentNotesIndex >= 0)
		{
			AddNoteWindow.Visibility = Visibility.Visible;
			isDialogOpen = true;
			TB_DialogTitle.Text = "Add note to " + listNotes[currentNotesIndex].NotePad;
		}

		if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.LWin) && !Keyboard.IsKeyDown(Key.LeftAlt) && Keyboard.IsKeyDown(Key.I) && import_btn.Visibility == Visibility.Visible && currentNotesIndex >= 0 && !iPressed)
		{
			iPressed = true;
			Import();
		}

		if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.LWin) && !Keyboard.IsKeyDown(Key.LeftAlt) && Keyboard.IsKeyDown(Key.H) && !hPressed)
		{
			ToggleNoteManaging(2);
			g_Notepad.Visibility = Visibility.Hidden;
			hPressed = true;
		}

		if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.LWin) && !Keyboard.IsKeyDown(Key.LeftAlt) && Keyboard.IsKeyDown(Key.P) && !pPressed)
		{
			ToggleNoteManaging(3);
			g_Notepad.Visibility = Visibility.Hidden;
			pPressed = true;
		}

		if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.LWin) && !Keyboard.IsKeyDown(Key.LeftAlt) && Keyboard.IsKeyDown(Key.S) && !sPressed)
		{
			Settings();
			sPressed = true;
		}

		// The Tab menu lives only while Left Ctrl is held: Ctrl+Tab opens it with pages when a
		// note is open, otherwise with notes, and releasing Ctrl (or pressing Win or Alt) hides it
		// in the else branch.
		if (Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.LWin) && !Keyboard.IsKeyDown(Key.LeftAlt))
		{
			if (Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.LWin) && !Keyboard.IsKeyDown(Key.LeftAlt) && Keyboard.IsKeyDown(Key.Tab) && Tabmenu.Visibility == Visibility.Hidden)
			{
				Tabmenu.Visibility = Visibility.Visible;
				isTabMenuOpen = true;

				if (currentNotesIndex >= 0)
				{
					AddItemsToTM(true);
				}
				else
				{
					AddItemsToTM(false);
				}
			}

			if (isTabMenuOpen)
			{
				if (Keyboard.IsKeyDown(Key.Enter) && LB_TMNotes.SelectedIndex >= 0)
				{
					OpenNote();
				}

				if (tabList.Count >= 1)
				{

					// While the menu is open, 1 switches to pages and 2 switches to notes, each
					// only when that list is not already shown.
					if (Keyboard.IsKeyDown(Key.D1) && RB_Pages.IsChecked == false)
					{
						AddItemsToTM(true);
					}
					else if (Keyboard.IsKeyDown(Key.D2) && RB_Notes.IsChecked == false)
					{
						AddItemsToTM(false);
					}

					// Up and Down move by four items and Left and Right by one, each once per key
					// press through its edge flag. Up and Down clamp to the ends: from item 2, Up
					// goes to 0; with 10 items, Down from 7 goes to 9.
					if (Keyboard.IsKeyDown(Key.Up) && !upPressed)
					{
						if (LB_TMNotes.SelectedIndex - 4 >= 0)
						{
							LB_TMNotes.SelectedIndex -= 4;
						}
						else
						{
							LB_TMNotes.SelectedIndex = 0;
						}
						upPressed = true;
					}
					else if (Keyboard.IsKeyDown(Key.Down) && !downPressed)
					{
						if (LB_TMNotes.SelectedIndex + 4 <= LB_TMNotes.Items.Count - 1)
						{
							LB_TMNotes.SelectedIndex += 4;
						}
						else
						{
							LB_TMNotes.SelectedIndex = LB_TMNotes.Items.Count - 1;
						}
						downPressed = true;
					}
					else if (Keyboard.IsKeyDown(Key.Left) && !leftPressed)
					{
						if (LB_TMNotes.SelectedIndex - 1 >= 0)
						{
							LB_TMNotes.SelectedIndex -= 1;
						}
						leftPressed = true;
					}
					else if (Keyboard.IsKeyDown(Key.Right) && !rightPressed)
					{
						if (LB_TMNotes.SelectedIndex + 1 <= LB_TMNotes.Items.Count - 1)
						{
							LB_TMNotes.SelectedIndex += 1;
						}
						rightPressed = true;
					}

					if (Keyboard.IsKeyUp(Key.Up) && upPressed)
					{
						upPressed = false;
					}
					else if (Keyboard.IsKeyUp(Key.Down) && downPressed)
					{
						downPressed = false;
					}
					else if (Keyboard.IsKeyUp(Key.Left) && leftPressed)
					{
						leftPressed = false;
					}
					else if (Keyboard.IsKeyUp(Key.Right) && rightPressed)
					{
						rightPressed = false;
					}
				}
			}
		}
		else
		{
			Tabmenu.Visibility = Visibility.Hidden;
			isTabMenuOpen = false;
		}
	}

	/// <summary>
	/// Fills the Tab menu with the open note's pages when asked and available, otherwise with all
	/// notes, and selects the first entry. Asking for pages with no note open or an empty page list
	/// falls back to notes. Each note entry stores its type name in Link for the mode label.
	/// </summary>
	private void AddItemsToTM(bool page)
	{
		tabList.Clear();

		if (page && currentNotesIndex >= 0 && pages.Count >= 1)
		{
			for (int i = 0; i < pages.Count; i++)
			{
				tabList.Add(new SearchbarContent { Text = pages[i].Name, Index = i, Type = SearchEnum.Page });
			}

			RB_Pages.IsChecked = true;

			TitleTMPages.Text = "Pages";
		}
		else
		{
			for (int i = 0; i < listNotes.Count; i++)
			{
				tabList.Add(new SearchbarContent { Text = listNotes[i].Name, Index = i, TypeIcon = listNotes[i].TypeIcon, Type = SearchEnum.Note, Link = listNotes[i].Type.ToString() });
			}

			RB_Notes.IsChecked = true;

			TitleTMPages.Text = "Notes";
		}

		LB_TMNotes.ItemsSource = null;
		LB_TMNotes.ItemsSource = tabList;

		if (tabList.Count >= 1)
		{
			LB_TMNotes.SelectedIndex = 0;
		}
	}

	private void LB_TMNotes_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
		if (LB_TMNotes.SelectedIndex >= 0)
		{
			OpenNote();
		}
	}

	private void RB_PagesClicked(object sender, RoutedEventArgs e)
	{
		AddItemsToTM(true);
	}

	private void RB_NotesClicked(object sender, RoutedEventArgs e)
	{
		AddItemsToTM(false);
	}

	/// <summary>
	/// A page entry sets goToPageIndex to the selected position. A note entry opens the matching
	/// editor only when it differs from the open note, and then closes any pop-out markdown
	/// windows. The menu is hidden in both cases, but isTabMenuOpen stays set until Ctrl is
	/// released.
	/// </summary>
	private void OpenNote()
	{
		if (LB_TMNotes.SelectedIndex >= 0 && LB_TMNotes.SelectedIndex < tabList.Count)
		{
			if (tabList[LB_TMNotes.SelectedIndex].Type == SearchEnum.Page)
			{
				goToPageIndex = LB_TMNotes.SelectedIndex;
			}
			else if (tabList[LB_TMNotes.SelectedIndex].Type == SearchEnum.Note)
			{
				if (currentNotesIndex != tabList[LB_TMNotes.SelectedIndex].Index)
				{
					currentNotesIndex = tabList[LB_TMNotes.SelectedIndex].Index;

					var type = listNotes[currentNotesIndex].Type;
					if (type == NoteTypes.Tasks)
					{
						DataHandler.CreateNoteFolderFile(listNotes[currentNotesIndex].Name, type);
						MainFrame.Content = new EditTasks();
					}
					else if (type == NoteTypes.Text)
					{
						DataHandler.CreateNoteFolderFile(listNotes[currentNotesIndex].Name, type);
						MainFrame.Content = new EditText();
					}
					else if (type == NoteTypes.Draw)
					{
						DataHandler.CreateNoteFolderFile(listNotes[currentNotesIndex].Name, type);
						MainFrame.Content = new EditDrawing();
					}

					foreach (Window window in Application.Current.Windows)
					{
						if (window.GetType() == typeof(PopOutMarkdown_Win))
						{
							window.Close();
						}
					}
				}
			}

			Tabmenu.Visibility = Visibility.Hidden;
		}
	}

	/// <summary>
	/// Shows the selected item's name and, for notes, a mode label derived from the type name
	/// stored in Link; pages have no Link, so the label keeps its previous text.
	/// </summary>
	private void LB_TMNotes_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		if (LB_TMNotes.SelectedIndex >= 0)
		{
			TB_ItemName.Text = tabList[LB_TMNotes.SelectedIndex].Text;

			if (tabList[LB_TMNotes.SelectedIndex].Link == NoteTypes.Tasks.ToString())
			{
				TB_ItemType.Text = "Tasks Mode";
			}
			else if (tabList[LB_TMNotes.SelectedIndex].Link == NoteTypes.Text.ToString())
			{
				TB_ItemType.Text = "Text Mode";
			}
			else if (tabList[LB_TMNotes.SelectedIndex].Link == NoteTypes.Draw.ToString())
			{
				TB_ItemType.Text = "Draw Mode";
			}
		}
	}

	/// <summary>
	/// Closes every window owned by the main window; used when leaving the editors for Home,
	/// Planner or Settings.
	/// </summary>
	private void CloseChilds()
	{
		foreach (var childWindow in OwnedWindows)
			((Window)childWindow).Close();
	}

	/// <summary>
	/// Rebuilds results by case-sensitive substring match on note and notepad names; an empty query
	/// matches everything. The exact query "WSD Dialog" adds an internal entry with Index 1 that
	/// reopens the setup dialog.
	/// </summary>
	private void TitleSearchBar_TextChanged(object sender, TextChangedEventArgs e)
	{
		searchList.Clear();
		for (int i = 0; i < listNotes.Count; i++)
		{
			if (listNotes[i].Name.Contains(TitleSearchBar.Text))
			{
				searchList.Add(new SearchbarContent { Text = "Open " + listNotes[i].Name, Type = SearchEnum.Note, Index = i, Link = "" });
			}
		}

		for (int i = 0; i < listNotePads.Count; i++)
		{
			if (listNotePads[i].Name.Contains(TitleSearchBar.Text))
			{
				searchList.Add(new SearchbarContent { Text = "View Notes in " + listNotePads[i].Name, Type = SearchEnum.Workspace, Index = i, Link = "" });
			}
		}

		if (TitleSearchBar.Text == "WSD Dialog")
		{
			searchList.Add(new SearchbarContent { Text = "Reopen Setup Dialog", Index = 1, Link = "", Type = SearchEnum.Internal });
		}

		LB_search.ItemsSource = null;
		LB_search.ItemsSource = searchList;
	}

	private void TitleSearchBar_GotFocus(object sender, RoutedEventArgs e)
	{
		// The event args are passed as null; TextChanged does not read them.
		TitleSearchBar_TextChanged(sender, null);
		if (MenuDropAlignment == "0")
		{
			SearchResults_PopUp.HorizontalOffset = 0;
		}
		else
		{
			SearchResults_PopUp.HorizontalOffset = TitleSearchBar.ActualWidth;
		}

		SearchResults_PopUp.IsOpen = true;
		TopGrid.Visibility = Visibility.Visible;
	}

	private void TitleSearchBar_LostFocus(object sender, RoutedEventArgs e)
	{
		SearchResults_PopUp.IsOpen = false;
		TopGrid.Visibility = Visibility.Hidden;
	}

	/// <summary>
	/// Acts on the picked result and then clears the selection so the same entry can be picked
	/// again. The clear fires this handler again with index -1, which the guard ignores. A
	/// workspace result clears the open note before the notepad view is shown.
	/// </summary>
	private void LB_search_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		if (searchList.Count >= 1 && LB_search.SelectedIndex >= 0)
		{
			if (searchList[LB_search.SelectedIndex].Type == SearchEnum.Workspace)
			{
				currentNotesIndex = -1;
				MainFrame.Content = new ViewNotePad(searchList[LB_search.SelectedIndex].Index);
			}
			else if (searchList[LB_search.SelectedIndex].Type == SearchEnum.Note)
			{
				currentNotesIndex = searchList[LB_search.SelectedIndex].Index;

				var type = listNotes[currentNotesIndex].Type;
				if (type == NoteTypes.Tasks)
				{
					DataHandler.CreateNoteFolderFile(listNotes[currentNotesIndex].Name, type);
					MainFrame.Content = new EditTasks();
				}
				else if (type == NoteTypes.Text)
				{
					DataHandler.CreateNoteFolderFile(listNotes[currentNotesIndex].Name, type);
					MainFrame.Content = new EditText();
				}
				else if (type == NoteTypes.Draw)
				{
					DataHandler.CreateNoteFolderFile(listNotes[currentNotesIndex].Name, type);
					MainFrame.Content = new EditDrawing();
				}
			}
			else if (searchList[LB_search.SelectedIndex].Type == SearchEnum.Internal)
			{
				if (searchList[LB_search.SelectedIndex].Index == 1)
				{
					SearchResults_PopUp.IsOpen = false;
					SetupDialog.Visibility = Visibility.Visible;
					isDialogOpen = true;
				}
			}

			LB_search.UnselectAll();
		}
	}

	/// <summary>
	/// Back button of the five-step setup: steps from 2 to 5 move back one page and relabel the
	/// buttons; on step 1 it works as Skip, closes the dialog, and clears the welcome flag so it
	/// does not show on the next start.
	/// </summary>
	private void CancelSetup_Btn_Click(object sender, RoutedEventArgs e)
	{
		if (SetupProgress.Value > 1)
		{
			SetupProgress.Value -= 1;
			switch (SetupProgress.Value)
			{
				case 1:
					Page1.Visibility = Visibility.Visible;
					Page2.Visibility = Visibility.Hidden;
					Page3.Visibility = Visibility.Hidden;
					Page4.Visibility = Visibility.Hidden;
					Page5.Visibility = Visibility.Hidden;
					CancelSetup_Btn.Content = "Skip";
					break;
				case 2:
					Page1.Visibility = Visibility.Hidden;
					Page2.Visibility = Visibility.Visible;
					Page3.Visibility = Visibility.Hidden;
					Page4.Visibility = Visibility.Hidden;
					Page5.Visibility = Visibility.Hidden;
					break;
				case 3:
					Page1.Visibility = Visibility.Hidden;
					Page2.Visibility = Visibility.Hidden;
					Page3.Visibility = Visibility.Visible;
					Page4.Visibility = Visibility.Hidden;
					Page5.Visibility = Visibility.Hidden;
					break;
				case 4:
					Page1.Visibility = Visibility.Hidden;
					Page2.Visibility = Visibility.Hidden;
					Page3.Visibility = Visibility.Hidden;
					Page4.Visibility = Visibility.Visible;
					Page5.Visibility = Visibility.Hidden;
					ContinueSetup_Btn.Content = "Next";
					break;
				case 5:
					Page1.Visibility = Visibility.Hidden;
					Page2.Visibility = Visibility.Hidden;
					Page3.Visibility = Visibility.Hidden;
					Page4.Visibility = Visibility.Hidden;
					Page5.Visibility = Visibility.Visible;
					break;
			}
		}
		else
		{
			SetupDialog.Visibility = Visibility.Hidden;
			isDialogOpen = false;

			AppSettings.Default.IsWelcome = false;
			AppSettings.Default.Save();
		}
	}
	/// <summary>
	/// Steps forward until step 5; on step 5 the button reads Finish, and a further click closes
	/// the dialog and clears the welcome flag.
	/// </summary>
	private void ContinueSetup_Btn_Click(object sender, RoutedEventArgs e)
	{
		if (SetupProgress.Value < 5)
		{
			SetupProgress.Value += 1;
			switch (SetupProgress.Value)
			{
				case 1:
					Page1.Visibility = Visibility.Visible;
					Page2.Visibility = Visibility.Hidden;
					Page3.Visibility = Visibility.Hidden;
					Page4.Visibility = Visibility.Hidden;
					Page5.Visibility = Visibility.Hidden;
					break;
				case 2:
					Page1.Visibility = Visibility.Hidden;
					Page2.Visibility = Visibility.Visible;
					Page3.Visibility = Visibility.Hidden;
					Page4.Visibility = Visibility.Hidden;
					Page5.Visibility = Visibility.Hidden;
					CancelSetup_Btn.Content = "Back";
					break;
				case 3:
					Page1.Visibility = Visibility.Hidden;
					Page2.Visibility = Visibility.Hidden;
					Page3.Visibility = Visibility.Visible;
					Page4.Visibility = Visibility.Hidden;
					Page5.Visibility = Visibility.Hidden;
					break;
				case 4:
					Page1.Visibility = Visibility.Hidden;
					Page2.Visibility = Visibility.Hidden;
					Page3.Visibility = Visibility.Hidden;
					Page4.Visibility = Visibility.Visible;
					Page5.Visibility = Visibility.Hidden;
					break;
				case 5:
					Page1.Visibility = Visibility.Hidden;
					Page2.Visibility = Visibility.Hidden;
					Page3.Visibility = Visibility.Hidden;
					Page4.Visibility = Visibility.Hidden;
					Page5.Visibility = Visibility.Visible;
					ContinueSetup_Btn.Content = "Finish";
					break;
			}
		}
		else
		{
			SetupDialog.Visibility = Visibility.Hidden;
			isDialogOpen = false;

			AppSettings.Default.IsWelcome = false;
			AppSettings.Default.Save();
		}
	}

	/// <summary>
	/// Leaves the setup dialog for the settings page and clears the welcome flag in one step.
	/// </summary>
	private void SettingsLink_Btn_Click(object sender, RoutedEventArgs e)
	{
		currentNotesIndex = -1;
		AppSettings.Default.LastNoteIndex = currentNotesIndex;

		MainFrame.Content = new Settings();

		SetupDialog.Visibility = Visibility.Hidden;
		isDialogOpen = false;

		AppSettings.Default.IsWelcome = false;
		AppSettings.Default.Save();
	}

	private void CB_Mode_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		Themes.SetMode(CB_Mode.SelectedIndex);
	}

	/// <summary>
	/// Adds or removes the app's value under the current user's Run key. The write happens only
	/// when the value is absent, the delete only when it is present, and AutoStart is updated only
	/// in those cases.
	/// </summary>
	private void CB_AutoStart_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		using RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true);
		if (CB_AutoStart.SelectedIndex == 0)
		{
			if (key.GetValue("Notivity") == null)
			{
				AppSettings.Default.AutoStart = true;
				string Location = Process.GetCurrentProcess().MainModule.FileName;
				key.SetValue("Notivity", Location);
			}
		}
		else if (CB_AutoStart.SelectedIndex == 1)
		{
			if (key.GetValue("Notivity") != null)
			{
				AppSettings.Default.AutoStart = false;
				key.DeleteValue("Notivity", false);
			}
		}

		AppSettings.Default.Save();
	}

	/// <summary>
	/// Each backup choice sets the frequency and restarts the close countdown at the same value;
	/// "never" stores -1, which OnClosed skips.
	/// </summary>
	private void RB_bu_always_Click(object sender, RoutedEventArgs e)
	{
		AppSettings.Default.BU_Frequency = 1;
		AppSettings.Default.BU_Time = 1;
		AppSettings.Default.Save();
	}

	private void RB_bu_five_Click(object sender, RoutedEventArgs e)
	{
		AppSettings.Default.BU_Frequency = 5;
		AppSettings.Default.BU_Time = 5;
		AppSettings.Default.Save();
	}

	private void RB_never_Click(object sender, RoutedEventArgs e)
	{
		AppSettings.Default.BU_Frequency = -1;
		AppSettings.Default.BU_Time = -1;
		AppSettings.Default.Save();
	}

	private void RB_bu_ten_Click(object sender, RoutedEventArgs e)
	{
		AppSettings.Default.BU_Frequency = 10;
		AppSettings.Default.BU_Time = 10;
		AppSettings.Default.Save();
	}

	/// <summary>
	/// Opens the picked note in its editor, closes pop-out markdown windows, and clears the
	/// selection. The clear fires this handler again with index -1, which the guard ignores.
	/// </summary>
	private void LB_NotesinPad_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		if (NotepadList.Count >= 1 && LB_NotesinPad.SelectedIndex >= 0)
		{
			if (NotepadList[LB_NotesinPad.SelectedIndex].Type == SearchEnum.Note)
			{
				currentNotesIndex = NotepadList[LB_NotesinPad.SelectedIndex].Index;

				var type = listNotes[currentNotesIndex].Type;
				if (type == NoteTypes.Tasks)
				{
					DataHandler.CreateNoteFolderFile(listNotes[currentNotesIndex].Name, type);
					MainFrame.Content = new EditTasks();
				}
				else if (type == NoteTypes.Text)
				{
					DataHandler.CreateNoteFolderFile(listNotes[currentNotesIndex].Name, type);
					MainFrame.Content = new EditText();
				}
				else if (type == NoteTypes.Draw)
				{
					DataHandler.CreateNoteFolderFile(listNotes[currentNotesIndex].Name, type);
					MainFrame.Content = new EditDrawing();
				}

				foreach (Window window in Application.Current.Windows)
				{
					if (window.GetType() == typeof(PopOutMarkdown_Win))
					{
						window.Close();
					}
				}
			}

			LB_NotesinPad.UnselectAll();
		}
	}

	private void import_btn_Click(object sender, RoutedEventArgs e)
	{
		Import();
	}

	/// <summary>
	/// Shows a warning, then a folder picker; DataHandler.Import runs only when a folder is
	/// confirmed.
	/// </summary>
	private void Import()
	{
		TellBox tb = new TellBox("Make sure you select a note folder! \r\nModified files can break during import, so also make sure that the folder is complete.", "Warning");

		tb.ShowDialog();

		VistaFolderBrowserDialog dialog = new VistaFolderBrowserDialog();
		dialog.ShowNewFolderButton = true;

		if (dialog.ShowDialog().GetValueOrDefault())
		{
			DataHandler.Import(dialog.SelectedPath);
		}
	}

	private void NewNoteinWS_Btn_Click(object sender, RoutedEventArgs e)
	{
		AddNoteWindow.Visibility = Visibility.Visible;
		isDialogOpen = true;
		TB_DialogTitle.Text = "Add note to " + listNotes[currentNotesIndex].NotePad;
	}

	/// <summary>
	/// Renames the open note's notepad on every keystroke. A trimmed name that any notepad already
	/// uses blocks the rename, including the current name itself, so unchanged text does nothing.
	/// Example: with notepads "A" and "B", typing "B" in "A" shows an error and restores "A". On a
	/// rename, every note pointing to the old name moves to the new one and the title is rebuilt;
	/// data is saved each time.
	/// </summary>
	private void NotepadName_TB_TextChanged(object sender, TextChangedEventArgs e)
	{
		if (currentNotesIndex >= 0 && !string.IsNullOrEmpty(NotepadName_TB.Text.Trim()))
		{
			TextBox textbox = sender as TextBox;

			bool canUse = true;

			foreach (var nb in listNotePads)
			{
				if (nb.Name == textbox.Text.Trim())
				{
					canUse = false;
					break;
				}
			}

			string oldName = listNotes[currentNotesIndex].NotePad;

			int workSpaceIndex = -1;

			for (int i = 0; i < listNotePads.Count; i++)
			{
				if (oldName == listNotePads[i].Name)
				{
					workSpaceIndex = i;
					break;
				}
			}

			// Notes without a matching notepad cannot be renamed here.
			if (workSpaceIndex < 0)
				return;

			if (canUse)
			{
				listNotePads[workSpaceIndex].Name = textbox.Text;

				foreach (var nt in listNotes)
				{
					if (nt.NotePad == oldName)
					{
						nt.NotePad = textbox.Text;
					}
				}

				MainWindow.UpdateTitle("Notivity Classic - " + listNotes[currentNotesIndex].NotePad + " / " + listNotes[currentNotesIndex].Name + " (" + listNotes[currentNotesIndex].Type + ")");
			}
			else if (textbox.Text != listNotePads[workSpaceIndex].Name)
			{
				new TellBox("This name is already taken", "Error").ShowDialog();
				textbox.Text = listNotePads[workSpaceIndex].Name;
			}

			DataHandler.Save();
		}
	}

	/// <summary>
	/// If the box does not match the note's notepad when focus leaves, for example after a blank
	/// entry, an error is shown and the stored name is restored.
	/// </summary>
	private void NotepadName_TB_LostFocus(object sender, RoutedEventArgs e)
	{
		if (currentNotesIndex >= 0 && NotepadName_TB.Text != listNotes[currentNotesIndex].NotePad)
		{
			new TellBox("Please make sure that you use a valid name.", "Error").ShowDialog();
			NotepadName_TB.Text = listNotes[currentNotesIndex].NotePad;
		}
	}

	/// <summary>
	/// The new note takes the open note's notepad, read before the insert, and goes to the front of
	/// listNotes, so setting currentNotesIndex to 0 afterwards selects it. The folder file is
	/// created and data saved before the editor opens.
	/// </summary>
	private void AddTaskNote_Btn_Click(object sender, RoutedEventArgs e)
	{
		AddNoteWindow.Visibility = Visibility.Hidden;
		isDialogOpen = false;

		var noteName = Utilities.CheckName();

		listNotes.Insert(0, new NotesContent { Name = noteName, Date = DateTime.Now, DateString = DateTime.Now.ToShortDateString(), Type = NoteTypes.Tasks, NotePad = listNotes[currentNotesIndex].NotePad, TypeIcon = "\uF0AE", ImagePath = "pack://application:,,,/PLP-NoTas;component/img/TaskMode.png" });

		DataHandler.CreateNoteFolderFile(noteName, NoteTypes.Tasks);

		DataHandler.Save();
		currentNotesIndex = 0;
		MainFrame.Content = new EditTasks();
	}

	private void AddTextNote_Btn_Click(object sender, RoutedEventArgs e)
	{
		AddNoteWindow.Visibility = Visibility.Hidden;
		isDialogOpen = false;

		var noteName = Utilities.CheckName();

		listNotes.Insert(0, new NotesContent { Name = noteName, Date = DateTime.Now, DateString = DateTime.Now.ToShortDateString(), Type = NoteTypes.Text, NotePad = listNotes[currentNotesIndex].NotePad, TypeIcon = "\uF15C", ImagePath = "pack://application:,,,/PLP-NoTas;component/img/TextMode.png" });

		DataHandler.CreateNoteFolderFile(noteName, NoteTypes.Text);

		DataHandler.Save();
		currentNotesIndex = 0;
		MainFrame.Content = new EditText();
	}

	private void AddDrawNote_Btn_Click(object sender, RoutedEventArgs e)
	{
		AddNoteWindow.Visibility = Visibility.Hidden;
		isDialogOpen = false;

		var noteName = Utilities.CheckName();

		listNotes.Insert(0, new NotesContent { Name = noteName, Date = DateTime.Now, DateString = DateTime.Now.ToShortDateString(), Type = NoteTypes.Draw, NotePad = listNotes[currentNotesIndex].NotePad, TypeIcon = "\uF5AE", ImagePath = "pack://application:,,,/PLP-NoTas;component/img/DrawMode.png" });

		DataHandler.CreateNoteFolderFile(noteName, NoteTypes.Draw);

		DataHandler.Save();
		currentNotesIndex = 0;
		MainFrame.Content = new EditDrawing();
	}

	/// <summary>
	/// Opens the notepad view for the notepad whose name matches the text box exactly and clears
	/// the open note; nothing happens when no name matches.
	/// </summary>
	private void ViewWS_Btn_Click(object sender, RoutedEventArgs e)
	{
		for (int i = 0; i < listNotePads.Count; i++)
		{
			if (listNotePads[i].Name == NotepadName_TB.Text)
			{
				MainFrame.Content = new ViewNotePad(i);
				currentNotesIndex = -1;
				break;
			}
		}
	}

	private void EditWorkspace_Btn_Click(object sender, RoutedEventArgs e)
	{
		EditWSDialog.Visibility = Visibility.Visible;

		isDialogOpen = true;
	}

	private void EditSearchIMG_Btn_Click(object sender, RoutedEventArgs e)
	{
		OpenFileDialog dialog = new OpenFileDialog();
		dialog.Filter = "PNG|*.png|JPG|*.jpg;*.jpeg|GIF|*.gif|Bitmap|*.bmp|WEBP|*.webp|ICO|*.ico|All files|*.*";

		if (dialog.ShowDialog() == true)
		{
			TB_WSImage.Text = dialog.FileName;
		}
	}

	private void EditCancelSetup_Btn_Click(object sender, RoutedEventArgs e)
	{
		EditWSDialog.Visibility = Visibility.Hidden;
		isDialogOpen = false;
	}

	/// <summary>
	/// Needs a non-blank path to an existing file. The path is stored on the open note's notepad,
	/// saved, and shown as the cover; a load failure shows an empty image. A missing file keeps the
	/// dialog open.
	/// </summary>
	private void EditContinueSetup_Btn_Click(object sender, RoutedEventArgs e)
	{
		if (!String.IsNullOrEmpty(TB_WSImage.Text.Trim()))
		{
			if (File.Exists(TB_WSImage.Text.Trim()))
			{
				int workSpaceIndex = -1;

				for (int i = 0; i < listNotePads.Count; i++)
				{
					if (listNotePads[i].Name == listNotes[currentNotesIndex].NotePad)
					{
						workSpaceIndex = i;
						break;
					}
				}

				if (workSpaceIndex < 0)
					return;

				listNotePads[workSpaceIndex].Image = TB_WSImage.Text.Trim();
				DataHandler.Save();


				try
				{
					WS_Image.Source = new BitmapImage(new Uri(listNotePads[workSpaceIndex].Image));
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex.Message);
					WS_Image.Source = new BitmapImage();
				}

				EditWSDialog.Visibility = Visibility.Hidden;
				isDialogOpen = false;
			}
			else
			{
				new TellBox("The selected file does not exist, please select another file..", "Error").ShowDialog();
				return;
			}
		}
		else
		{
			new TellBox("Please make sure that you use valid names.", "Error").ShowDialog();
		}
	}

	/// <summary>
	/// After confirmation, deletes the notepad named in the text box through DeleteController and
	/// returns to the notes list with no note open.
	/// </summary>
	private void DeleteWorkspace_Btn_Click(object sender, RoutedEventArgs e)
	{
		TellBox tellBox = new TellBox("Do you really want to delete " + NotepadName_TB.Text + "? All included notes will be deleted as well. This can never be undone!", "Delete " + NotepadName_TB.Text, Visibility.Visible, TellYesNo.Yes);

		if (tellBox.ShowDialog() == true)
		{
			DeleteController.DeleteWorkspace(NotepadName_TB.Text);

			currentNotesIndex = -1;
			MainFrame.Content = new Notes();
		}
	}

	private void CloseAddNote_Btn_Click(object sender, RoutedEventArgs e)
	{
		AddNoteWindow.Visibility = Visibility.Hidden;
		isDialogOpen = false;
	}

	/// <summary>
	/// Returns the position of the first note with exactly this name, or -1 when none matches.
	/// </summary>
	private int GetNoteIndex(string name)
	{
		for (int i = 0; i < listNotes.Count; i++)
		{
			if (name == listNotes[i].Name)
			{
				return i;
			}
		}
		return -1;
	}

	private void LB_NotesinPad_GotFocus(object sender, RoutedEventArgs e)
	{
	}

	/// <summary>
	/// Clicking the overlay grid closes the search popup and hides the overlay.
	/// </summary>
	private void TopGrid_MouseDown(object sender, MouseButtonEventArgs e)
	{
		SearchResults_PopUp.IsOpen = false;
		TopGrid.Visibility = Visibility.Hidden;
	}
}
