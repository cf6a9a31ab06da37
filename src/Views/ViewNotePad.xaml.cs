/*
 * Lists the notes whose NotePad equals the chosen workspace's name. Picking one maps its position
 * in that filtered list back to its index in Utilities.listNotes and stores it as
 * currentNotesIndex. It then calls CreateNoteFolderFile with the note's name and type, and
 * navigates to the editor for that type.
 */
using RaltaRo.ListContent;
using System.Windows.Controls;

namespace RaltaRo.View
{
    /// <summary>
    /// Lists the notes of a workspace; picking one opens it.
    /// </summary>
    public partial class ViewNotePad : Page
    {
        /// <summary>
        /// A filtered list whose positions differ from those in Utilities.listNotes, so a selected
        /// position has to be mapped back through IndexOf.
        /// </summary>
        private readonly List<NotesContent> notes;

        public ViewNotePad(int workspaceIndex)
        {
            InitializeComponent();

            string workspace = Utilities.listNotePads[workspaceIndex].Name;
            MainWindow.UpdateTitle("Notivity Classic - " + workspace);
            TB_Workspace.Text = workspace;

            notes = Utilities.listNotes.Where(n => n.NotePad == workspace).ToList();
            LB_Notes.ItemsSource = notes;
        }

        private void LB_Notes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LB_Notes.SelectedIndex < 0) return;

            // The filtered list holds the same objects as Utilities.listNotes, so IndexOf finds
            // the selected note there.
            Utilities.currentNotesIndex = Utilities.listNotes.IndexOf(notes[LB_Notes.SelectedIndex]);
            var note = Utilities.listNotes[Utilities.currentNotesIndex];
            DataHandler.CreateNoteFolderFile(note.Name, note.Type);

            // A note of any other type leaves the page where it is.
            if (note.Type == NoteTypes.Tasks)
                NavigationService.Navigate(new EditTasks());
            else if (note.Type == NoteTypes.Text)
                NavigationService.Navigate(new EditText());
            else if (note.Type == NoteTypes.Draw)
                NavigationService.Navigate(new EditDrawing());
        }
    }
}
