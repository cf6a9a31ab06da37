/*
 * Applies and persists the app's color scheme and hands out theme-dependent brushes. SetMode
 * stores the choice in the user settings (system mode, the Theme value and, for the colored
 * themes, a ThemeID) and, for the colored themes only, calls SetTheme. SetTheme picks one of seven
 * palette methods, each of which overwrites the same seven application resources and then rebuilds
 * the banner gradient from two of them. GetThemeBrush and GetCalendarThemeColors read the stored
 * Theme value and, for the colored themes, the resources those palette methods wrote, so SetTheme
 * must have run first for those reads to reflect the chosen palette.
 */
using System.Windows;
using System.Windows.Media;

namespace RaltaRo.Controller
{
    internal class Themes
    {
        #region Modes

        /// <summary>
        /// Sets the current mode.
        /// </summary>
        /// <param name="selectionIndex">the mode it should be set to.</param>
        public static void SetMode(int selectionIndex)
        {
            // Selection indexes 0–9 map to settings; any other index changes and saves nothing.
            switch (selectionIndex)
            {
                // System mode: Theme takes whatever Utilities.IsDarkModeEnabled returns, and no
                // palette resources are touched here.
                case 0:
                    Properties.Settings.Default.IsSystemMode = true;
                    Properties.Settings.Default.Theme = Utilities.IsDarkModeEnabled();
                    Properties.Settings.Default.Save();
                    break;
                // Indexes 1 and 2 store Theme 0 and 1 with system mode off; like case 0 they leave
                // the palette resources as they are.
                case 1:
                    Properties.Settings.Default.IsSystemMode = false;
                    Properties.Settings.Default.Theme = 0;
                    Properties.Settings.Default.Save();
                    break;
                case 2:
                    Properties.Settings.Default.IsSystemMode = false;
                    Properties.Settings.Default.Theme = 1;
                    Properties.Settings.Default.Save();
                    break;
                // Indexes 3–9 all store Theme 2 and a ThemeID equal to the index minus 3, e.g.
                // index 5 gives ThemeID 2, which SetTheme maps to Green.
                case 3:
                    Properties.Settings.Default.IsSystemMode = false;
                    Properties.Settings.Default.Theme = 2;
                    Properties.Settings.Default.ThemeID = 0;
                    // Settings are saved before the palette is applied, so the choice persists
                    // even if applying it fails.
                    Properties.Settings.Default.Save();
                    // Passes the ThemeID just stored, so the saved value and the applied palette
                    // match.
                    SetTheme(Properties.Settings.Default.ThemeID);
                    break;
                case 4:
                    Properties.Settings.Default.IsSystemMode = false;
                    Properties.Settings.Default.Theme = 2;
                    Properties.Settings.Default.ThemeID = 1;
                    Properties.Settings.Default.Save();
                    SetTheme(Properties.Settings.Default.ThemeID);
                    break;
                case 5:
                    Properties.Settings.Default.IsSystemMode = false;
                    Properties.Settings.Default.Theme = 2;
                    Properties.Settings.Default.ThemeID = 2;
                    Properties.Settings.Default.Save();
                    SetTheme(Properties.Settings.Default.ThemeID);
                    break;
                case 6:
                    Properties.Settings.Default.IsSystemMode = false;
                    Properties.Settings.Default.Theme = 2;
                    Properties.Settings.Default.ThemeID = 3;
                    Properties.Settings.Default.Save();
                    SetTheme(Properties.Settings.Default.ThemeID);
                    break;
                case 7:
                    Properties.Settings.Default.IsSystemMode = false;
                    Properties.Settings.Default.Theme = 2;
                    Properties.Settings.Default.ThemeID = 4;
                    Properties.Settings.Default.Save();
                    SetTheme(Properties.Settings.Default.ThemeID);
                    break;
                case 8:
                    Properties.Settings.Default.IsSystemMode = false;
                    Properties.Settings.Default.Theme = 2;
                    Properties.Settings.Default.ThemeID = 5;
                    Properties.Settings.Default.Save();
                    SetTheme(Properties.Settings.Default.ThemeID);
                    break;
                case 9:
                    Properties.Settings.Default.IsSystemMode = false;
                    Properties.Settings.Default.Theme = 2;
                    Properties.Settings.Default.ThemeID = 6;
                    Properties.Settings.Default.Save();
                    SetTheme(Properties.Settings.Default.ThemeID);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sets the current theme.
        /// </summary>
        /// <param name="theme">the id of the new theme.</param>
        public static void SetTheme(int theme)
        {
            // Ids 0–6 each select one palette; any other id leaves the current resources
            // unchanged.
            switch (theme)
            {
                case 0:
                    BlueGray();
                    break;
                case 1:
                    Orange();
                    break;
                case 2:
                    Green();
                    break;
                case 3:
                    Cyan();
                    break;
                case 4:
                    Blue();
                    break;
                case 5:
                    Purple();
                    break;
                case 6:
                    Pink();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sets the theme to BlueGray.
        /// </summary>
        private static void BlueGray()
        {
            // Each palette writes the same keys: a darkest menu brush, a dark accent, a
            // background, a light accent and a foreground. Both accents are stored twice, as a
            // Color under the ThemeAccentColor keys and as a brush under the ThemeAccent keys,
            // from the same hex value.
            System.Windows.Application.Current.Resources["ThemeMenu"] = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#455a64"));
            // Must be stored as a Color, not a brush, because UpdateBanner casts this entry to
            // Color.
            System.Windows.Application.Current.Resources["ThemeAccentColorD"] = (Color)ColorConverter.ConvertFromString("#546e7a");
            System.Windows.Application.Current.Resources["ThemeAccentD"] = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#546e7a"));
            System.Windows.Application.Current.Resources["ThemeBackground"] = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#607d8b"));
            System.Windows.Application.Current.Resources["ThemeAccentColorL"] = (Color)ColorConverter.ConvertFromString("#78909c");
            System.Windows.Application.Current.Resources["ThemeAccentL"] = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#78909c"));
            // White text over these darker shades.
            System.Windows.Application.Current.Resources["ThemeForeground"] = Brushes.White;
            // Runs last, after both ThemeAccentColor entries are written, since it reads them to
            // build the gradient.
            UpdateBanner();
        }

        /// <summary>
        /// Sets the theme to Orange.
        /// </summary>
        private static void Orange()
        {
            System.Windows.Application.Current.Resources["ThemeMenu"] = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ef6c00"));
            System.Windows.Application.Current.Resources["ThemeAccentColorD"] = (Color)ColorConverter.ConvertFromString("#f57c00");
            System.Windows.Application.Current.Resources["ThemeAccentD"] = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#f57c00"));
            System.Windows.Application.Current.Resources["ThemeBackground"] = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ff9800"));
            System.Windows.Application.Current.Resources["ThemeAccentColorL"] = (Color)ColorConverter.ConvertFromString("#ffa726");
            System.Windows.Application.Current.Resources["ThemeAccentL"] = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffa726"));
            // Unlike the other palettes, the foreground is copied from the LightForeground
            // resource, which must already exist in the application resources or this cast yields
            // no brush.
            System.Windows.Application.Current.Resources["ThemeForeground"] = (Brush)Application.Current.Resources["LightForeground"];
            UpdateBanner();
        }

        /// <summary>
        /// Sets the theme to Green.
        /// </summary>
        private static void Green()
        {
            System.Windows.Application.Current.Resources["ThemeMenu"] = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#388e3c"));
            System.Windows.Application.Current.Resources["ThemeAccentColorD"] = (Color)ColorConverter.ConvertFromString("#43a047");
            System.Windows.Application.Current.Resources["ThemeAccentD"] = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#43a047"));
            System.Windows.Application.Current.Resources["ThemeBackground"] = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#4caf50"));
            System.Windows.Application.Current.Resources["ThemeAccentColorL"] = (Color)ColorConverter.ConvertFromString("#66bb6a");
            System.Windows.Application.Current.Resources["ThemeAccentL"] = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#66bb6a"));
            System.Windows.Application.Current.Resources["ThemeForeground"] = Brushes.White;
            UpdateBanner();
        }

        /// <summary>
        /// Sets the theme to Cyan.
        /// </summary>
        private static void Cyan()
        {
            System.Windows.Application.Current.Resources["ThemeMenu"] = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0097a7"));
            System.Windows.Application.Current.Resources["ThemeAccentColorD"] = (Color)ColorConverter.ConvertFromString("#00acc1");
            System.Windows.Application.Current.Resources["ThemeAccentD"] = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00acc1"));
            System.Windows.Application.Current.Resources["ThemeBackground"] = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00b8d4"));
            System.Windows.Application.Current.Resources["ThemeAccentColorL"] = (Color)ColorConverter.ConvertFromString("#26c6da");
            System.Windows.Application.Current.Resources["ThemeAccentL"] = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#26c6da"));
            // Cyan uses a dark gray foreground instead of white.
            System.Windows.Application.Current.Resources["ThemeForeground"] = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#484848"));
            UpdateBanner();
        }

        /// <summary>
        /// Sets the theme to Blue.
        /// </summary>
        private static void Blue()
        {
            System.Windows.Application.Current.Resources["ThemeMenu"] = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1565c0"));
            System.Windows.Application.Current.Resources["ThemeAccentColorD"] = (Color)ColorConverter.ConvertFromString("#1976d2");
            System.Windows.Application.Current.Resources["ThemeAccentD"] = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1976d2"));
            System.Windows.Application.Current.Resources["ThemeBackground"] = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1e88e5"));
            System.Windows.Application.Current.Resources["ThemeAccentColorL"] = (Color)ColorConverter.ConvertFromString("#2196f3");
            System.Windows.Application.Current.Resources["ThemeAccentL"] = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2196f3"));
            System.Windows.Application.Current.Resources["ThemeForeground"] = Brushes.White;
            UpdateBanner();
        }

        /// <summary>
        /// Sets the theme to Purple.
        /// </summary>
        private static void Purple()
        {
            System.Windows.Application.Current.Resources["ThemeMenu"] = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#7b1fa2"));
            System.Windows.Application.Current.Resources["ThemeAccentColorD"] = (Color)ColorConverter.ConvertFromString("#8e24aa");
            System.Windows.Application.Current.Resources["ThemeAccentD"] = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#8e24aa"));
            System.Windows.Application.Current.Resources["ThemeBackground"] = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#9c27b0"));
            System.Windows.Application.Current.Resources["ThemeAccentColorL"] = (Color)ColorConverter.ConvertFromString("#ab47bc");
            System.Windows.Application.Current.Resources["ThemeAccentL"] = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ab47bc"));
            System.Windows.Application.Current.Resources["ThemeForeground"] = Brushes.White;
            UpdateBanner();
        }

        /// <summary>
        /// Sets the theme to Pink.
        /// </summary>
        private static void Pink()
        {
            System.Windows.Application.Current.Resources["ThemeMenu"] = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ad1457"));
            System.Windows.Application.Current.Resources["ThemeAccentColorD"] = (Color)ColorConverter.ConvertFromString("#c2185b");
            System.Windows.Application.Current.Resources["ThemeAccentD"] = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#c2185b"));
            System.Windows.Application.Current.Resources["ThemeBackground"] = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#e91e63"));
            System.Windows.Application.Current.Resources["ThemeAccentColorL"] = (Color)ColorConverter.ConvertFromString("#f06292");
            System.Windows.Application.Current.Resources["ThemeAccentL"] = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#f06292"));
            System.Windows.Application.Current.Resources["ThemeForeground"] = Brushes.White;
            UpdateBanner();
        }

        #endregion Modes

        /// <summary>
        /// Updates the banner with the current theme.
        /// </summary>
        private static void UpdateBanner()
        {
            // Builds a two-stop gradient from the current light accent at offset 0 to the dark
            // accent at offset 1.
            GradientStopCollection gradientStopCollection = new();
            gradientStopCollection.Add(new GradientStop()
            {
                Color = (Color)System.Windows.Application.Current.Resources["ThemeAccentColorL"],
                Offset = 0.0
            });
            gradientStopCollection.Add(new GradientStop()
            {
                Color = (Color)System.Windows.Application.Current.Resources["ThemeAccentColorD"],
                Offset = 1.0
            });
            // Start (0,1) and end (1,0) run the gradient diagonally, from the bottom-left corner
            // to the top-right corner of the painted area.
            LinearGradientBrush linearGradientBrush = new(gradientStopCollection, new Point(0, 1), new Point(1, 0));

            // Replacing the resource, rather than editing the old brush, lets elements that
            // reference LinearBrushTheme dynamically pick up the new gradient.
            Application.Current.Resources["LinearBrushTheme"] = linearGradientBrush;
        }

        /// <summary>
        /// handles the coloring of some elements, that don't respect transparency.
        /// </summary>
        /// <param name="strength">the intensity of the brush.</param>
        public static Brush GetThemeBrush(int strength)
        {
            // Theme 2, the colored themes, uses the palette resources; Theme 0 and 1 fall back to
            // the system window colorization brush.
            if (Properties.Settings.Default.Theme > 1)
            {
                // Strength 0 is the darkest shade (menu) and 3 the lightest; e.g. strength 2
                // returns ThemeBackground.
                switch (strength)
                {
                    case 0: return (Brush)Application.Current.Resources["ThemeMenu"];
                    case 1: return (Brush)Application.Current.Resources["ThemeAccentD"];
                    case 2: return (Brush)Application.Current.Resources["ThemeBackground"];
                    case 3: return (Brush)Application.Current.Resources["ThemeAccentL"];
                    // Any strength outside 0–3 gets the dark accent.
                    default: return (Brush)Application.Current.Resources["ThemeAccentD"];
                }
            }
            else
            {
                // Used for every Theme value up to 1, including negative ones.
                return SystemParameters.WindowGlassBrush;
            }
        }

        /// <summary>
        /// A function for translating a Color to Hex.
        /// </summary>
        /// <param name="c">The color that should be changed.</param>
        /// <returns>the color as a "#RRGGBB" string.</returns>
        public static string ToHex(Color c)
        {
            // Alpha is dropped and each channel is two uppercase hex digits, e.g. R=69, G=90,
            // B=100 gives "#455A64"; a channel of 10 becomes "0A".
            return "#" + c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2");
        }

        /// <summary>
        /// A function returning the calendar colors for the current theme.
        /// </summary>
        /// <returns>the calendar colors.</returns>
        public static CalendarThemeColors GetCalendarThemeColors()
        {
            CalendarThemeColors colors = new();
            // Theme 0 and 1 use fixed colors; Theme 2 derives its colors from the palette
            // resources; any other Theme value assigns nothing and returns the object as
            // constructed.
            if (Properties.Settings.Default.Theme == 0)
            {
                colors.ActiveColor = new(Color.FromRgb(52, 152, 219));
                colors.TodayColor = new(Color.FromRgb(108, 92, 231));
                // Alpha 1 of 255 makes disabled days almost fully transparent in this scheme.
                colors.DisabledColor = new(Color.FromArgb(1, 0, 0, 0));

                colors.Foreground = Brushes.White;
                colors.DisabledForeground = Brushes.LightGray;
            }
            else if (Properties.Settings.Default.Theme == 1)
            {
                colors.ActiveColor = new(Color.FromRgb(9, 132, 227));
                colors.TodayColor = new(Color.FromRgb(6, 82, 221));
                // Alpha 120 of 255: disabled days are a half-transparent black.
                colors.DisabledColor = new(Color.FromArgb(120, 0, 0, 0));

                colors.Foreground = Brushes.White;
                colors.DisabledForeground = Brushes.LightGray;
            }
            else if (Properties.Settings.Default.Theme == 2)
            {
                // These casts to SolidColorBrush hold because every palette method stores
                // SolidColorBrush objects under these keys; the brushes are shared with the
                // resources, not copied.
                colors.ActiveColor = (SolidColorBrush)Application.Current.Resources["ThemeAccentD"];
                colors.TodayColor = (SolidColorBrush)Application.Current.Resources["ThemeMenu"];
                // Disabled days reuse the menu color's RGB at alpha 150 of 255, so they stay in
                // the palette's hue but show partly through.
                colors.DisabledColor = new(Color.FromArgb(150,
                    ((SolidColorBrush)Application.Current.Resources["ThemeMenu"]).Color.R,
                    ((SolidColorBrush)Application.Current.Resources["ThemeMenu"]).Color.G,
                    ((SolidColorBrush)Application.Current.Resources["ThemeMenu"]).Color.B));

                colors.Foreground = Brushes.White;
                colors.DisabledForeground = Brushes.LightGray;
            }

            // Foreground is white and DisabledForeground light gray in every branch that assigns
            // them.
            return colors;
        }
    }
}
