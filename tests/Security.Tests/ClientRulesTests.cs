using System;
using System.IO;
using System.Threading.Tasks;
using Solvera.Licensing.Client;
using Solvera.Licensing.Client.Api;
using Solvera.Licensing.Client.Options;
using Solvera.Licensing.Client.Persistence;
using Solvera.Licensing.Client.Persistence.Models;
using Solvera.Licensing.Client.Persistence.Storage;
using Solvera.Licensing.Client.Services;
using Solvera.Licensing.Client.States;
using Solvera.Licensing.Client.Utils;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The rules the client's states rest on, driven with plain data objects.
    /// </summary>
    public class ClientRulesTests
    {
        private static readonly DateTimeOffset Now = new DateTimeOffset(2026, 6, 1, 12, 0, 0, TimeSpan.Zero);

        private sealed class FixedClock : IDateTimeProvider
        {
            public DateTimeOffset UtcNow { get; set; } = Now;
        }

        [Theory]
        [InlineData(null, 1, 5, EntitlementStatus.Active)]
        [InlineData(EntitlementStatus.Active, -1, 5, EntitlementStatus.GracePeriod)]
        [InlineData(EntitlementStatus.GracePeriod, -5, -1, EntitlementStatus.Expired)]
        [InlineData(null, 0, 0, EntitlementStatus.Expired)]
        [InlineData(EntitlementStatus.Disabled, 10, 20, EntitlementStatus.Disabled)]
        public void EntitlementStatusIsWorkedOutFromTheDatesUnlessFinal(EntitlementStatus? stored, int expiryDays, int graceDays, EntitlementStatus expected)
        {
            var state = new ActivationStateData
            {
                EntitlementStatus = stored,
                EntitlementExpiryDate = Now.AddDays(expiryDays),
                EntitlementGracePeriodExpiry = Now.AddDays(graceDays)
            };

            Assert.Equal(expected, state.GetCurrentEntitlementStatus(Now));
        }

        [Fact]
        public void MissingDatesCountAsExpired()
        {
            Assert.Equal(EntitlementStatus.Expired, new ActivationStateData().GetCurrentEntitlementStatus(Now));
        }

        [Fact]
        public async Task ResolverPicksTheStateFromTheData()
        {
            var clock = new FixedClock();
            var storage = new InMemoryActivationStorage();
            var persistence = new Persistence(storage, clock);
            await persistence.Initialize();
            var options = new ActivationOptions("tenant_test", "prod_test", () => "seat", storage,
                new OnlineActivationOptions(new Uri(StandInServer.Url), () => null));
            var current = new UninitializedState(null, options, persistence, clock, null, _ => { });
            var resolver = new ActivationStateResolver(clock);

            Assert.IsType<NotActivatedState>(resolver.ResolveNewActivationState(null, current));
            Assert.IsType<NotActivatedState>(resolver.ResolveNewActivationState(new ActivationStateData { EntitlementExpiryDate = Now.AddDays(1) }, current));

            var lapsedEntitlement = new ActivationStateData { Activated = Now.AddDays(-30), EntitlementExpiryDate = Now.AddDays(-1), LeaseExpiry = Now.AddDays(1) };
            Assert.IsType<EntitlementNotActiveState>(resolver.ResolveNewActivationState(lapsedEntitlement, current));

            var lapsedLease = new ActivationStateData { Activated = Now.AddDays(-30), EntitlementExpiryDate = Now.AddDays(1), LeaseExpiry = Now };
            Assert.IsType<LeaseExpiredState>(resolver.ResolveNewActivationState(lapsedLease, current));

            var inGrace = new ActivationStateData { Activated = Now.AddDays(-30), EntitlementExpiryDate = Now.AddDays(-1), EntitlementGracePeriodExpiry = Now.AddDays(1), LeaseExpiry = Now.AddMinutes(-1) };
            Assert.IsType<LeaseExpiredState>(resolver.ResolveNewActivationState(inGrace, current));
        }

        [Fact]
        public async Task ReloadTakesOnlyWhatAnotherWriterSaved()
        {
            using (var folder = new TempFolder())
            {
                var file = Path.Combine(folder.Path, "shared.json");
                var clock = new FixedClock();
                var reader = new Persistence(new PlainTextFileActivationStorage(file), clock);
                var writer = new Persistence(new PlainTextFileActivationStorage(file), clock);
                await reader.Initialize();
                await writer.Initialize();

                Assert.False(await reader.Reload());

                clock.UtcNow = Now.AddSeconds(1);
                await writer.SetApiNonce("nonce-1");
                Assert.True(await reader.Reload());
                Assert.Equal("nonce-1", reader.ApiNonce);
                Assert.False(await reader.Reload());

                await writer.Clear();
                Assert.True(await reader.Reload());
                Assert.Null(reader.ApiNonce);
            }
        }

        [Fact]
        public void PersistenceRefusesUseBeforeInitialize()
        {
            var persistence = new Persistence(new InMemoryActivationStorage(), new FixedClock());
            Assert.Throws<InvalidOperationException>(() => persistence.State);
            Assert.NotNull(persistence.LocalStorageId);
        }

        [Fact]
        public async Task FileStorageRoundTripsAndClears()
        {
            using (var folder = new TempFolder())
            {
                var file = Path.Combine(folder.Path, "nested", "activation.json");
                var storage = new PlainTextFileActivationStorage(file);
                Assert.True((await storage.Load()).IsEmpty());

                await storage.Save(new PersistentData
                {
                    ApiNonce = "n",
                    ActivationState = new ActivationStateData { Mode = ActivationMode.Offline, EntitlementStatus = EntitlementStatus.GracePeriod }
                });
                Assert.Contains("\"gracePeriod\"", File.ReadAllText(file));
                var loaded = await new PlainTextFileActivationStorage(file).Load();
                Assert.Equal(ActivationMode.Offline, loaded.ActivationState.Mode);
                Assert.Equal(EntitlementStatus.GracePeriod, loaded.ActivationState.EntitlementStatus);

                await storage.Clear();
                Assert.True(File.Exists(file));
                Assert.True((await storage.Load()).IsEmpty());

                Assert.Throws<ArgumentException>(() => new PlainTextFileActivationStorage(Path.Combine(file, "under-a-file")));
            }
        }

        [Fact]
        public void FeatureUpdateAddsToAStateWithoutFeatures()
        {
            var state = new ActivationStateData();
            state.UpdateActivationStateFromFeatureState(new FeatureStateData { Key = "seats", Active = 1, Total = 5 });
            state.UpdateActivationStateFromFeatureState(new FeatureStateData { Key = "seats", Active = 2, Total = 5 });

            var feature = Assert.Single(state.Features);
            Assert.Equal(2L, feature.Active);
        }

        [Fact]
        public async Task InMemoryStorageHandsOutCopies()
        {
            var storage = new InMemoryActivationStorage();
            var data = new PersistentData { ApiNonce = "first" };
            await storage.Save(data);
            data.ApiNonce = "changed";

            var loaded = await storage.Load();
            Assert.Equal("first", loaded.ApiNonce);
            loaded.ApiNonce = "changed again";
            Assert.Equal("first", (await storage.Load()).ApiNonce);

            await storage.Clear();
            Assert.True((await storage.Load()).IsEmpty());
        }

        [Fact]
        public async Task SetStorageRejectsUnknownOrBrokenEntries()
        {
            using (var folder = new TempFolder())
            {
                var storage = new PlainTextFileActivationsSetStorage(folder.Path);
                await Assert.ThrowsAsync<ArgumentException>(() => storage.Delete(Path.Combine(folder.Path, "missing.json")));

                Directory.CreateDirectory(Path.Combine(folder.Path, "no-config"));
                await Assert.ThrowsAsync<InvalidOperationException>(() => storage.GetAll());
            }
        }
    }
}
