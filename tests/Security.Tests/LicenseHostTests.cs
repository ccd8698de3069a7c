using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Security.Tests
{
    [Collection(StandInServerCollection.Name)]
    public class LicenseHostTests
    {
        private static (int ExitCode, string Output) Run(params string[] args)
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LicenseHost.exe");
            using (var process = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" {string.Join(" ", args)}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            }))
            {
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, output);
            }
        }

        [Fact]
        public void HostPrintsWhatTheCallsReturnAndFailsOnAnException()
        {
            using (new OrionWorkFolder())
            {
                var init = Run("Prod_Paint", "init");
                Assert.Equal(0, init.ExitCode);
                Assert.Contains("ProductID: prod_paint", init.Output);
                Assert.Contains("Status: NotActivated", init.Output);

                var activate = Run("prod_paint", "activate", "CODE-1");
                Assert.Equal(1, activate.ExitCode);
                Assert.Contains("LicensingApiException", activate.Output);
                Assert.Contains("request.refused", activate.Output);
            }
        }
    }
}
