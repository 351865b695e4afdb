/*
 * Tests the Word add-in's wiring. The starter's non-public registration hooks are called by
 * reflection and must write and then remove per-user registry keys. The ribbon XML must only name
 * callbacks that exist as public starter methods, and every tip must have a text in the message
 * store. The ribbon states read a shared fake manager, so changing it flips which buttons are
 * enabled. The updater test registers first, because the updater reads the price-list version from
 * that registry key, and it unregisters at the end.
 */
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using EPortoAddIn;
using EPortoAddIn.Classes.States;
using EPortoAddIn.Classes.States.Multi;
using EPortoAddIn.Classes.States.MultiFranking;
using EPortoCoreLib.Classes;
using EPortoCoreLib.Interfaces;
using EPortoGui;
using EPortoGui.Enums;
using EPortoGui.Interfaces;
using EPortoUpdate;
using EPortoUpdate.Tasks;
using Microsoft.Win32;
using Xunit;

namespace EPorto.Tests
{
    public class AddInTests
    {
        /// <summary>
        /// Minimal manager that the tests mutate to drive the ribbon states. The cart starts empty,
        /// MailMergeFranking starts null and no mail merge is in progress.
        /// </summary>
        private class Manager : IAddInManager
        {
            public IShoppingCart ShoppingCart { get; set; } = new ShoppingCart();
            public IMailMergeFrankingObject MailMergeFranking { get; set; }
            public bool MailMergeInProgress { get; set; }
        }

        /// <summary>
        /// Calls a non-public static method of EPortoAddInStarter by name, passing the starter's
        /// Type as its only argument. A name that matches no such method makes GetMethod return
        /// null, so Invoke fails with NullReferenceException.
        /// </summary>
        private static void Registration(string name)
        {
            typeof(EPortoAddInStarter).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { typeof(EPortoAddInStarter) });
        }

        [Fact]
        public void ComRegistrationWritesAndRemovesTheKeys()
        {
            // Registration writes two keys under HKCU: the Word add-in entry and the add-in's own
            // settings key at User.RegistryKeyPath.
            Registration("RegisterAddIn");
            using (var addIn = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office\Word\Addins\EPortoAddIn.AddInStarter"))
            using (var meta = Registry.CurrentUser.OpenSubKey(User.RegistryKeyPath))
            {
                // LoadBehavior 3 is the Office value for an add-in that Word loads at startup.
                Assert.Equal(3, addIn.GetValue("LoadBehavior"));
                Assert.Equal(1, addIn.GetValue("EPostage"));
                Assert.Equal("46.0.0.0", meta.GetValue("PPLVersion"));
                Assert.Equal("{5E1CD64D-ADAD-47D3-90AF-FFC33C89696B}", meta.GetValue("GUID"));
            }
            // OpenSubKey returns null for a missing key, so the null checks prove that
            // unregistering deleted both keys rather than emptying them.
            Registration("UnregisterAddin");
            Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office\Word\Addins\EPortoAddIn.AddInStarter"));
            Assert.Null(Registry.CurrentUser.OpenSubKey(User.RegistryKeyPath));
        }

        [Fact]
        public void RibbonNamesTheStartersCallbacksAndTheControlIds()
        {
            // The number passed selects the customUI schema: 16 yields the 2009 namespace and 12
            // yields the 2006 one.
            var ribbon = XDocument.Parse(new GuiManagerWord(GuiType.EPortoAddIn, 16).GetCustomUI());
            Assert.Equal("http://schemas.microsoft.com/office/2009/07/customui", ribbon.Root.Name.NamespaceName);
            Assert.Equal("http://schemas.microsoft.com/office/2006/01/customui", XDocument.Parse(new GuiManagerWord(GuiType.EPortoAddIn, 12).GetCustomUI()).Root.Name.NamespaceName);

            var callbacks = new[] { "onLoad", "loadImage", "onAction", "getLabel", "getVisible", "getEnabled", "getScreentip", "getSupertip" };
            // Gathers every value of a callback attribute on any element, deduplicated, so each
            // handler name is checked once.
            var named = ribbon.Descendants().SelectMany(e => e.Attributes()).Where(a => callbacks.Contains(a.Name.LocalName)).Select(a => a.Value).Distinct().ToList();
            var methods = typeof(EPortoAddInStarter).GetMethods().Select(m => m.Name).ToList();
            // GetMethods without flags lists public methods only, so a callback that is private or
            // misspelled stays in the Except result and fails the test.
            Assert.Empty(named.Except(methods));
            Assert.Contains("MailMergeRecepientsUseOutlookContactsEPorto", named);

            // Elements without an id give null through the explicit string cast and simply never
            // match.
            var ids = ribbon.Descendants().Select(e => (string)e.Attribute("id")).ToList();
            Assert.Empty(new[] { "id_eporto_login_btn", "id_eporto_account1", "id_eporto_account2", "id_eporto_insert", "id_mailings_eporto_insert", "id_eporto_edit", "id_eporto_checkout",
                "id_eporto_links_btn_im", "id_eporto_links_btn_portoaccount", "id_eporto_links_btn_portocalculator", "id_eporto_links_btn_faq", "id_eporto_links_btn_support" }.Except(ids));
            // Every control with tips has its texts.
            foreach (var id in ribbon.Descendants().Where(e => e.Attribute("getScreentip") != null).Select(e => (string)e.Attribute("id")))
            {
                // The test treats a Get that returns the key unchanged as a missing text.
                Assert.NotEqual("SCREENTIP_" + id, ResourcesProvider.MessageStore.Get("SCREENTIP_" + id));
                Assert.NotEqual("SUPERTIP_" + id, ResourcesProvider.MessageStore.Get("SUPERTIP_" + id));
            }
        }

        [Fact]
        public void StatesEnableTheButtonsThatWork()
        {
            var manager = new Manager();
            // All three behaviours share one manager, so every later change to it is seen by each
            // of them.
            IRibbonBehaviour plain = new DefaultState(manager), template = new TemplateState(manager), merged = new MultiFrankingState<IAddInManager>(manager);
            Assert.False(plain.OnGetEnabled("id_eporto_checkout"));
            Assert.False(plain.OnGetEnabled("id_eporto_edit"));
            Assert.False(plain.OnGetEnabled("id_mailings_eporto_insert"));
            Assert.True(plain.OnGetEnabled("id_eporto_insert"));

            // A single franking in the cart is enough to enable checkout and edit in the default
            // state.
            manager.ShoppingCart.Add(new FrankingObject());
            Assert.True(plain.OnGetEnabled("id_eporto_checkout"));
            Assert.True(plain.OnGetEnabled("id_eporto_edit"));

            // For the template state, edit depends on MailMergeFranking rather than on the cart,
            // which already holds an item here.
            Assert.False(template.OnGetEnabled("id_eporto_edit"));
            manager.MailMergeFranking = new MailMergeFrankingObject(new System.Collections.Generic.List<EPortoCoreLib.Data.Address>());
            Assert.True(template.OnGetEnabled("id_eporto_edit"));
            Assert.True(template.OnGetEnabled("id_mailings_eporto_insert"));
            // While a mail merge runs, the template state disables checkout even though the cart
            // is not empty.
            manager.MailMergeInProgress = true;
            Assert.False(template.OnGetEnabled("id_eporto_checkout"));

            // The multi-franking state inverts the default: insert and edit are off, while
            // checkout and print are on.
            Assert.False(merged.OnGetEnabled("id_eporto_insert"));
            Assert.False(merged.OnGetEnabled("id_eporto_edit"));
            Assert.True(merged.OnGetEnabled("id_eporto_checkout"));
            Assert.True(merged.OnGetEnabled("id_eporto_print"));
        }

        [Fact]
        public void UpdaterFetchesOnlyANewerPriceList()
        {
            // Reading Server starts it on first use and points User.Instance.ServiceUrl at it.
            Assert.NotNull(TestEnvironment.Server);
            Registration("RegisterAddIn");
            var updater = new EPortoUpdater();
            Assert.Equal("46.0.0.0", updater.PPLVersion);
            updater.UpdateTasks.Add(new ProdWSUpdateTask("{5E1CD64D-ADAD-47D3-90AF-FFC33C89696B}", updater.PPLVersion));
            updater.Update();
            Assert.Equal(4, ResourcesProvider.ProductStore.Products.Count);
            Assert.Equal("47.0.0.0", new EPortoUpdater().PPLVersion);
            using (var key = Registry.CurrentUser.OpenSubKey(User.RegistryKeyPath))
            {
                Assert.NotEqual("0", key.GetValue("LastUpdate"));
            }

            // The same version changes nothing.
            FileHelper.SaveXml("ppl.xml", new System.Collections.Generic.List<EPortoCoreLib.Data.Product>());
            // ppl.xml was just emptied, so if the same version triggered a download the store
            // would be filled again; it stays empty.
            new ProdWSUpdateTask("{5E1CD64D-ADAD-47D3-90AF-FFC33C89696B}", "47.0.0.0").Run();
            Assert.Empty(ResourcesProvider.ProductStore.Products);

            // A service that cannot be reached is logged, not thrown.
            User.Instance.ServiceUrl = "http://127.0.0.1:1/";
            // ServiceUrl now points at loopback port 1, where no service answers.
            updater = new EPortoUpdater();
            updater.UpdateTasks.Add(new ProdWSUpdateTask("{5E1CD64D-ADAD-47D3-90AF-FFC33C89696B}", "0.0.0.0"));
            updater.UpdateTasks.Add(new ApplicationUpdateTask("{5E1CD64D-ADAD-47D3-90AF-FFC33C89696B}", updater.ApplicationVersion));
            updater.UpdateTasks.Add(new SmartUpdateTask("{5E1CD64D-ADAD-47D3-90AF-FFC33C89696B}", updater.SmartVersion));
            updater.Update();
            Assert.Empty(ResourcesProvider.ProductStore.Products);
            // Restores the server URL and the registry so later tests start from the unregistered
            // state.
            User.Instance.ServiceUrl = TestEnvironment.ServiceUrl;
            Registration("UnregisterAddin");
        }
    }
}
