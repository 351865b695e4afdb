namespace EPortoGui.Enums
{
    /// <summary>
    /// Which user interface a GUI manager builds.
    /// </summary>
    public enum GuiType
    {
        EPortoAddIn
    }
}
