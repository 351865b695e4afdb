using System;
using System.Collections.Generic;
using System.Windows.Data;
using EPortoCoreLib.Classes;
using EPortoCoreLib.Enums;
using EPortoCoreLib.Data;
using EPortoCoreLib.Interfaces;
using Microsoft.Office.Interop.Word;

namespace EPortoAddIn.Classes.Converter
{
    /// <summary>
    /// MailMergeDataSourceConverter
    /// Converter class for converting MailMergeDataSources in DataSources lists of Address
    /// for usage within mail merge adress mapping dialog.
    /// </summary>
    [ValueConversion(typeof(MailMergeDataSource), typeof(List<Address>))]
    public partial class MailMergeDataSourceConverter2010 : IValueConverter
    {
        /// <summary>
        /// COM HRESULT for an invalid index, given as unchecked because it does not fit in a
        /// positive int.
        /// </summary>
        private const int DISP_E_BADINDEX = unchecked((int)0x8002000B);

        /// <summary>
        /// List to store the created Address elements.
        /// </summary>
        private List<Address> addressList;

        /// <summary>
        /// The format used when the data source records are turned into Address elements.
        /// </summary>
        private IAddressFormat addressFormat;

        /// <summary>
        /// One Address per data source record from the fields Word maps; every field of the
        /// record also goes into MailMergeDataFields. The format from parameter is assigned
        /// unless it is undefined.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            addressList = new List<Address>();
            addressFormat = parameter as IAddressFormat;
            MailMergeDataSource dataSource = value as MailMergeDataSource;
            if (dataSource == null)
            {
                return addressList;
            }
            for (int record = 1; record <= dataSource.RecordCount; record++)
            {
                dataSource.ActiveRecord = (WdMailMergeActiveRecord)record;
                Address address = new Address();
                address.Title = Mapped(dataSource, WdMappedDataFields.wdCourtesyTitle, AddressFormatFlag.Title, address);
                address.Firstname = Mapped(dataSource, WdMappedDataFields.wdFirstName, AddressFormatFlag.Name, address);
                address.Lastname = Mapped(dataSource, WdMappedDataFields.wdLastName, AddressFormatFlag.Name, address);
                address.Suffix = Mapped(dataSource, WdMappedDataFields.wdSuffix, AddressFormatFlag.Suffix, address);
                address.Company = Mapped(dataSource, WdMappedDataFields.wdCompany, AddressFormatFlag.Company, address);
                address.Extra = Mapped(dataSource, WdMappedDataFields.wdJobTitle, AddressFormatFlag.Extra, address);
                address.Street = Mapped(dataSource, WdMappedDataFields.wdAddress1, AddressFormatFlag.Street, address);
                address.Street2 = Mapped(dataSource, WdMappedDataFields.wdAddress2, AddressFormatFlag.Street2, address);
                address.Street3 = Mapped(dataSource, WdMappedDataFields.wdAddress3, AddressFormatFlag.Street3, address);
                address.Zip = Mapped(dataSource, WdMappedDataFields.wdPostalCode, AddressFormatFlag.Zip, address);
                address.City = Mapped(dataSource, WdMappedDataFields.wdCity, AddressFormatFlag.City, address);
                string country = Mapped(dataSource, WdMappedDataFields.wdCountryRegion, AddressFormatFlag.Country, address);
                if (!string.IsNullOrEmpty(country))
                {
                    address.Country = new Country(Country.UNKNOWN_COUNTRY_ID, country);
                }
                foreach (MailMergeDataField field in dataSource.DataFields)
                {
                    address.MailMergeDataFields[field.Name] = field.Value;
                }
                if (addressFormat != null && addressFormat.AddressFormatFlags != AddressFormatFlag.UndefinedInstance)
                {
                    address.AddressFormat = addressFormat;
                }
                addressList.Add(address);
            }
            dataSource.ActiveRecord = WdMailMergeActiveRecord.wdFirstRecord;
            return addressList;
        }

        /// <summary>
        /// Addresses cannot be turned back into a data source.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The value of a field Word maps to the address part; an unmapped one is empty.
        /// </summary>
        private static string Mapped(MailMergeDataSource dataSource, WdMappedDataFields field, AddressFormatFlag flag, Address address)
        {
            try
            {
                MappedDataField mappedField = dataSource.MappedDataFields[field];
                address.MappedDataFieldNames[flag] = mappedField.DataFieldName;
                return mappedField.Value;
            }
            catch (System.Runtime.InteropServices.COMException ex) when (ex.ErrorCode == DISP_E_BADINDEX)
            {
                return string.Empty;
            }
        }
    }
}
