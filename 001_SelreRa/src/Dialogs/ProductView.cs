using System;
using System.Collections.Generic;
using System.Windows.Forms;
using OrionLib.Interfaces;
using SelreRa.Utilities;

namespace SelreRa.Dialogs
{
    /// <summary>
    /// The License Information page of one product: what OrionLicensing reports of its licence,
    /// the users holding element-pool seats, and the licence actions OrionLicensing offers. The
    /// page reads the licence again after every action.
    /// </summary>
    public class ProductView : Form
    {
        /// <summary>
        /// Every button and every refresh of the page acts on this one licence object.
        /// </summary>
        private readonly OrionLicensing _orion;
        private readonly ListView _details = NewList(("Field", 160), ("Value", 380));
        private readonly ListView _features = NewList(("Feature", 160), ("Type", 100), ("Active", 70), ("Available", 70), ("Total", 70));
        private readonly ListView _users = NewList(("User", 160), ("Terminal", 160), ("Element pool", 160));
        private readonly TextBox _activationCode = new TextBox { Width = 260 };
        private readonly TextBox _responseToken = new TextBox { Width = 260 };
        private readonly TextBox _output = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };

        public ProductView(OrionLicensing orion)
        {
            _orion = orion;
            Text = "License Information";
            Width = 760;
            Height = 720;
            StartPosition = FormStartPosition.CenterScreen;

            var online = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoSize = true };
            online.Controls.Add(new Label { Text = "Activation code", AutoSize = true });
            online.Controls.Add(_activationCode);
            // Activate and Refresh offline write nothing to the output box. Their effect shows
            // only through ShowLicense, which NewButton runs after every action.
            online.Controls.Add(NewButton("Activate", () => _orion.Activate(_activationCode.Text)));
            online.Controls.Add(NewButton("Deactivate", () => ShowResult("Deactivate", _orion.Deactivate())));
            online.Controls.Add(NewButton("Refresh lease", () => ShowResult("Refresh lease", _orion.Refresh())));
            // The request token is built from the activation code box, not from the response token
            // box.
            online.Controls.Add(NewButton("Generate request", () => _output.Text = _orion.GenerateOfflineActivationRequestToken(_activationCode.Text)));

            var offline = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoSize = true };
            offline.Controls.Add(new Label { Text = "Response token", AutoSize = true });
            offline.Controls.Add(_responseToken);
            offline.Controls.Add(NewButton("Activate offline", () => ShowResult("Activate offline", _orion.ActivateOffline(_responseToken.Text))));
            offline.Controls.Add(NewButton("Refresh offline", () => _orion.RefreshOffline(_responseToken.Text)));
            offline.Controls.Add(NewButton("Deactivate offline", () => _output.Text = _orion.DeactivateOffline()));

            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1 };
            layout.Controls.Add(_details);
            layout.Controls.Add(_features);
            layout.Controls.Add(_users);
            layout.Controls.Add(online);
            layout.Controls.Add(offline);
            layout.Controls.Add(_output);
            // There is one style per control, in the order the controls were added. Details take
            // 40%, features and users 15% each, and the output 30%. The two button rows are sized
            // to their content, and the percent rows share whatever space is left.
            foreach (var percent in new[] { 40f, 15f, 15f, 0f, 0f, 30f })
            {
                layout.RowStyles.Add(percent > 0 ? new RowStyle(SizeType.Percent, percent) : new RowStyle(SizeType.AutoSize));
            }
            Controls.Add(layout);

            // The page is filled once on opening so it is not blank before the first action.
            ShowLicense();
        }

        private static ListView NewList(params (string Name, int Width)[] columns)
        {
            var list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
            foreach (var column in columns)
            {
                list.Columns.Add(column.Name, column.Width);
            }
            return list;
        }

        /// <summary>
        /// A failed action is reported under the button's text. The licence is read again whether
        /// the action succeeded or threw.
        /// </summary>
        private Button NewButton(string text, Action action)
        {
            var button = new Button { Text = text, AutoSize = true };
            button.Click += (sender, e) =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    ErrorMsg.ShowMessage(ex, text);
                }
                ShowLicense();
            };
            return button;
        }

        private void ShowResult(string action, object result)
        {
            // The result is turned into text by concatenation, so a null result shows as the
            // action name followed by nothing.
            _output.Text = action + ": " + result;
        }

        /// <summary>
        /// Dates are shown in UTC, not local time, as year-month-day hour:minute.
        /// </summary>
        private static string Date(DateTimeOffset date) => date.UtcDateTime.ToString("yyyy-MM-dd HH:mm");

        private void ShowLicense()
        {
            var state = _orion.State;
            var details = new List<(string, string)>
            {
                ("Product", _orion.ProductName),
                ("Product id", _orion.ProductId),
                ("State", state.ToString()),
                ("Mode", _orion.Mode.ToString()),
                ("Seat", _orion.SeatName + " (" + _orion.SeatId + ")"),
                ("Activated", Date(_orion.ActivationDate)),
                ("Last lease", Date(_orion.LastLease)),
                ("Lease expiry", Date(_orion.LeaseExpiry)),
                ("Entitlement status", _orion.EntitlementStatus.ToString()),
                ("Entitlement expiry", Date(_orion.EntitlementExpiryDate))
            };

            // The entitlement can be read only for an activated seat.
            if (state == ActivationState.Active || state == ActivationState.LeaseExpired || state == ActivationState.EntitlementNotActive)
            {
                // A failed entitlement read puts the error text in the Offering row, so the rest
                // of the page still shows.
                try
                {
                    var entitlement = _orion.GetActivationEntitlement();
                    details.Add(("Offering", entitlement.OfferingName));
                    // The maintenance date is read as UTC (offset zero) so it is formatted like
                    // the other dates.
                    details.Add(("Maintenance", entitlement.HasMaintenance ? Date(new DateTimeOffset(entitlement.MaintenanceExpiryDate, TimeSpan.Zero)) : "None"));
                }
                catch (Exception ex)
                {
                    details.Add(("Offering", ex.Message));
                }
            }

            // Each list is cleared before it is refilled; without this every action would add the
            // rows again.
            _details.Items.Clear();
            foreach (var (name, value) in details)
            {
                _details.Items.Add(new ListViewItem(new[] { name, value }));
            }

            _features.Items.Clear();
            foreach (var feature in _orion.Features)
            {
                _features.Items.Add(new ListViewItem(new[] { feature.Key, feature.Type.ToString(), feature.Active.ToString(), feature.Available.ToString(), feature.Total.ToString() }));
            }

            // GetUsers fills the list it is given with the users of this product.
            var users = new List<CurrentUsers>();
            FileIO.GetUsers(_orion.ProductName, users);
            _users.Items.Clear();
            foreach (var user in users)
            {
                _users.Items.Add(new ListViewItem(new[] { user.User, user.Terminal, user.License }));
            }
        }
    }
}
