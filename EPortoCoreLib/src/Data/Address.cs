/*
 * Holds one postal address and raises change notifications so a bound UI can follow it. It also
 * produces text forms of the address. The individual fields feed
 * AddressFormat.CreateCombinedAddress, and the result is cached in addressCombined.
 * AddressCombined, ComboBoxAddressFormat, ToString and AddressFormatted all read that cache.
 * Assigning AddressFormat rebuilds the cache, while assigning an empty AddressCombined clears the
 * text fields through ResetAddress. A new instance takes the active account's id from
 * User.Instance, stores a tick-count timestamp and gets the country with id 1.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using EPortoCoreLib.Classes;
using EPortoCoreLib.Enums;
using EPortoCoreLib.Interfaces;

namespace EPortoCoreLib.Data
{
	public class Address : INotifyPropertyChanged, ICloneable, IAddress
	{
		#region Properties

		/// <summary>
		/// A null assignment is replaced by an empty dictionary, so readers of this property and
		/// MailMergeDataFields never receive null.
		/// </summary>
		public Dictionary<AddressFormatFlag, string> MappedDataFieldNames
		{
			get { return mappedDataFieldNames; }
			set
			{
				if (value == null)
				{
					mappedDataFieldNames = new Dictionary<AddressFormatFlag, string>();
				}
				else { mappedDataFieldNames = value; }
			}
		}

		public Dictionary<string, string> MailMergeDataFields
		{
			get { return mailMergeDataFields; }
			set
			{
				if (value == null)
				{
					mailMergeDataFields = new Dictionary<string, string>();
				}
				else { mailMergeDataFields = value; }
			}
		}

		public IAddressFormat AddressFormat
		{
			get { return addressFormat; }
			// A null value installs a default AddressFormat. In both cases the combined text is
			// rebuilt at once, so assign the format after the fields it reads have been set.
			set
			{
				if (value == null)
				{
					addressFormat = new AddressFormat();
				}
				else
				{
					addressFormat = value;
				}
				UpdateAddressCombined();
			}
		}

		public int Id
		{
			get { return id; }
			set { id = value; }
		}

		public int UserAccountId
		{
			get { return userAccountId; }
			set { userAccountId = value; }
		}

		public int UserId
		{
			get { return userId; }
			set { userId = value; }
		}

		public string Firstname
		{
			get { return firstname; }
			set { firstname = value; }
		}

		public string Lastname
		{
			get { return lastname; }
			set { lastname = value; }
		}

		public string Name
		{
			get
			{
				// When no explicit name is stored, the name is built from first and last name and
				// written back into the field. Later changes to Firstname or Lastname therefore no
				// longer affect Name until the field is emptied. If only Firstname is set, the
				// result is that value followed by a trailing space.
				if (string.IsNullOrEmpty(name))
				{
					if (!string.IsNullOrEmpty(firstname) || !string.IsNullOrEmpty(lastname))
					{
						name = firstname + " " + lastname;
					}
				}
				return name;
			}
			set
			{
				name = value;
				OnPropertyChanged(new PropertyChangedEventArgs("Name"));
			}
		}

		public string Title
		{
			get { return title; }
			set
			{
				title = value;
				OnPropertyChanged(new PropertyChangedEventArgs("Title"));
			}
		}

		public string Suffix
		{
			get { return suffix; }
			set
			{
				suffix = value;
				OnPropertyChanged(new PropertyChangedEventArgs("Suffix"));
			}
		}

		public string Company
		{
			get { return company; }
			set
			{
				company = value;
				OnPropertyChanged(new PropertyChangedEventArgs("Company"));
			}
		}

		public string Extra
		{
			get { return extra; }
			set
			{
				extra = value;
				OnPropertyChanged(new PropertyChangedEventArgs("Extra"));
			}
		}

		public string Street
		{
			get { return street; }
			set
			{
				street = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Street"));
			}
		}

		public string Street2
		{
			get { return street2; }
			set
			{
				street2 = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Street2"));
			}
		}

		public string Street3
		{
			get { return street3; }
			set
			{
				street3 = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Street3"));
			}
		}

		public string Zip
		{
			get { return zip; }
			set
			{
				zip = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Zip"));
			}
		}

		public string City
		{
			get { return city; }
			set
			{
				city = value;
                OnPropertyChanged(new PropertyChangedEventArgs("City"));
			}
		}

		public Country Country
		{
			get { return country; }
			set
			{
				country = value;
				OnPropertyChanged(new PropertyChangedEventArgs("Country"));
			}
		}

		public string AddressCombined
		{
			get
			{
				// Built lazily on the first read while the cache is empty. Changing Street, Zip
				// and similar fields afterwards does not invalidate it; only assigning
				// AddressCombined or AddressFormat does.
				if (string.IsNullOrEmpty(addressCombined))
				{
					addressCombined = AddressFormat.CreateCombinedAddress(this);
				}
				return addressCombined;
			}
			set
			{
				// Null or empty clears all text fields through ResetAddress before the value is
				// stored. Firstname, Lastname, Country and the ids are kept.
				if (string.IsNullOrEmpty(value))
				{
					ResetAddress();
				}
				addressCombined = value;
				OnPropertyChanged(new PropertyChangedEventArgs("AddressCombined"));
                // ComboBoxAddressFormat is derived from AddressCombined, so bindings to it must be
                // told as well.
                OnPropertyChanged(new PropertyChangedEventArgs("ComboBoxAddressFormat"));
            }
		}

		public string ComboBoxAddressFormat
		{
			get
			{
				string comboBoxItem = string.Empty;
				// Reading AddressCombined here may build the cache first. For example, three lines
				// become "line1, line2, line3", which is then trimmed and cut to at most 35
				// characters.
				if (!string.IsNullOrEmpty(AddressCombined))
				{
					comboBoxItem = StringHelper.ReplaceCarriageReturnsAndLineFeeds(AddressCombined, ", ");
					comboBoxItem = comboBoxItem.Trim();
					int length = comboBoxItem.Length > 35 ? 35 : comboBoxItem.Length;
					comboBoxItem = comboBoxItem.Substring(0, length);
				}
				return comboBoxItem;
			}
		}

		public bool IsDefault
		{
			get { return isDefault; }
			set { isDefault = value; }
		}

		public long CreatedAt
		{
			get { return createdAt; }
			set { createdAt = value; }
		}

		#endregion

		#region Constructor

		public Address()
		{
			// Turns the null defaults of the text fields into empty strings.
			ResetAddress();

			// Without an active account, UserAccountId stays 0.
			if (User.Instance.ActiveUserAccount != null)
			{
				UserAccountId = User.Instance.ActiveUserAccount.Id;
			}
            CreatedAt = DateTime.Now.Ticks;
			// Setting the Country property raises a notification, but no handler can be attached
			// yet at this point.
			Country = new Country(1, "Deutschland");
		}

		#endregion 

        #region Methods

		/// <summary>
		/// Writes the fields directly, so no change notifications are raised. Firstname, Lastname,
		/// Country, ids, CreatedAt, the format and both dictionaries are left as they are.
		/// </summary>
		public void ResetAddress()
		{
			title = string.Empty;
			name = string.Empty;
			suffix = string.Empty;
			company = string.Empty;
			extra = string.Empty;
			street = string.Empty;
			street2 = string.Empty;
            street3 = string.Empty;
            zip = string.Empty;
			city = string.Empty;
			isDefault = false;
			addressCombined = string.Empty;
		}

		private void UpdateAddressCombined()
		{
			// Unless the format carries the Customized flag, Name, Street, Zip and City must all
			// be non-empty. If any is missing, the method logs a warning and keeps the previous
			// combined text. Reading Name may compose it from first and last name.
			if((addressFormat.AddressFormatFlags & AddressFormatFlag.Customized) != AddressFormatFlag.Customized)
			{
				if(string.IsNullOrEmpty(Name) || string.IsNullOrEmpty(Street) || string.IsNullOrEmpty(Zip) || string.IsNullOrEmpty(City))
				{
					Log.Warn("Updating combined address isn't possible");
					return;
				}
			}
			// Assigning through the property raises the notifications. If the format yields an
			// empty string, that setter also resets the address fields.
			AddressCombined = AddressFormat.CreateCombinedAddress(this);
		}

		#endregion

		#region private Members

		private int id;
		private int userAccountId;
		private int userId;
		private string title;
		private string firstname;
		private string lastname;
		private string name;
		private string suffix;
		private string company;
		private string extra;
		private string street;
		private string street2;
		private string street3;
		private string zip;
		private string city;
		private Country country;
		private long createdAt;
		private bool isDefault;
		private string addressCombined;

        private Dictionary<AddressFormatFlag, string> mappedDataFieldNames = new Dictionary<AddressFormatFlag, string>();
        private Dictionary<string, string> mailMergeDataFields = new Dictionary<string, string>();
        private IAddressFormat addressFormat = new AddressFormat();

		#region event handling

		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, e);
			}
		}
		
		#endregion event handling

		#endregion

		public override string ToString()
		{
			return AddressCombined;
		}

		public string AddressFormatted()
		{
			string returnValue = AddressCombined;
			// For any country id other than 1, the last two lines of the combined text are
			// upper-cased. With four lines, the loop runs for i = 3 and i = 2. Lines are split on
			// "\r\n" only, and a single line is returned unchanged.
			if (Country.Id != 1)
			{
				string[] seperator = { "\r\n" };
				List<string> lines = new List<string>(AddressCombined.Split(seperator, StringSplitOptions.None));
				if (lines.Count < 2)
				{
					return returnValue;
				}

				for (int i = lines.Count - 1; i > lines.Count - 3; i--)
				{
					lines[i] = lines[i].ToUpper();
				}

				returnValue = string.Join("\r\n", lines);
			}
			return returnValue;
		}

		object ICloneable.Clone()
		{
			return Clone();
		}

		public Address Clone()
		{
			// MemberwiseClone copies the fields shallowly. The dictionaries, the AddressFormat and
			// the Country object are shared with the original, and so is the PropertyChanged
			// delegate field.
			return (Address)this.MemberwiseClone();
		}
	}
}
