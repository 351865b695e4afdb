/*
 * Runs the service client against the PostageServer started by TestEnvironment. It covers login,
 * the product list and version, buying a cart against a wallet, and building mail-merge frankings.
 * The server holds a wallet per user name, and TopUp credits it before login. Accounts are saved
 * locally before login so that bought transactions can be tied to their Id.
 * ResourcesProvider.EPortoService keeps LastError, which the tests read for the failure text.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EPortoCoreLib.Classes;
using EPortoCoreLib.Data;
using EPortoCoreLib.Enums;
using Xunit;

namespace EPorto.Tests
{
    public class ServiceTests
    {
        /// <summary>
        /// Saves the account first so it has a local Id, then fails the test at once if the login
        /// is refused.
        /// </summary>
        private static UserAccount LoggedIn(string name, string password)
        {
            var account = new UserAccount { Name = name, Password = password };
            account.Save();
            Assert.True(ResourcesProvider.EPortoService.Login(account));
            return account;
        }

        /// <summary>
        /// Looks up each Id in the server's product list; an Id the list lacks makes First throw,
        /// and a repeated Id adds a separate item.
        /// </summary>
        private static ShoppingCart CartOf(params int[] productIds)
        {
            var products = ResourcesProvider.EPortoService.GetProducts();
            var cart = new ShoppingCart();
            foreach (int id in productIds)
            {
                cart.Add(new FrankingObject { Product = products.First(p => p.Id == id), Receiver = CoreLibTests.GermanAddress() });
            }
            return cart;
        }

        [Fact]
        public void LoginAuthenticatesOnlyTheRightPassword()
        {
            // The wallet set by TopUp must match what login reports on the account.
            TestEnvironment.Server.TopUp("bert", 500);
            var account = LoggedIn("bert", "passwort");
            Assert.True(account.AuthenticatedApp);
            Assert.False(string.IsNullOrEmpty(account.UserTokenApp));
            Assert.Equal(TestEnvironment.Server.Wallet("bert"), account.Wallet);

            // A wrong password returns false, leaves the account unauthenticated and puts a German
            // message naming the password into LastError.
            var wrong = new UserAccount { Name = "bert", Password = "falsch" };
            Assert.False(ResourcesProvider.EPortoService.Login(wrong));
            Assert.False(wrong.AuthenticatedApp);
            Assert.Contains("Passwort", ResourcesProvider.EPortoService.LastError);

            // A server that cannot be reached is an error to show, not a crash.
            User.Instance.ServiceUrl = "http://127.0.0.1:1/";
            // Nothing answers on loopback port 1, so Login returns false with an
            // unreachable-server message instead of throwing.
            Assert.False(ResourcesProvider.EPortoService.Login(account));
            Assert.Contains("nicht erreichbar", ResourcesProvider.EPortoService.LastError);
            User.Instance.ServiceUrl = TestEnvironment.ServiceUrl;
        }

        [Fact]
        public void ProductListAndVersionComeFromTheServer()
        {
            Assert.NotNull(TestEnvironment.Server);
            Assert.Equal("47.0.0.0", ResourcesProvider.EPortoService.GetPplVersion());
            var products = ResourcesProvider.EPortoService.GetProducts();
            Assert.Equal(95, products.First(p => p.Name == "Standardbrief").Price);
            Assert.Equal("Einschreiben", products.First(p => p.Trackable).ExtraServices.Single().Name);
        }

        [Fact]
        public void CheckoutBuysTheCartOrNothing()
        {
            TestEnvironment.Server.TopUp("anna", 300);
            var account = LoggedIn("anna", "geheim");

            // Product 4 costs more than the balance of 300, so the checkout is refused as a whole.
            var tooExpensive = CartOf(4);
            Assert.False(tooExpensive.Checkout(account));
            Assert.Contains("reicht", ResourcesProvider.EPortoService.LastError);
            Assert.False(tooExpensive.Purchased);
            // Neither a local transaction nor a server debit is left behind by the refused
            // purchase.
            Assert.Empty(account.Transactions);
            Assert.Equal(300, TestEnvironment.Server.Wallet("anna"));

            // Products 1 and 3 cost 95 and 180, 275 in total, which leaves a wallet of 300 − 275 =
            // 25 both locally and on the server.
            var cart = CartOf(1, 3);
            Assert.True(cart.Checkout(account));
            Assert.True(cart.Purchased);
            Assert.Equal(300 - 95 - 180, account.Wallet);
            Assert.Equal(account.Wallet, TestEnvironment.Server.Wallet("anna"));
            var transaction = Assert.Single(account.Transactions);
            Assert.False(string.IsNullOrEmpty(transaction.ShopOrderId));
            // The stored frankings keep the cart's order, matched by serial.
            Assert.Equal(cart.Items.Select(i => i.TrackAndTraceSerial), transaction.Frankings.Select(f => f.TrackAndTraceSerial));
            Assert.Equal(275, transaction.Price);
            foreach (var item in cart.Items)
            {
                // Each stamp image is saved in FrankingsFolder and begins with the PNG file
                // signature.
                Assert.Equal(FileHelper.FrankingsFolder, Path.GetDirectoryName(item.ImageFile));
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(item.ImageFile).Take(4));
            }
        }

        [Fact]
        public void MailMergeFrankingHoldsOneFrankingPerAddress()
        {
            // Three separate copies of the address, each given a company, so the format below has
            // a company to show.
            var addresses = new List<Address> { CoreLibTests.GermanAddress(), CoreLibTests.GermanAddress(), CoreLibTests.GermanAddress() };
            addresses.ForEach(a => a.Company = "Muster AG");
            var mailMerge = new MailMergeFrankingObject(addresses) { Product = new Product(1, "Standardbrief") { Price = 95 } };
            // Setting Product gives each franking that product's price, and a new object starts
            // with an undefined address format.
            Assert.Equal(3, mailMerge.Frankings.Count);
            Assert.All(mailMerge.Frankings, f => Assert.Equal(95, f.Price));
            Assert.Equal(AddressFormatFlag.UndefinedInstance, mailMerge.AddressFormat.AddressFormatFlags);

            // Assigning a format rebuilds every receiver's text from only the chosen parts, here
            // company and city.
            mailMerge.AssignAddressFormatToFrankings(new AddressFormat(AddressFormatFlag.Company | AddressFormatFlag.City));
            Assert.All(mailMerge.Frankings, f => Assert.Equal("Muster AG\r\nBerlin", f.Receiver.AddressCombined));
        }
    }
}
