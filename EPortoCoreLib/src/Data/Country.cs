/*
 * Describes a country by id, name, ISO3 code and zone. The setters coerce invalid input toward the
 * unknown-country defaults that the fields start with.
 */
using System;

namespace EPortoCoreLib.Data
{
	[Serializable]
	public class Country
	{
		#region Propeties

		public const int UNKNOWN_COUNTRY_ID = -1;
		public const int UNKNOWN_COUNTRY_ZONE = 0;
		public const string UNKNOWN_COUNTRY_NAME = "Unbekannt";

		public int Id
		{
			get
			{
				return id;
			}
			set
			{
				// Any id below -1 is stored as -1, so -5 becomes -1, while -1 and higher are kept
				// as given.
				if (value < UNKNOWN_COUNTRY_ID)
				{
					id = UNKNOWN_COUNTRY_ID;
					return;
				}
				id = value;
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				// A null or empty name is ignored and the previous name is kept, initially
				// "Unbekannt".
				if (!string.IsNullOrEmpty(value))
				{
					name = value;
				}
			}
		}

		public string Iso3
		{
			get
			{
				return iso3;
			}
			set
			{
				iso3 = value;
			}
		}

		public int Zone
		{
			get
			{
				return zone;
			}
			set
			{
				// A negative zone becomes 0.
				if (value < 0)
				{
					zone = UNKNOWN_COUNTRY_ZONE;
					return;
				}
				zone = value;
			}
		}
		#endregion

		#region private vars

		int id = UNKNOWN_COUNTRY_ID;
		string name = UNKNOWN_COUNTRY_NAME;
		string iso3 = string.Empty;
		int zone;

		#endregion

		#region constructors

		public Country()
		{

		}

		public Country(int id, string name)
		{
			this.Id = id;
			this.Name = name;
		}

		public Country(int id, string name, string iso3, int zone)
		{
			this.Id = id;
			this.Name = name;
			this.Iso3 = iso3;
			this.Zone = zone;
		}

		#endregion

	}
}
