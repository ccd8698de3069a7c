using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SelreRa.Dialogs;
using SelreRa.Interfaces;
using SelreRa.Models;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// SelreRaCOM's jobs for a product that is not activated, on a console session and on a
    /// terminal-server session (CLIENTNAME names another machine). Windows need a display: the
    /// tests run under xvfb-run.
    /// </summary>
    [Collection(StandInServerCollection.Name)]
    public class SelreRaTests
    {
        /// <summary>
        /// On Mono these are single file names in the current directory, which OrionWorkFolder sets
        /// to its temp folder.
        /// </summary>
        private const string LockFile = @"C:\ProgramData\Selvera\SelreRa\Prod_Paint.lck";
        private const string LogFile = @"C:\ProgramData\Selvera\SelreRa\DCLM.log";

        private sealed class Session : IDisposable
        {
            /// <summary>
            /// Captured on construction so Dispose restores the outer value. A null previous value
            /// removes the variable again.
            /// </summary>
            private readonly string _previous = Environment.GetEnvironmentVariable("CLIENTNAME");

            public Session(string clientName)
            {
                Environment.SetEnvironmentVariable("CLIENTNAME", clientName);
            }

            public void Dispose()
            {
                Environment.SetEnvironmentVariable("CLIENTNAME", _previous);
            }
        }

        private static SelreRaCOM Initialized(string product)
        {
            var com = new SelreRaCOM();
            com.InitializeLicenseManager(product);
            return com;
        }

        [Fact]
        public void InitializeReportsWhatOrionLibReports()
        {
            using (new OrionWorkFolder())
            {
                var byKey = Initialized("Prod_Paint");
                // Lookup works both by display key and by lower-case id. ProductName echoes the
                // argument as passed.
                Assert.Equal("prod_paint", byKey.ProductID);
                Assert.Equal("Prod_Paint", byKey.ProductName);
                Assert.Equal("Prod_Paint", byKey.ProductNameConfig);
                Assert.Equal("NotActivated", byKey.Status);
                // An unactivated product reports the date of DateTime.MinValue and an ExpiryLong
                // of 0.
                Assert.Equal("0001-01-01", byKey.ExpiryStr);
                Assert.Equal(0, byKey.ExpiryLong);
                Assert.Equal(string.Empty, byKey.MaintenanceEndDate);
                Assert.Equal(string.Empty, byKey.Offering);

                var byId = Initialized("prod_weigh");
                Assert.Equal("prod_weigh", byId.ProductID);
                Assert.Equal("prod_weigh", byId.ProductName);
                Assert.Equal("NotActivated", byId.Status);
            }
        }

        [Fact]
        public void LicenseIsNotValidAndTerminalSessionsLogWhatTheyCaught()
        {
            using (new OrionWorkFolder())
            {
                using (new Session(null))
                {
                    Assert.False(Initialized("Prod_Paint").IsLicenseValid());
                    // A failed check on a console session writes no log. Only the terminal-session
                    // calls below create it.
                    Assert.False(File.Exists(LogFile));
                }

                using (new Session("other-terminal"))
                {
                    var com = Initialized("Prod_Paint");
                    Assert.False(com.IsLicenseValid());
                    Assert.False(com.IsLicenseValid_2(false));
                }

                // ReadAllText throws if the terminal session logged nothing, so the file's
                // existence is checked too.
                var log = File.ReadAllText(LogFile);
                Assert.Contains("IsLicenseValid(): Illegal method call", log);
                Assert.Contains("IsLicenseValid_2(): Illegal method call", log);
            }
        }

        [Fact]
        public void NoFeaturesWithoutActivation()
        {
            using (new OrionWorkFolder())
            {
                Initialized("Prod_Paint").GetFeatures(out var features, out var size);
                Assert.Empty(features);
                Assert.Equal(0, size);
            }
        }

        [Fact]
        public void ElementPoolSeatsFollowTheSessionRules()
        {
            using (new OrionWorkFolder())
            {
                // Lines are name,client,pool,state,date. Both seats are held from terminals other
                // than the console.
                File.WriteAllLines(LockFile, new[] { "alice,other-terminal,Pool1,ONLINE,1/1/2026", "bob,far-terminal,Pool1,ONLINE,1/1/2026" });

                using (new Session(null))
                {
                    var console = Initialized("Prod_Paint");
                    // Without activation a seat is never granted, in either session.
                    Assert.False(console.IncrementElementPool("Pool1", 1, "carol"));
                    console.DecrementElementPool("Pool1", 1, "alice");
                }
                // Released from the console, alice's seat stays. From the terminal her line names,
                // only her line goes.
                Assert.Equal(2, File.ReadAllLines(LockFile).Length);

                using (new Session("other-terminal"))
                {
                    var terminal = Initialized("Prod_Paint");
                    Assert.False(terminal.IncrementElementPool("Pool1", 1, "carol"));
                    terminal.DecrementElementPool("Pool1", 1, "alice");
                }
                Assert.Equal(new[] { "bob,far-terminal,Pool1,ONLINE,1/1/2026" }, File.ReadAllLines(LockFile));

                Initialized("Prod_Paint").ResetAllElementPools();
                // Reset truncates rather than deletes: FileInfo.Length throws on a missing file.
                Assert.Equal(0, new FileInfo(LockFile).Length);
            }
        }

        /// <summary>
        /// Runs a call that shows a dialog, reads the dialog once its loop runs, then closes it.
        /// </summary>
        private static void WhileShown<TForm>(Action launch, Action<TForm> inspect) where TForm : Form
        {
            var seen = false;
            // A Windows Forms timer ticks on the UI thread only while a message loop runs, so it
            // fires inside the modal loop that launch() starts, polling every 200 ms.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (sender, e) =>
            {
                var form = Application.OpenForms.OfType<TForm>().LastOrDefault();
                if (form == null)
                {
                    return;
                }
                // Stopped first so a slow inspection or Close cannot tick into a second
                // inspection.
                timer.Stop();
                seen = true;
                try
                {
                    inspect(form);
                }
                finally
                {
                    // Closing in finally ends the modal loop even when an assertion throws, so the
                    // failure surfaces instead of hanging.
                    form.Close();
                }
            };
            timer.Start();
            launch();
            timer.Dispose();
            // False means launch returned without ever showing a TForm.
            Assert.True(seen);
        }

        /// <summary>
        /// Depth-first over nested containers, since the lists sit inside panels.
        /// </summary>
        private static IEnumerable<T> All<T>(Control parent) where T : Control =>
            parent.Controls.OfType<T>().Concat(parent.Controls.Cast<Control>().SelectMany(All<T>));

        private static string[] Cells(ListViewItem row) => row.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray();

        [Fact]
        public void LicenseManagerListsEveryProductWithItsStatus()
        {
            using (new OrionWorkFolder())
            {
                var com = Initialized("Prod_Paint");
                WhileShown<ProductListView>(com.LaunchLicenseManager, view =>
                {
                    var rows = All<ListView>(view).Single().Items.Cast<ListViewItem>().Select(Cells).ToList();
                    // One row per product.
                    Assert.Equal(13, rows.Count);
                    Assert.Contains(new[] { "Prod_Weigh", "NotActivated", "0001-01-01", "" }, rows);
                    Assert.NotNull(All<PictureBox>(view).Single().Image);
                });
            }
        }

        [Fact]
        public void LicenseInformationShowsTheLicenceSeatsAndARequestToken()
        {
            using (new OrionWorkFolder())
            {
                // The pool is stored as Pool1_UserCount but listed as Pool1 below.
                File.WriteAllLines(LockFile, new[] { "alice,other-terminal,Pool1_UserCount,ONLINE,1/1/2026" });
                var com = Initialized("Prod_Paint");
                WhileShown<ProductView>(() => com.LaunchLicenseInfo("Prod_Paint"), view =>
                {
                    var lists = All<ListView>(view).ToList();
                    var details = lists[0].Items.Cast<ListViewItem>().ToDictionary(r => r.Text, r => r.SubItems[1].Text);
                    Assert.Equal("prod_paint", details["Product id"]);
                    Assert.Equal("NotActivated", details["State"]);
                    Assert.Empty(lists[1].Items);
                    Assert.Equal(new[] { "alice", "other-terminal", "Pool1" }, Cells(lists[2].Items[0]));

                    // The only editable box takes the activation code. The read-only one receives
                    // the request token.
                    All<TextBox>(view).First(t => !t.ReadOnly).Text = "CODE-3";
                    All<Button>(view).Single(b => b.Text == "Generate request").PerformClick();
                    Assert.StartsWith("001", All<TextBox>(view).Single(t => t.ReadOnly).Text);
                });
                Assert.Equal("Prod_Paint", com.ProductNameConfig);
            }
        }
    }
}
