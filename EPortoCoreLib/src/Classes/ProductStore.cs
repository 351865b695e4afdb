using System.Collections.Generic;
using EPortoCoreLib.Data;

namespace EPortoCoreLib.Classes
{
	/// <summary>
	/// The product price list (PPL), kept in ppl.xml in the add-in's folder.
	/// </summary>
	public class ProductStore
	{
		private const string FileName = "ppl.xml";

		public List<Product> Products
		{
			get { return FileHelper.LoadXml<List<Product>>(FileName); }
		}

		public void Save(List<Product> products, string version)
		{
			FileHelper.SaveXml(FileName, products);
			Log.Info(string.Format("PPL {0} saved with {1} products.", version, products.Count));
		}
	}
}
