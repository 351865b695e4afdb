/*
 * Covers the core data classes without the service. It checks how Address builds its text and when
 * it falls back, how Transaction sums, exports and limits refunds, how UserAccount saves with its
 * journal, Product's list text, and FileHelper's cleanup. Accounts, transactions and files go to
 * the stores under the temporary config folder that TestEnvironment sets, so data saved here stays
 * visible to later tests.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using EPortoCoreLib.Classes;
using EPortoCoreLib.Data;
using EPortoCoreLib.Enums;
using Xunit;

namespace EPorto.Tests
{
    public class CoreLibTests
    {
        /// <summary>
        /// Returns a fresh instance on each call, so the service tests that reuse it can change it
        /// without affecting other callers.
        /// </summary>
        internal static Address GermanAddress()
        {
            return new Address { Name = "Erika Mustermann", Street = "Hauptstr. 1", Zip = "10115", City = "Berlin" };
        }

        /// <summary>
        /// The serial is derived from the price, for example "T85", so frankings in one transaction
        /// have distinct serials only if their prices differ.
        /// </summary>
        private static Franking NewFranking(int price, string product)
        {
            return new Franking { Price = price, ProductName = product, Receiver = "R", Sender = "S", TrackAndTraceSerial = "T" + price };
        }

        [Fact]
        public void AddressCombinesItsParts()
        {
            // Name and street each get a line, and zip and city share the last one, joined by
            // CRLF.
            Assert.Equal("Erika Mustermann\r\nHauptstr. 1\r\n10115 Berlin", GermanAddress().AddressCombined);

            var french = new Address { Name = "Jean Dupont", Street = "1 Rue de Rivoli", Zip = "75001", City = "Paris", Country = new Country(2, "Frankreich") };
            // For a foreign country, the city and the country name are uppercased and the country
            // becomes the final line.
            Assert.EndsWith("75001 PARIS\r\nFRANKREICH", french.AddressFormatted());

            var longAddress = new Address { Company = "Sehr lange Firmenbezeichnung GmbH & Co. KG", Name = "N", Street = "S", Zip = "1", City = "C" };
            // The combo-box text is cut to 35 characters when the company name makes it longer.
            Assert.Equal(35, longAddress.ComboBoxAddressFormat.Length);

            // Without a street the text cannot be rebuilt, so the old one stays.
            var noStreet = new Address { Name = "Erika", Zip = "10115", City = "Berlin", AddressCombined = "old text" };
            // Assigning AddressFormat rebuilds AddressCombined at once, which is why the old text
            // is checked straight after.
            noStreet.AddressFormat = new AddressFormat(AddressFormatFlag.Name | AddressFormatFlag.City);
            Assert.Equal("old text", noStreet.AddressCombined);

            // Chosen parts that are all empty fall back to every part instead of resetting.
            var address = GermanAddress();
            address.AddressFormat = new AddressFormat(AddressFormatFlag.Company);
            Assert.Equal("Erika Mustermann\r\nHauptstr. 1\r\n10115 Berlin", address.AddressCombined);
        }

        [Fact]
        public void TransactionSumsAndExportsItsFrankings()
        {
            // A German culture makes prices format with a decimal comma and a trailing euro sign;
            // the setting stays on this thread for later tests.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            var transaction = new Transaction { Id = 42 };
            transaction.Add(NewFranking(85, "Standardbrief"));
            transaction.Add(NewFranking(160, "Großbrief"));
            // Prices are in cents: 85 + 160 = 245, formatted as "2,45 €".
            Assert.Equal(245, transaction.Price);
            Assert.Equal("2,45 €", transaction.FormattedPrice);

            var rows = new List<Dictionary<string, string>>();
            // With several frankings, each row's Id is the transaction Id, a backslash and a
            // 1-based position.
            transaction.Export(ref rows);
            Assert.Equal(new[] { "42\\1", "42\\2" }, rows.ConvertAll(r => r["Id"]));

            var single = new Transaction { Id = 7 };
            single.Add(NewFranking(85, "Standardbrief"));
            rows.Clear();
            single.Export(ref rows);
            // A single franking keeps the bare transaction Id, and an unset ShopOrderId exports as
            // an empty string.
            Assert.Equal("7", Assert.Single(rows)["Id"]);
            Assert.Equal("", rows[0]["ShopOrderId"]);

            var lines = new List<string[]>();
            // The string-array overload also writes one row per franking: column 2 holds the
            // product name and column 5 the formatted price.
            transaction.Export(ref lines);
            Assert.Equal(2, lines.Count);
            Assert.Equal("Großbrief", lines[1][2]);
            Assert.Equal("1,60 €", lines[1][5]);

            Assert.True(single.HasRefundableFrankings);
            // A transaction created fifteen days ago no longer counts as refundable, while one
            // created now does.
            single.CreateAt = DateTime.Now.AddDays(-15);
            Assert.False(single.HasRefundableFrankings);
        }

        [Fact]
        public void UserAccountIsSavedWithItsJournal()
        {
            var account = new UserAccount { Name = "anna", Password = "geheim" };
            // "-,-" stands for a wallet that has not yet been fetched from the service.
            Assert.Equal("-,-", account.FormattedWallet);
            Assert.Equal("geheim", account.Password);
            Assert.Null(account.Transactions);

            account.Save();
            var second = new UserAccount { Name = "bert", Password = "pw", SaveCredentials = true };
            second.Save();
            // Save assigns consecutive Ids, so the second account gets the first one's Id plus
            // one.
            Assert.Equal(account.Id + 1, second.Id);
            // The password is stored only with SaveCredentials.
            Assert.Equal("", new UserAccountStore().GetUserAccount(account.Id).Password);
            Assert.Equal("pw", new UserAccountStore().GetUserAccount(second.Id).Password);

            var transaction = new Transaction { UserAccountId = account.Id };
            transaction.Add(NewFranking(85, "Standardbrief"));
            ResourcesProvider.TransactionStore.Save(transaction);
            // UserAccountName is looked up from the stored account through UserAccountId, not kept
            // on the transaction.
            Assert.Equal("anna", new Transaction { UserAccountId = account.Id }.UserAccountName);

            // After saving, Transactions reads the journal back instead of staying null.
            var loaded = Assert.Single(account.Transactions);
            Assert.Equal("anna", loaded.UserAccountName);
            Assert.Equal("Standardbrief", loaded.ProductName);
            Assert.Equal(85, loaded.Price);
        }

        [Fact]
        public void ProductListViewFormatNamesTypeAndExtraServices()
        {
            var product = new Product(1, "Einschreiben")
            {
                ProductType = new ProductType { Name = "Standardbrief" },
                ExtraServices = new List<ExtraService> { new ExtraService { Name = "Einschreiben Einwurf" } }
            };
            // The type name comes first, then each extra service name, each followed by
            // Environment.NewLine.
            Assert.Equal("Standardbrief" + Environment.NewLine + "Einschreiben Einwurf" + Environment.NewLine, product.ListViewFormat);
        }

        [Fact]
        public void FileHelperRemovesStaleFiles()
        {
            string oldStamp = Path.Combine(FileHelper.FrankingsFolder, "old.png");
            string newStamp = Path.Combine(FileHelper.FrankingsFolder, "new.png");
            File.WriteAllText(oldStamp, "x");
            File.WriteAllText(newStamp, "x");
            // Set to one minute before midnight, the file counts as from an earlier day, while the
            // file written now stays.
            File.SetLastWriteTime(oldStamp, DateTime.Today.AddMinutes(-1));
            FileHelper.RemoveStaleFrankings();
            Assert.False(File.Exists(oldStamp));
            Assert.True(File.Exists(newStamp));

            string broken = Path.Combine(FileHelper.GetManifestFolder, "broken.xml");
            string good = Path.Combine(FileHelper.GetManifestFolder, "good.xml");
            File.WriteAllText(broken, "<List><unclosed>");
            File.WriteAllText(good, "<List />");
            // Malformed XML in the manifest folder is deleted, while well-formed files are kept.
            FileHelper.RemoveStaleFiles(FileHelper.GetManifestFolder);
            Assert.False(File.Exists(broken));
            Assert.True(File.Exists(good));
        }
    }
}
