// STAND-IN: a small HTTP stand-in of the postal carrier's E-Porto web service, which cannot be had
// here. Sign-in and paid checkout are not rebuilt: accounts come from Data/accounts.txt, every
// wallet starts at 0 (unpaid) and only a test's own call to TopUp fills one.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Serialization;
using EPortoCoreLib.Data;

namespace PostageServer
{
    /// <summary>
    /// Answers login, the product list (PPL) and its version, component versions, checkout and a
    /// help page per link, on the loopback prefix it is given (e.g. http://127.0.0.1:8080/).
    /// </summary>
    public class PostageServer
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, string> passwords;
        private readonly Dictionary<string, string> versions;
        private readonly string pplXml;
        private readonly List<Product> products;
        private readonly Dictionary<string, int> wallets = new Dictionary<string, int>();
        private readonly Dictionary<string, string> tokens = new Dictionary<string, string>();
        private readonly object padlock = new object();
        private int orderCount;

        public PostageServer(string prefix, string dataFolder)
        {
            passwords = ReadPairs(Path.Combine(dataFolder, "accounts.txt"));
            versions = ReadPairs(Path.Combine(dataFolder, "versions.txt"));
            pplXml = File.ReadAllText(Path.Combine(dataFolder, "ppl.xml"));
            products = (List<Product>)new XmlSerializer(typeof(List<Product>)).Deserialize(new StringReader(pplXml));
            listener.Prefixes.Add(prefix);
        }

        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8080/";
            PostageServer server = new PostageServer(prefix, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data"));
            server.Start();
            Console.WriteLine("Postage stand-in server on " + prefix + " (Ctrl+C stops it)");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        /// <summary>
        /// Puts money (cents) into a user's wallet; only tests call it.
        /// </summary>
        public void TopUp(string user, int cents)
        {
            lock (padlock)
            {
                wallets[user] = Wallet(user) + cents;
            }
        }

        public int Wallet(string user)
        {
            int cents;
            return wallets.TryGetValue(user, out cents) ? cents : 0;
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                int status = 200;
                string contentType = "text/plain";
                string body;
                try
                {
                    string form = new StreamReader(context.Request.InputStream).ReadToEnd();
                    var values = HttpUtility.ParseQueryString(form);
                    string path = context.Request.Url.AbsolutePath.Trim('/');
                    lock (padlock)
                    {
                        body = Answer(path, values, ref status, ref contentType);
                    }
                }
                catch (Exception ex)
                {
                    status = 500;
                    body = ex.Message;
                }
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.ContentType = contentType + "; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private string Answer(string path, System.Collections.Specialized.NameValueCollection values, ref int status, ref string contentType)
        {
            switch (path)
            {
                case "login":
                    string password;
                    if (!passwords.TryGetValue(values["user"] ?? string.Empty, out password) || password != values["password"])
                    {
                        status = 403;
                        return "Benutzername oder Passwort ist falsch.";
                    }
                    string token = Guid.NewGuid().ToString("N");
                    tokens[token] = values["user"];
                    return "token=" + token + "\nwallet=" + Wallet(values["user"]);
                case "ppl":
                    contentType = "text/xml";
                    return pplXml;
                case "ppl/version":
                    return versions["ppl"];
                case "checkout":
                    return Checkout(values, ref status);
                case "help":
                case "wallet":
                case "calculator":
                case "faq":
                case "contact":
                    contentType = "text/html";
                    return "<html><head><title>E-Porto " + path + "</title></head><body><h1>E-Porto: " + path + "</h1><p>Page of the postage stand-in server.</p></body></html>";
            }
            if (path.StartsWith("version/") && versions.ContainsKey(path.Substring(8)))
            {
                return versions[path.Substring(8)];
            }
            status = 404;
            return "Not found: " + path;
        }

        /// <summary>
        /// Debits the wallet by the sum of the products' prices; a wallet too small buys nothing.
        /// </summary>
        private string Checkout(System.Collections.Specialized.NameValueCollection values, ref int status)
        {
            string user;
            if (!tokens.TryGetValue(values["token"] ?? string.Empty, out user))
            {
                status = 401;
                return "Bitte melden Sie sich an.";
            }
            List<Product> bought = (values["products"] ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(id => products.First(p => p.Id == int.Parse(id))).ToList();
            int sum = bought.Sum(p => p.Price);
            if (bought.Count == 0 || sum > Wallet(user))
            {
                status = 402;
                return string.Format("Das Guthaben ({0:0.00} €) reicht für {1:0.00} € nicht aus.", Wallet(user) / 100m, sum / 100m);
            }
            wallets[user] = Wallet(user) - sum;
            string order = "ORD" + (++orderCount).ToString("D6");
            StringBuilder answer = new StringBuilder("order=" + order + "\nwallet=" + wallets[user] + "\n");
            for (int i = 0; i < bought.Count; i++)
            {
                string serial = order.Substring(3) + (i + 1).ToString("D3") + "DE";
                answer.Append("stamp=" + serial + ";" + Convert.ToBase64String(DrawStamp(bought[i], serial)) + "\n");
            }
            return answer.ToString();
        }

        private static byte[] DrawStamp(Product product, string serial)
        {
            using (Bitmap bitmap = new Bitmap(240, 90))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (Font font = new Font(FontFamily.GenericSansSerif, 9))
            using (MemoryStream stream = new MemoryStream())
            {
                graphics.Clear(Color.White);
                graphics.DrawRectangle(Pens.Black, 0, 0, 239, 89);
                graphics.DrawString(product.Name + "\n" + string.Format("{0:0.00} €", product.Price / 100m) + "\n" + DateTime.Today.ToString("dd.MM.yyyy") + "\n" + serial, font, Brushes.Black, 6, 6);
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        private static Dictionary<string, string> ReadPairs(string file)
        {
            return File.ReadAllLines(file).Where(line => line.Contains("="))
                .ToDictionary(line => line.Substring(0, line.IndexOf('=')), line => line.Substring(line.IndexOf('=') + 1));
        }
    }
}
