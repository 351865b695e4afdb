using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Serialization;
using EPortoCoreLib.Data;

namespace EPortoCoreLib.Classes
{
	/// <summary>
	/// Client of the carrier's web service at User.Instance.ServiceUrl. Answers are lines of
	/// KEY=value, the product list is the XmlSerializer form of List&lt;Product&gt;. A call that
	/// fails gives null or false and leaves the reason, fit to show, in LastError.
	/// </summary>
	public class EPortoService
	{
		#region Properties

		public string LastError { get; private set; }

		#endregion

		#region Methods

		/// <summary>
		/// Sets the account's token and wallet; a refused login leaves it unauthenticated.
		/// </summary>
		public bool Login(UserAccount userAccount)
		{
			userAccount.AuthenticatedApp = false;
			List<KeyValuePair<string, string>> answer = Post("login", new NameValueCollection { { "user", userAccount.Name }, { "password", userAccount.Password } });
			if (answer == null)
			{
				return false;
			}
			userAccount.UserTokenApp = Value(answer, "token");
			userAccount.Wallet = int.Parse(Value(answer, "wallet"));
			userAccount.AuthenticatedApp = true;
			Log.Info("Logged in: " + userAccount.Name);
			return true;
		}

		public List<Product> GetProducts()
		{
			string xml = Get("ppl");
			return xml == null ? null : (List<Product>)new XmlSerializer(typeof(List<Product>)).Deserialize(new StringReader(xml));
		}

		public string GetPplVersion()
		{
			return Get("ppl/version")?.Trim();
		}

		/// <summary>
		/// The newest version of a component ("app", "smart").
		/// </summary>
		public string GetComponentVersion(string component)
		{
			return Get("version/" + component)?.Trim();
		}

		/// <summary>
		/// Buys the products for the logged-in account and sets its new wallet. Gives the order id
		/// and per product a serial with its PNG stamp, or null when the service refuses.
		/// </summary>
		public string Checkout(UserAccount userAccount, List<int> productIds, out List<KeyValuePair<string, byte[]>> stamps)
		{
			stamps = new List<KeyValuePair<string, byte[]>>();
			List<KeyValuePair<string, string>> answer = Post("checkout", new NameValueCollection { { "token", userAccount.UserTokenApp }, { "products", string.Join(",", productIds) } });
			if (answer == null)
			{
				return null;
			}
			foreach (var stamp in answer.Where(line => line.Key == "stamp"))
			{
				string[] parts = stamp.Value.Split(';');
				stamps.Add(new KeyValuePair<string, byte[]>(parts[0], Convert.FromBase64String(parts[1])));
			}
			userAccount.Wallet = int.Parse(Value(answer, "wallet"));
			return Value(answer, "order");
		}

		private string Get(string path)
		{
			return Call(client => client.DownloadString(Url(path)));
		}

		private List<KeyValuePair<string, string>> Post(string path, NameValueCollection values)
		{
			string answer = Call(client => Encoding.UTF8.GetString(client.UploadValues(Url(path), values)));
			if (answer == null)
			{
				return null;
			}
			return answer.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)
				.Select(line => line.Split(new[] { '=' }, 2))
				.Select(pair => new KeyValuePair<string, string>(pair[0], pair.Length > 1 ? pair[1].TrimEnd('\r') : string.Empty))
				.ToList();
		}

		private string Call(Func<WebClient, string> request)
		{
			LastError = null;
			try
			{
				using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
				{
					return request(client);
				}
			}
			catch (WebException ex)
			{
				Log.Warn(ex);
				HttpWebResponse response = ex.Response as HttpWebResponse;
				if (response != null)
				{
					// The service gives its reason as the body of a refused request.
					using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
					{
						LastError = reader.ReadToEnd().Trim();
					}
				}
				else
				{
					LastError = string.Format(ResourcesProvider.MessageStore.Get("ERROR_SERVICE_NOT_REACHABLE"), User.Instance.ServiceUrl);
				}
				return null;
			}
		}

		private static string Url(string path)
		{
			return User.Instance.ServiceUrl.TrimEnd('/') + "/" + path;
		}

		private static string Value(List<KeyValuePair<string, string>> answer, string key)
		{
			return answer.First(line => line.Key == key).Value;
		}

		#endregion
	}
}
