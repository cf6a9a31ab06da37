/*
 * Shows a filterable list of palette items: Open stores the items, clears the query and makes the
 * control visible. Each edit of the query re-filters through PaletteSearch.Filter, which is capped
 * at 50 results, and selects the first match. Keys in the query box move the selection with
 * wrap-around, run the selected item or close the palette. Running an item closes the palette
 * first and invokes its action on a later dispatcher pass.
 */
using RaltaRo.Controller;
using RaltaRo.ListContent;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace RaltaRo
{
    /// <summary>
    /// Quick launcher palette. Collapsed when closed.
    /// </summary>
    public partial class CommandPalette : UserControl
    {
        /// <summary>
        /// allItems is the full set passed to Open; shown is the filtered list bound to Results,
        /// which Move indexes into.
        /// </summary>
        private List<PaletteItem> allItems = new();
        private List<PaletteItem> shown = new();

        public bool IsOpen => Visibility == Visibility.Visible;

        public CommandPalette()
        {
            InitializeComponent();
            Visibility = Visibility.Collapsed;
        }

        public void Open(List<PaletteItem> items)
        {
            allItems = items;
            QueryBox.Text = "";
            Visibility = Visibility.Visible;
            UpdateResults();

            // Focus is deferred until the visibility change has been processed, since a collapsed
            // box can't take focus.
            Dispatcher.BeginInvoke(() =>
            {
                QueryBox.Focus();
                Keyboard.Focus(QueryBox);
            }, DispatcherPriority.Input);
        }

        public void Close()
        {
            Visibility = Visibility.Collapsed;
            // Dropping the lists releases the items and the action closures they hold.
            allItems = new List<PaletteItem>();
            Results.ItemsSource = null;
        }

        private void UpdateResults()
        {
            shown = PaletteSearch.Filter(allItems, QueryBox.Text, 50);
            Results.ItemsSource = shown;
            NoResults.Visibility = shown.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
            Results.Visibility = shown.Count == 0 ? Visibility.Collapsed : Visibility.Visible;

            if (shown.Count > 0)
            {
                Results.SelectedIndex = 0;
                Results.ScrollIntoView(shown[0]);
            }
        }

        private void Move(int delta)
        {
            if (shown.Count == 0) return;
            // The double modulo keeps the index non-negative. With 3 results, index 0 and delta -1
            // gives (-1 + 3) % 3 = 2, the last row. With PageDown, 0 + 5 wraps to 2.
            int i = ((Results.SelectedIndex + delta) % shown.Count + shown.Count) % shown.Count;
            Results.SelectedIndex = i;
            Results.ScrollIntoView(shown[i]);
        }

        private void RunSelected()
        {
            // The item is captured before Close, which clears ItemsSource and with it the
            // selection.
            if (Results.SelectedItem is not PaletteItem item) return;
            Close();
            // Let the palette actually go away before the action starts opening dialogs.
            Dispatcher.BeginInvoke(() => item.Run(), DispatcherPriority.Background);
        }

        private void QueryBox_TextChanged(object sender, TextChangedEventArgs e) => UpdateResults();

        private void QueryBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Down: Move(1); e.Handled = true; break;
                case Key.Up: Move(-1); e.Handled = true; break;
                case Key.PageDown: Move(5); e.Handled = true; break;
                case Key.PageUp: Move(-5); e.Handled = true; break;
                case Key.Enter: RunSelected(); e.Handled = true; break;
                case Key.Escape: Close(); e.Handled = true; break;
            }
        }

        private void Results_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DependencyObject? source = e.OriginalSource as DependencyObject;
            // Walks up the visual tree to the clicked row. Clicks outside any row find none and do
            // nothing.
            while (source != null && source is not ListBoxItem)
                source = VisualTreeHelper.GetParent(source);

            if (source is ListBoxItem listItem)
            {
                Results.SelectedItem = listItem.DataContext;
                RunSelected();
            }
        }

        private void Backdrop_MouseDown(object sender, MouseButtonEventArgs e) => Close();
        /// <summary>
        /// Marking presses on the card as handled stops them bubbling to elements that contain it.
        /// </summary>
        private void Card_MouseDown(object sender, MouseButtonEventArgs e) => e.Handled = true;
    }
}
