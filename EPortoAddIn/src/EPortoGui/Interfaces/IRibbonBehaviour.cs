namespace EPortoGui.Interfaces
{
    /// <summary>
    /// Says which ribbon controls work in a state of the add-in.
    /// </summary>
    public interface IRibbonBehaviour
    {
        bool OnGetEnabled(string controlId);
    }
}
