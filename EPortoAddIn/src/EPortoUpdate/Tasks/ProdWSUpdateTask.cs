/*
 * Compares the service's PPL version with the installed one. Only when it is newer does it fetch
 * the product list, save it to the ProductStore and write the new version to the registry as
 * PPLVersion. A failure at either service call is logged and leaves both the store and the version
 * unchanged.
 */
using System.Collections.Generic;
using EPortoCoreLib.Classes;
using EPortoCoreLib.Data;

namespace EPortoUpdate.Tasks
{
    /// <summary>
    /// A newer product price list (PPL) on the service is fetched into the ProductStore and its
    /// version recorded.
    /// </summary>
    public class ProdWSUpdateTask : IUpdateTask
    {
        private readonly string addInGuid;
        private readonly string pplVersion;

        public ProdWSUpdateTask(string addInGuid, string pplVersion)
        {
            this.addInGuid = addInGuid;
            this.pplVersion = pplVersion;
        }

        public void Run()
        {
            string version = ResourcesProvider.EPortoService.GetPplVersion();
            if (!EPortoUpdater.IsNewer(version, pplVersion))
            {
                return;
            }
            List<Product> products = ResourcesProvider.EPortoService.GetProducts();
            if (products == null)
            {
                Log.Warn("PPL " + version + " could not be fetched: " + ResourcesProvider.EPortoService.LastError);
                return;
            }
            // Saving comes before recording the version, so a save that throws leaves the old
            // PPLVersion in place and the next run tries again.
            ResourcesProvider.ProductStore.Save(products, version);
            EPortoUpdater.SetValue("PPLVersion", version);
            Log.Info(string.Format("PPL of {0} updated from {1} to {2}", addInGuid, pplVersion, version));
        }
    }
}
