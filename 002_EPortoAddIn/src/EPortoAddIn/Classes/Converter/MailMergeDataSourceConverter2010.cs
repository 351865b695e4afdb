using System;
using System.Collections.Generic;
using System.Windows.Data;
using EPortoCoreLib.Classes;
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
    }
}
