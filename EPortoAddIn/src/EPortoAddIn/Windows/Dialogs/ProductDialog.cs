/*
 * Lists the given products in a list box and exposes the chosen one through SelectedProduct. When
 * a callback is supplied, an extra button runs it so the mail merge field mapping can be changed
 * before choosing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EPortoCoreLib.Classes;
using EPortoCoreLib.Data;

namespace EPortoAddIn.Windows.Dialogs
{
    /// <summary>
    /// Lets the user choose a product of the price list. In mail merge a button opens Word's
    /// field mapping dialog.
    /// </summary>
    public class ProductDialog : Form
    {
        private readonly ListBox productList = new ListBox { Left = 12, Top = 12, Width = 420, Height = 200, FormattingEnabled = true };

        public Product SelectedProduct
        {
            // Null when no item is selected, which ChooseProduct treats like Cancel.
            get { return productList.SelectedItem as Product; }
        }

        public ProductDialog(List<Product> products, Action openMailMergeFieldMappingDialog)
        {
            Text = "E-Porto Produkt";
            ClientSize = new System.Drawing.Size(444, 260);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            // Sets each row's text from name, price and description. The price is divided by 100
            // and shown with two decimals, so 85 appears as 0.85 in the culture's format. Line
            // breaks in the description become ", ".
            productList.Format += (sender, e) =>
            {
                Product product = (Product)e.ListItem;
                e.Value = string.Format("{0} ({1:0.00} €): {2}", product.Name, product.Price / 100m, StringHelper.ReplaceCarriageReturnsAndLineFeeds(product.ListViewFormat.Trim(), ", "));
            };
            // The Format handler is attached before the data source, so the rows are formatted
            // from their first display.
            productList.DataSource = products;
            Button ok = new Button { Text = "OK", Left = 272, Top = 224, DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Abbrechen", Left = 357, Top = 224, DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { productList, ok, cancel });
            // Without a callback there is no mapping button, as happens outside TemplateState.
            if (openMailMergeFieldMappingDialog != null)
            {
                Button mapping = new Button { Text = "Feldzuordnung...", Left = 12, Top = 224, Width = 120 };
                mapping.Click += (sender, e) => openMailMergeFieldMappingDialog();
                Controls.Add(mapping);
            }
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}
