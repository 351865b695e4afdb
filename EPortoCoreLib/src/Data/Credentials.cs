/*
 * Holds one login: the username, the password as a SecureString, a decimal wallet amount and an
 * authenticated flag. The fields start as an empty string, an empty SecureString, zero and false,
 * so nothing here reads as null unless null is assigned.
 */
using System.Security;

namespace EPortoCoreLib.Data
{
	public class Credentials
	{
		#region properties

		public string Username
		{
			get { return username; }
			set { username = value; }
		}

		public SecureString Password
		{
			get { return password; }
			set { password = value; }
		}

		public decimal Wallet
		{
			get { return wallet; }
			set { wallet = value; }
		}

        public bool Authenticated
        {
            get { return authenticated; }
            set { authenticated = value; }
        }

        #endregion properties

        #region private vars

        private string username = string.Empty;
		private SecureString password = new SecureString();
		private decimal wallet = 0;
		private bool authenticated = false;

		#endregion

		#region Constructor

		public Credentials()
		{

		}

		#endregion

	}
}
