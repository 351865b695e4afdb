using System.Collections.Generic;
using System.Linq;
using EPortoCoreLib.Enums;
using EPortoCoreLib.Interfaces;

namespace EPortoCoreLib.Classes
{
	/// <summary>
	/// Builds the combined address text from the parts its flags choose, one "\r\n" line each:
	/// company, "title name suffix", extra, the streets, "zip city" and, outside Germany (country
	/// id 1), the country's name.
	/// </summary>
	public class AddressFormat : IAddressFormat
	{
		#region Properties

		public const AddressFormatFlag DefaultFlags = AddressFormatFlag.Title | AddressFormatFlag.Name | AddressFormatFlag.Suffix
			| AddressFormatFlag.Company | AddressFormatFlag.Extra | AddressFormatFlag.Street | AddressFormatFlag.Street2
			| AddressFormatFlag.Street3 | AddressFormatFlag.Zip | AddressFormatFlag.City | AddressFormatFlag.Country;

		public AddressFormatFlag AddressFormatFlags { get; set; } = DefaultFlags;

		#endregion

		#region Constructors

		public AddressFormat()
		{
		}

		public AddressFormat(AddressFormatFlag addressFormatFlags)
		{
			AddressFormatFlags = addressFormatFlags;
		}

		#endregion

		#region Methods

		/// <summary>
		/// When the chosen parts are all empty, the default parts are taken, because an empty
		/// combined text resets the whole address.
		/// </summary>
		public string CreateCombinedAddress(IAddress address)
		{
			string combined = Combine(address, AddressFormatFlags);
			if (combined.Length == 0)
			{
				combined = Combine(address, DefaultFlags);
			}
			return combined;
		}

		private static string Combine(IAddress address, AddressFormatFlag flags)
		{
			List<string> lines = new List<string>
			{
				Part(flags, AddressFormatFlag.Company, address.Company),
				JoinParts(Part(flags, AddressFormatFlag.Title, address.Title), Part(flags, AddressFormatFlag.Name, address.Name), Part(flags, AddressFormatFlag.Suffix, address.Suffix)),
				Part(flags, AddressFormatFlag.Extra, address.Extra),
				Part(flags, AddressFormatFlag.Street, address.Street),
				Part(flags, AddressFormatFlag.Street2, address.Street2),
				Part(flags, AddressFormatFlag.Street3, address.Street3),
				JoinParts(Part(flags, AddressFormatFlag.Zip, address.Zip), Part(flags, AddressFormatFlag.City, address.City))
			};
			if (address.Country != null && address.Country.Id != 1)
			{
				lines.Add(Part(flags, AddressFormatFlag.Country, address.Country.Name));
			}
			return string.Join("\r\n", lines.Where(line => !string.IsNullOrEmpty(line)));
		}

		private static string Part(AddressFormatFlag flags, AddressFormatFlag flag, string value)
		{
			return (flags & flag) == flag ? value?.Trim() : null;
		}

		private static string JoinParts(params string[] parts)
		{
			return string.Join(" ", parts.Where(part => !string.IsNullOrEmpty(part)));
		}

		#endregion
	}
}
