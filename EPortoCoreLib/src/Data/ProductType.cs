/*
 * A serializable product type that holds an id, a name, a base price, a country zone and matching
 * minimum and maximum bounds for length, width, height, weight and diameter. It also carries an
 * extra-charge flag and its extra services, both as a list and as a dictionary keyed by string.
 * The list takes part in XML serialization, while the dictionary is marked XmlIgnore and must be
 * filled again after deserialization. There is no validation: values, including min greater than
 * max, are stored as given.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EPortoCoreLib.Data
{
	[Serializable]
	public class ProductType
	{
		#region Properties

		public bool IsExtraCharge
		{
			get { return isExtraCharge; }
			set { isExtraCharge = value; }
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
		/// Created empty on first read, so callers can add entries without a null check. Assigning
		/// null makes the next read create a fresh empty dictionary.
		/// </summary>
		[XmlIgnore]
		public Dictionary<string, ExtraService> ExtraServicesDict
		{
			get
			{
				if (extraServicesDict == null)
				{
					extraServicesDict = new Dictionary<string, ExtraService>();
				}
				return extraServicesDict;
			}
			set { extraServicesDict = value; }
		}

		public int Id
		{
			get { return id; }
			set { id = value; }
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public int BasePrice
		{
			get { return basePrice; }
			set { basePrice = value; }
		}

		public int CountryZone
		{
			get { return countryZone; }
			set { countryZone = value; }
		}

		public int MinLength
		{
			get { return minLength; }
			set { minLength = value; }
		}

		public int MinWidth
		{
			get { return minWidth; }
			set { minWidth = value; }
		}

		public int MinHeight
		{
			get { return minHeight; }
			set { minHeight = value; }
		}

		public int MinWeight
		{
			get { return minWeight; }
			set { minWeight = value; }
		}

		public int MinDiameter
		{
			get { return minDiameter; }
			set { minDiameter = value; }
		}

		public int MaxLength
		{
			get { return maxLength; }
			set { maxLength = value; }
		}

		public int MaxWidth
		{
			get { return maxWidth; }
			set { maxWidth = value; }
		}

		public int MaxHeight
		{
			get { return maxHeight; }
			set { maxHeight = value; }
		}

		public int MaxWeight
		{
			get { return maxWeight; }
			set { maxWeight = value; }
		}

		public int MaxDiameter
		{
			get { return maxDiameter; }
			set { maxDiameter = value; }
		}

        public int ProdWsId
        {
            get { return prodWsId; }
            set { prodWsId = value; }
        }

		#endregion

		#region Members

		bool isExtraCharge;
		List<ExtraService> extraServices;
		Dictionary<string,ExtraService> extraServicesDict;

		int id;
		string name;

		int basePrice;
		int countryZone;
		int minLength;
		int minWidth;
		int minHeight;
		int minWeight;
		int minDiameter;

		int maxLength;
		int maxWidth;
		int maxHeight;
		int maxWeight;
		int maxDiameter;

	    int prodWsId;

		#endregion

		#region Constructor

		public ProductType()
		{

		}

		/// <summary>
		/// Sets only the id, name, zone and bounds. BasePrice, IsExtraCharge, ExtraServices and
		/// ProdWsId keep their defaults of 0, false and null until they are assigned.
		/// </summary>
		public ProductType(int id, string name, int countryZone, int minLength, int minWidth, int minHeight, int minWeight, int minDiameter, 
            int maxLength, int maxWidth, int maxHeight, int maxWeight, int maxDiameter)
		{
			this.Id = id;
			this.Name = name;
			this.CountryZone = countryZone;
			this.MinLength = minLength;
			this.MinWidth = minWidth;
			this.MinHeight = minHeight;
			this.MinWeight = minWeight;
			this.MinDiameter = minDiameter;
			this.MaxLength = maxLength;
			this.MaxWidth = maxWidth;
			this.MaxHeight = maxHeight;
			this.MaxWeight = maxWeight;
			this.MaxDiameter = maxDiameter;
		}

		#endregion

		public override string ToString()
		{
			// Returns the raw name, which is null until Name is set.
			return name;
		}
	}
}
