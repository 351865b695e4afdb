using System.Drawing;
using System.IO;
using System.Reflection;
using EPortoCoreLib.Classes;
using EPortoGui.Enums;

namespace EPortoGui
{
    /// <summary>
    /// The ribbon of the add-in in Word: its XML, whose customUI namespace follows the Word
    /// version, and its images.
    /// </summary>
    public class GuiManagerWord
    {
        #region Properties

        /// <summary>
        /// Word 2010 (version 14) and later read the 2009 customUI schema, Word 2007 the 2006 one.
        /// </summary>
        public string CustomUINamespace
        {
            get
            {
                return wordVersion >= 14 ? "http://schemas.microsoft.com/office/2009/07/customui" : "http://schemas.microsoft.com/office/2006/01/customui";
            }
        }

        #endregion

        #region private vars

        private readonly GuiType guiType;
        private readonly int wordVersion;

        #endregion

        #region Constructor

        public GuiManagerWord(GuiType guiType, int wordVersion)
        {
            this.guiType = guiType;
            this.wordVersion = wordVersion;
        }

        #endregion

        #region Methods

        public string GetCustomUI()
        {
            Log.Info("Ribbon for " + guiType + ", Word version " + wordVersion);
            using (StreamReader reader = new StreamReader(Resource("Ribbon.xml")))
            {
                return reader.ReadToEnd().Replace("{CustomUINamespace}", CustomUINamespace);
            }
        }

        /// <summary>
        /// An image without art of its own is the blank placeholder.
        /// </summary>
        public Bitmap LoadImage(string imageName)
        {
            return new Bitmap(Resource(imageName + ".png") ?? Resource("placeholder.png"));
        }

        private static Stream Resource(string name)
        {
            return Assembly.GetExecutingAssembly().GetManifestResourceStream("EPortoGui." + name);
        }

        #endregion
    }
}
