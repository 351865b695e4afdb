/*
 * Holds the objects that make up one add-in session: the current state, a single franking, a
 * mail-merge franking and a shopping cart. Callers read and replace them through the interface
 * properties. There is no logic here, and every setter stores whatever it receives, including
 * null.
 */
using System.Xml.Serialization;
using EPortoCoreLib.Interfaces;

namespace EPortoCoreLib.Classes
{
    public class AddInContext : IAddInContext
    {
        #region Properties

        public IAddInState State
        {
            get { return state; }
            set { state = value; }
        }

        public IFrankingObject Franking
        {
            get { return frankingObject; }
            set { frankingObject = value; }
        }

        public IMailMergeFrankingObject MailMergeFranking
        {
            get { return mailMergeFrankingObject; }
            set { mailMergeFrankingObject = value; }
        }

        public IShoppingCart ShoppingCart
        {
            get { return shoppingCart; }
            set { shoppingCart = value; }
        }

        #endregion Properties

        #region private vars

        private IAddInState state;
        private IFrankingObject frankingObject;
        private IMailMergeFrankingObject mailMergeFrankingObject;
        private IShoppingCart shoppingCart;

        #endregion
    }
}
