/*
 * A serializable product entry with ids, a name, integer price and fee, a description, a link, a
 * ProductType and optional extra services. Besides plain storage, it builds a multi-line text for
 * list views from the product type's name and the extra services. ToString returns only the
 * product name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using EPortoCoreLib.Interfaces;

namespace EPortoCoreLib.Data
{
	[Serializable]
	public class Product : IProduct
	{
		#region Properties

		public int Id
		{
			get { return id; }
			set { id = value; }
		}

		public int PplId
		{
			get { return pplId; }
			set { pplId = value; }
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public int Price
		{
			get { return price; }
			set { price = value; }
		}

		public bool Trackable { get; set; }

		public int AdditionalFee
		{
			get { return additionalFee; }
			set { additionalFee = value; }
		}

		public string Description
		{
			get { return description; }
			set { description = value; }
		}
		
		public string Link
		{
			get { return link; }
			set { link = value; }
		}

		public ProductType ProductType
		{
			get { return productType; }
			set { productType = value; }
		}

		public List<ExtraService> ExtraServices
		{
			get
			{
				return extraServices;
			}
			set
			{
				extraServices = value;
			}
		}
        
		/// <summary>
		/// The first line is ProductType.Name, so ProductType must be set before this is read. Each
		/// extra service then adds one line from its ToString. When ExtraServices is null, only the
		/// type line is produced, followed by a line break.
		/// </summary>
		public string ListViewFormat
		{
			get
			{
				StringBuilder listViewFormat = new StringBuilder();
				
				listViewFormat.AppendLine(ProductType.Name);

				if (ExtraServices != null)
				{
                    foreach (var extraService in extraServices)
				    {
					    listViewFormat.AppendLine(extraService.ToString());
				    }
                }
				
				return listViewFormat.ToString();
			}
		}

		public int ProdWsId
        {
            get { return prodWsId; }
            set { prodWsId = value; }
        }

        #endregion properties

        #region private vars

        int id;
		int pplId;
		string name;
		string description = string.Empty;
		string link = string.Empty;
		int price;
		int additionalFee;
		ProductType productType;
		List<ExtraService> extraServices;
	    int prodWsId;
		#endregion

		#region Constructors

		public Product()
		{

		}

		public Product(int id, string name)
		{
			this.Id = id;
			this.Name = name;
		}

		public override string ToString()
		{
			// Returns the stored name, which is null for an instance made with the parameterless
			// constructor until Name is set.
			return name;
		}
		#endregion

        
	}
}
