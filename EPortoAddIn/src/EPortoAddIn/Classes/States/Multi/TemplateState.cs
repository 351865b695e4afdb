using EPortoCoreLib.Interfaces;
using EPortoGui.Interfaces;

namespace EPortoAddIn.Classes.States.Multi
{
    /// <summary>
    /// A mail merge template: frankings for the data source's addresses can be inserted, edited
    /// while pending and bought unless a merge is running.
    /// </summary>
    public class TemplateState : IAddInState, IRibbonBehaviour
    {
        private readonly IAddInManager manager;

        public TemplateState(IAddInManager manager)
        {
            this.manager = manager;
        }

        public bool OnGetEnabled(string controlId)
        {
            switch (controlId)
            {
                case "id_eporto_edit":
                    return manager.MailMergeFranking != null && DefaultState.FrankingPending(manager);
                case "id_eporto_checkout":
                    return DefaultState.FrankingPending(manager) && !manager.MailMergeInProgress;
                default:
                    return true;
            }
        }
    }
}
