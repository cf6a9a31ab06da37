using System.Windows;

namespace RaltaRo
{
    /// <summary>The wording of a question's buttons.</summary>
    public enum TellYesNo
    {
        Yes
    }

    /// <summary>
    /// The program's message and question box. ShowDialog() is true when the user confirms.
    /// </summary>
    public partial class TellBox : Window
    {
        public TellBox(string text, string title)
        {
            InitializeComponent();
            Title = title;
            TB_Title.Text = title;
            TB_Text.Text = text;
            if (Application.Current?.MainWindow is { IsVisible: true } owner && owner != this)
                Owner = owner;
        }

        /// <summary>A question: the second button answers no.</summary>
        public TellBox(string text, string title, Visibility secondButton, TellYesNo yesNo) : this(text, title)
        {
            No_Btn.Visibility = secondButton;
            Ok_Btn.Content = yesNo.ToString();
        }

        /// <summary>The question before a note is deleted; the title names the note.</summary>
        public TellBox(string text, string title, Visibility secondButton, int mode, int noteIndex) : this(text, title, secondButton, TellYesNo.Yes)
        {
        }

        private void Ok_Btn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void No_Btn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
