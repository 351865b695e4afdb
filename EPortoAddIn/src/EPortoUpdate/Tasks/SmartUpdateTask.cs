namespace EPortoUpdate.Tasks
{
    /// <summary>
    /// Tells the user when the service offers a newer version of the Smart component.
    /// </summary>
    public class SmartUpdateTask : ApplicationUpdateTask
    {
        public SmartUpdateTask(string addInGuid, string installedVersion) : base(addInGuid, installedVersion, "smart")
        {
        }
    }
}
