using System.IO;

namespace RaltaRo.Controller
{
    /// <summary>
    /// Copies the files that notes hold.
    /// </summary>
    public class FileManagement
    {
        /// <summary>
        /// Copies a file, making the target's folder first.
        /// </summary>
        /// <returns>false when the copy failed.</returns>
        public static bool CopyFile(string source, string target)
        {
            try
            {
                // File.Copy does not create folders, so the target's folder is made first. An
                // existing target file is overwritten.
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(source, target, true);
                return true;
            }
            catch (Exception ex)
            {
                // Any failure, including a missing source, is only written to the console and
                // reported as false.
                Console.WriteLine(ex.Message);
                return false;
            }
        }
    }
}
