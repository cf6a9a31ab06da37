public class MarkDownStyles
{
  public static string CSS() //default H1 Colors (Black and White)
  {
    RaltaRo.Properties.Settings settings = RaltaRo.Properties.Settings.Default;
    if (settings.Theme != 2) // the custom theme keeps its heading colours
      ResetHeadingColors(settings.Theme);

    string defaultCSS = $"body {{ background: white; color: black; font-family: '{settings.MDFontFamily}', serif; Padding: 5px 20px 0 20px;}} " +
            $"h1 {{ color: {settings.ColorH1}; }}" +
            $"h2 {{ color: {settings.ColorH2}; }}" +
            $"h3 {{ color: {settings.ColorH3}; }}" +
            "blockquote { Background: lightgray; padding: 5px 20px; border-radius: 10px; }" +
            "img { border-radius: 10px; }" +
            "a { text-decoration: none; color: #00a8ff; }" +
            "p { word-wrap: break-word; }" +
            "pre { background: darkgray; padding: 5px 10px; border-radius: 10px; } " + 
            "div { border-radius: 11px; }" + 
            "code { background: darkgray; padding: 2px 5px; border-radius: 5px; }" +
            "table thead th { background-color: #505050; border: 1px solid #505050; color: #ffffff; padding: 5px; }" +
            "table tbody td { border: 1px solid #505050; padding: 5px; }" +
            "table { border-collapse: collapse; }";

    string darkCSS = $"body {{ background: #242424; color: white; font-family: '{settings.MDFontFamily}', serif; Padding: 5px 20px 0 20px;}} " +
            $"h1 {{ color: {settings.ColorH1}; }}" +
            $"h2 {{ color: {settings.ColorH2}; }}" +
            $"h3 {{ color: {settings.ColorH3}; }}" +
            "blockquote { Background: #202020; padding: 5px 20px; border-radius: 10px; }" +
            "img { border-radius: 10px; }" +
            "a { text-decoration: none; color: #00a8ff; }" +
            "p { word-wrap: break-word; }" +
            "pre { background: #181818; padding: 5px 10px; border-radius: 10px; }  " +
            "div { border-radius: 11px; }" +
            "code { background: #181818; padding: 2px 5px; border-radius: 5px; }" +
            "table thead th { background-color: #999999; border: 1px solid #999999; color: #ffffff; padding: 5px; }" +
            "table tbody td { border: 1px solid #999999; padding: 5px; }" +
            "table { border-collapse: collapse; }";

    // Custom theme CSS using theme colors
    string customCSS = $"body {{ background: {RaltaRo.Controller.Themes.ToHex(((System.Windows.Media.SolidColorBrush)System.Windows.Application.Current.Resources["ThemeBackground"]).Color)}; color: {RaltaRo.Controller.Themes.ToHex(((System.Windows.Media.SolidColorBrush)System.Windows.Application.Current.Resources["ThemeForeground"]).Color)}; font-family: '{settings.MDFontFamily}', serif; Padding: 5px 20px 0 20px;}} " +
            $"h1 {{ color: {settings.ColorH1}; }}" +
            $"h2 {{ color: {settings.ColorH2}; }}" +
            $"h3 {{ color: {settings.ColorH3}; }}" +
            $"blockquote {{ Background: {RaltaRo.Controller.Themes.ToHex(((System.Windows.Media.SolidColorBrush)System.Windows.Application.Current.Resources["ThemeMenu"]).Color)}; padding: 5px 20px; border-radius: 10px; }}" +
            "img { border-radius: 10px; }" +
            "a { text-decoration: none; color: #00a8ff; }" +
            "p { word-wrap: break-word; }" +
            "pre { background: " + RaltaRo.Controller.Themes.ToHex((System.Windows.Media.Color)System.Windows.Application.Current.Resources["ThemeAccentColorD"]) + "; padding: 5px 10px; border-radius: 10px; }  " +
            "div { border-radius: 11px; }" +
            "code { background: " + RaltaRo.Controller.Themes.ToHex((System.Windows.Media.Color)System.Windows.Application.Current.Resources["ThemeAccentColorD"]) + "; padding: 2px 5px; border-radius: 5px; }" +
            "table thead th { background-color: #999999; border: 1px solid #999999; color: #ffffff; padding: 5px; }" +
            "table tbody td { border: 1px solid #999999; padding: 5px; }" +
            "table { border-collapse: collapse; }";

    switch (settings.Theme)
    {
      case 0: // Classic
        return defaultCSS;
      case 1: // Dark
        return darkCSS;
      case 2: // Custom
        return customCSS;
      default:
        return darkCSS;
    }
  }

  public static string CSS(string strongColor) //extra arg if mode specific Strong variable neccessary
  {
    return CSS() + "strong {color: " + strongColor + "; }";
  }

  private static void ResetHeadingColors(int themeIndex)
  {
    RaltaRo.Properties.Settings settings = RaltaRo.Properties.Settings.Default;

    switch (themeIndex)
    {
      case 0: // Classic - reset white to black
        if (settings.ColorH1 == "#ffffff") settings.ColorH1 = "#000000";
        if (settings.ColorH2 == "#ffffff") settings.ColorH2 = "#000000";
        if (settings.ColorH3 == "#ffffff") settings.ColorH3 = "#000000";
        break;
      case 1: // Dark - reset black to white
        if (settings.ColorH1 == "#000000") settings.ColorH1 = "#ffffff";
        if (settings.ColorH2 == "#000000") settings.ColorH2 = "#ffffff";
        if (settings.ColorH3 == "#000000") settings.ColorH3 = "#ffffff";
        break;
      default:
        if (settings.ColorH1 == "#000000") settings.ColorH1 = "#ffffff";
        if (settings.ColorH2 == "#000000") settings.ColorH2 = "#ffffff";
        if (settings.ColorH3 == "#000000") settings.ColorH3 = "#ffffff";
        break;
    }
  }
}
