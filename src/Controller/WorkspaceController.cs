using RaltaRo.ListContent;
using System.Text.Json;

namespace RaltaRo.Controller
{
    /// <summary>
    /// A Class for handling anything regarding the Workspace management ;)
    /// </summary>
    internal class WorkspaceController
    {
        /// <summary>
        /// A function that tests if a Workspace already exists.
        /// </summary>
        /// <param name="name">the Workspace to be checked.</param>
        /// <returns>true or false.</returns>
        public static bool TestIfWorkspaceExists(string name)
        {
            // The match is exact and case-sensitive, and an empty list returns false.
            foreach (NB_Content item in Utilities.listNotePads)
            {
                if (item.Name == name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A function for getting the workspace's index within the list.
        /// </summary>
        /// <param name="name">the workspace's name.</param>
        /// <returns>index as int or -1.</returns>
        public static int GetWorkspaceIndex(string name)
        {
            // Only the first matching index is returned; the result is -1 when nothing matches,
            // the same convention as GetNoteIndex.
            for (int i = 0; i < Utilities.listNotePads.Count; i++)
            {
                if (Utilities.listNotePads[i].Name == name)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
