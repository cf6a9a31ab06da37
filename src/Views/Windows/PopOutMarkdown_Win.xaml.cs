using RaltaRo.Controller;
using RaltaRo.ListContent;
using System.Windows;

namespace RaltaRo
{
    /// <summary>
    /// Shows the rendered Markdown of a text page in a window of its own.
    /// </summary>
    public partial class PopOutMarkdown_Win : Window
    {
        public PopOutMarkdown_Win(PageData page)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            Title = page.Name;

            EditText.ShowMarkdown(MD_View, PageController.LoadPageText(page.File));
        }
    }
}
