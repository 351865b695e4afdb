using EPortoCoreLib.Interfaces;
using EPortoGui.Interfaces;

namespace EPortoAddIn.Classes.States
{
    /// <summary>
    /// A plain document: a single franking can be inserted; edit and checkout work only while a
    /// franking is pending, the mail merge button not at all.
    /// </summary>
    public class DefaultState : IAddInState, IRibbonBehaviour
    {
        private readonly IAddInManager manager;

        public DefaultState(IAddInManager manager)
        {
            this.manager = manager;
        }

        /// <summary>
        /// A franking is in the cart and not bought yet.
        /// </summary>
        internal static bool FrankingPending(IAddInManager manager)
        {
            return manager.ShoppingCart != null && manager.ShoppingCart.Items.Count > 0 && !manager.ShoppingCart.Purchased;
        }

        public bool OnGetEnabled(string controlId)
        {
            switch (controlId)
            {
                case "id_eporto_edit":
                case "id_eporto_checkout":
                    return FrankingPending(manager);
                case "id_mailings_eporto_insert":
                    return false;
                default:
                    return true;
            }
        }
    }
}
