using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SelreRa.Models;
using SelreRa.Properties;

namespace SelreRa.Dialogs
{
    /// <summary>
    /// The License Manager: one row per product, each read by a SelreRaAPI of its own, from which
    /// the License Information page of the selected product is opened.
    /// </summary>
    public class ProductListView : Form
    {
        /// <summary>
        /// Only one row can be selected, so ShowLicenseInfo needs to look at SelectedItems[0]
        /// alone.
        /// </summary>
        private readonly ListView _products = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false };

        public ProductListView(List<CyveVel> products)
        {
            Text = "License Manager";
            Width = 720;
            Height = 480;
            StartPosition = FormStartPosition.CenterScreen;

            _products.Columns.Add("Product", 220);
            _products.Columns.Add("Status", 160);
            _products.Columns.Add("Expiry", 120);
            _products.Columns.Add("Offering", 180);
            _products.DoubleClick += (sender, e) => ShowLicenseInfo();

            var licenseInfo = new Button { Text = "License Info", AutoSize = true };
            licenseInfo.Click += (sender, e) => ShowLicenseInfo();
            var close = new Button { Text = "Close", AutoSize = true, DialogResult = DialogResult.Cancel };
            CancelButton = close;

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.Add(close);
            buttons.Controls.Add(licenseInfo);

            Controls.Add(_products);
            Controls.Add(buttons);
            Controls.Add(new PictureBox { Image = Resources.DCLogo, Dock = DockStyle.Top, Height = 64, SizeMode = PictureBoxSizeMode.Zoom });

            // A null product list gives an empty manager instead of an exception.
            foreach (var product in products ?? new List<CyveVel>())
            {
                var row = new ListViewItem(new[] { product.ProductName, product.Status, string.Empty, string.Empty });
                var licenseManager = new SelreRaAPI();
                // The tag holds the product together with its own SelreRaAPI. FillRow and
                // ShowLicenseInfo cast it back to exactly this tuple type, so a change here has to
                // be made in both casts as well.
                row.Tag = Tuple.Create(product, licenseManager);
                // The row is added before the manager is initialized. A product whose manager
                // fails still shows, with the status from the model and blank Expiry and Offering
                // cells.
                _products.Items.Add(row);
                try
                {
                    licenseManager.InitializeLicenseManager(product.ProductName);
                    FillRow(row);
                }
                catch (Exception)
                {
                    // InitializeLicenseManager has shown the error; the row keeps its defaults.
                }
            }
        }

        /// <summary>
        /// The manager's readings go into the model first, and the cells are then filled from the
        /// model. Subitems 1 to 3 follow the column order set in the constructor.
        /// </summary>
        private static void FillRow(ListViewItem row)
        {
            var (product, licenseManager) = (Tuple<CyveVel, SelreRaAPI>)row.Tag;
            product.ProductID = licenseManager.ProductID;
            product.Status = licenseManager.Status;
            product.ExpiryStr = licenseManager.ExpiryStr;
            product.ExpiryLong = licenseManager.ExpiryLong;
            product.offering = licenseManager.Offering;

            row.SubItems[1].Text = product.Status;
            row.SubItems[2].Text = product.ExpiryStr;
            row.SubItems[3].Text = product.offering;
        }

        private void ShowLicenseInfo()
        {
            if (_products.SelectedItems.Count == 0)
            {
                return;
            }

            var row = _products.SelectedItems[0];
            var (product, licenseManager) = (Tuple<CyveVel, SelreRaAPI>)row.Tag;
            licenseManager.LaunchLicenseInfo(product.ProductName);
            // The row is read again after the info page returns, so anything done there shows in
            // the list.
            FillRow(row);
        }
    }
}
