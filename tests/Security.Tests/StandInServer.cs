using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    /// <summary>
    /// Runs the licensing server stand-in from stubs/ on its own port for the tests that reach it.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        public const string Url = "http://localhost:18765/";
        private readonly Process _process;

        public StandInServer()
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LicensingServer.exe");
            _process = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" {Url}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // The first line is written once the listener has started.
            if (_process.StandardOutput.ReadLine() == null)
            {
                throw new InvalidOperationException("The licensing server stand-in did not start on " + Url);
            }
            _process.StandardOutput.ReadToEndAsync();
        }

        public void Dispose()
        {
            _process.Kill();
            _process.Dispose();
        }
    }

    [CollectionDefinition(Name)]
    public sealed class StandInServerCollection : ICollectionFixture<StandInServer>
    {
        public const string Name = "licensing server stand-in";
    }

    /// <summary>
    /// A fresh folder per test, removed afterwards.
    /// </summary>
    public sealed class TempFolder : IDisposable
    {
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "security-tests-" + Guid.NewGuid().ToString("N"));

        public TempFolder()
        {
            Directory.CreateDirectory(Path);
        }

        public void Dispose()
        {
            Directory.Delete(Path, true);
        }
    }
}
