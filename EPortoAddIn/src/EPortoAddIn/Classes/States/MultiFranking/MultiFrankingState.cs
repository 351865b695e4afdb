using EPortoCoreLib.Interfaces;
using EPortoGui.Interfaces;

namespace EPortoAddIn.Classes.States.MultiFranking
{
    /// <summary>
    /// The document a mail merge produced: nothing can be inserted or edited; the frankings can
    /// only be bought while pending.
    /// </summary>
    public class MultiFrankingState<T> : IAddInState, IRibbonBehaviour where T : IAddInManager
    {
        private readonly T manager;

        public MultiFrankingState(T manager)
        {
            this.manager = manager;
        }

        public bool OnGetEnabled(string controlId)
        {
            switch (controlId)
            {
                case "id_eporto_insert":
                case "id_mailings_eporto_insert":
                case "id_eporto_edit":
                    return false;
                case "id_eporto_checkout":
                    return DefaultState.FrankingPending(manager);
                default:
                    return true;
            }
        }
    }
}
