using EPortoCoreLib.Classes;

namespace EPortoAddIn.Classes
{
    /// <summary>
    /// Helpers around the host Word application.
    /// </summary>
    public static class WordHelper
    {
        /// <summary>
        /// The major version of Word from its version text, e.g. 16 from "16.0"; 0 when the text
        /// is not a version.
        /// </summary>
        public static int GetHostOfficeWordVersion(string versionText)
        {
            int version;
            if (!int.TryParse((versionText ?? string.Empty).Split('.')[0], out version))
            {
                Log.Warn("Unknown Word version: " + versionText);
            }
            return version;
        }
    }
}
