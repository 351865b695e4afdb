using System.Collections.Generic;
using System.Linq;
using EPortoCoreLib.Data;
using EPortoCoreLib.Enums;
using EPortoCoreLib.Interfaces;

namespace EPortoCoreLib.Classes
{
	/// <summary>
	/// The frankings of a mail merge, one per data source address, all of one product.
	/// </summary>
	public class MailMergeFrankingObject : IMailMergeFrankingObject
	{
		#region Properties

		/// <summary>
		/// Setting the product sets it on every franking.
		/// </summary>
		public IProduct Product
		{
			get { return product; }
			set
			{
				product = value;
				Frankings.ForEach(franking => franking.Product = value);
			}
		}

		public List<IFrankingObject> Frankings { get; }

		public DataSourceType DataSourceOrigin { get; set; } = DataSourceType.Other;

		public IAddressFormat AddressFormat { get; set; } = new AddressFormat(AddressFormatFlag.UndefinedInstance);

		#endregion

		#region private vars

		private IProduct product;

		#endregion

		#region Constructor

		public MailMergeFrankingObject(List<Address> addresses)
		{
			Frankings = addresses.Select(address => (IFrankingObject)new FrankingObject { Receiver = address }).ToList();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Rebuilds every receiver's combined text with the format.
		/// </summary>
		public void AssignAddressFormatToFrankings(IAddressFormat addressFormat)
		{
			AddressFormat = addressFormat;
			Frankings.ForEach(franking => franking.Receiver.AddressFormat = addressFormat);
		}

		#endregion
	}
}
