namespace RaltaRo.Controller
{
    /// <summary>
    /// Deletes what holds notes.
    /// </summary>
    public class DeleteController
    {
        /// <summary>
        /// Deletes every note of a workspace, with its folder, then the workspace itself, and saves.
        /// </summary>
        /// <param name="name">the workspace's name.</param>
        public static void DeleteWorkspace(string name)
        {
            // Walks backwards so that RemoveAt does not shift notes that have not been checked
            // yet.
            for (int i = Utilities.listNotes.Count - 1; i >= 0; i--)
            {
                if (Utilities.listNotes[i].NotePad == name)
                {
                    DataHandler.DeleteNoteFolderFile(Utilities.listNotes[i].Name);
                    Utilities.listNotes.RemoveAt(i);
                }
            }

            Utilities.listNotePads.RemoveAll(pad => pad.Name == name);

            // Saves only after both lists have dropped the workspace and its notes.
            DataHandler.Save();
        }
    }
}
