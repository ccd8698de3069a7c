// Example host: plays the product's part by creating the COM classes as a client would (with
// new, since Mono has no COM) and printing what each call returns, one value a line.
using System;
using System.Linq;
using OrionLib.Interfaces;
using SelreRa.Interfaces;

namespace LicenseHost
{
    internal static class Program
    {
        private const string LicenseFolder = @"C:\ProgramData\Selvera\SelreRa";

        private const string Usage = @"LicenseHost <product> <command> [arguments]
SelreRaCOM: init | valid | valid2 <true|false> | features | increment <pool> <amount> <user>
            decrement <pool> <amount> <user> | reset | manager | info
OrionLicensingCOM: products | state | activate <code> | deactivate | request <code> [metadata]
            offline <token> | offline-deactivate | refresh | offline-refresh <token> | entitlement";

        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }

            try
            {
                return RunSelreRa(args) ?? RunOrion(args) ?? Unknown(args[1]);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"{ex.GetType().FullName}: {ex.Message}");
                return 1;
            }
        }

        private static int Unknown(string command)
        {
            Console.Error.WriteLine($"Unknown command '{command}'\n{Usage}");
            return 2;
        }

        private static int? RunSelreRa(string[] args)
        {
            var product = args[0];
            var commands = new[] { "init", "valid", "valid2", "features", "increment", "decrement", "reset", "manager", "info" };
            if (!commands.Contains(args[1]))
            {
                return null;
            }

            var com = new SelreRaCOM();
            com.InitializeLicenseManager(product);
            switch (args[1])
            {
                case "init":
                    Print("ProductID", com.ProductID);
                    Print("ProductName", com.ProductName);
                    Print("ProductNameConfig", com.ProductNameConfig);
                    Print("Status", com.Status);
                    Print("ExpiryStr", com.ExpiryStr);
                    Print("ExpiryLong", com.ExpiryLong);
                    Print("MaintenanceEndDate", com.MaintenanceEndDate);
                    Print("Offering", com.Offering);
                    break;
                case "valid":
                    Print("IsLicenseValid", com.IsLicenseValid());
                    break;
                case "valid2":
                    Print("IsLicenseValid_2", com.IsLicenseValid_2(bool.Parse(args[2])));
                    break;
                case "features":
                    com.GetFeatures(out var features, out var size);
                    Print("Size", size);
                    features.ToList().ForEach(Console.WriteLine);
                    break;
                case "increment":
                    Print("IncrementElementPool", com.IncrementElementPool(args[2], int.Parse(args[3]), args[4]));
                    break;
                case "decrement":
                    com.DecrementElementPool(args[2], int.Parse(args[3]), args[4]);
                    break;
                case "reset":
                    com.ResetAllElementPools();
                    break;
                case "manager":
                    com.LaunchLicenseManager();
                    break;
                case "info":
                    com.LaunchLicenseInfo(product);
                    break;
            }
            return 0;
        }

        private static int? RunOrion(string[] args)
        {
            var product = args[0];
            var commands = new[] { "products", "state", "activate", "deactivate", "request", "offline", "offline-deactivate", "refresh", "offline-refresh", "entitlement" };
            if (!commands.Contains(args[1]))
            {
                return null;
            }

            var com = new OrionLicensingCOM();
            if (product.StartsWith("prod_"))
            {
                com.InitializeWithProductId(product, LicenseFolder);
            }
            else
            {
                com.Initialize(product, LicenseFolder);
            }

            switch (args[1])
            {
                case "products":
                    com.GetProducts(out var products, out var productCount);
                    Print("Size", productCount);
                    products.ToList().ForEach(p => Print(p, com.GetProductIdFromName(p)));
                    break;
                case "state":
                    Print("State", com.State);
                    Print("Mode", com.Mode);
                    Print("ProductId", com.ProductId);
                    Print("ProductName", com.ProductName);
                    Print("ActivationId", com.ActivationId);
                    Print("LocalStorageId", com.LocalStorageId);
                    Print("EntitlementId", com.EntitlementId);
                    Print("EntitlementStatus", com.EntitlementStatus);
                    Print("SeatId", com.SeatId);
                    Print("SeatName", com.SeatName);
                    Print("ActivationDate", com.ActivationDate);
                    Print("LastLease", com.LastLease);
                    Print("LeaseExpiry", com.LeaseExpiry);
                    Print("EntitlementExpiryDate", com.EntitlementExpiryDate);
                    Print("EntitlementGracePeriodExpiryDate", com.EntitlementGracePeriodExpiryDate);
                    com.GetFeatures(out var features, out var featureCount);
                    Print("Features", featureCount);
                    features.ToList().ForEach(f => Console.WriteLine($"{f.Key} {f.Type} active={f.Active} available={f.Available} total={f.Total}"));
                    com.GetAttributes(out var attributes, out var attributeCount);
                    Print("Attributes", attributeCount);
                    attributes.ToList().ForEach(a => Console.WriteLine($"{a.Key} {a.Type} {a.Value}"));
                    break;
                case "activate":
                    com.Activate(args[2]);
                    Print("State", com.State);
                    break;
                case "deactivate":
                    Print("Deactivate", com.Deactivate());
                    break;
                case "request":
                    Console.WriteLine(com.GenerateOfflineActivationRequestToken(args[2], args.Length > 3 ? args[3] : null));
                    break;
                case "offline":
                    Print("Metadata", com.ActivateOffline(args[2]));
                    Print("State", com.State);
                    break;
                case "offline-deactivate":
                    Console.WriteLine(com.DeactivateOffline());
                    break;
                case "refresh":
                    Print("Refresh", com.Refresh());
                    break;
                case "offline-refresh":
                    com.RefreshOffline(args[2]);
                    Print("State", com.State);
                    break;
                case "entitlement":
                    var entitlement = com.GetActivationEntitlement();
                    Print("OfferingName", entitlement.OfferingName);
                    Print("HasMaintenance", entitlement.HasMaintenance);
                    Print("MaintenanceExpiryDate", entitlement.MaintenanceExpiryDate);
                    break;
            }
            return 0;
        }

        private static void Print(string name, object value)
        {
            Console.WriteLine($"{name}: {value}");
        }
    }
}
