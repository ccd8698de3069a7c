using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Solvera.Licensing.Client;
using Solvera.Licensing.Client.Api;
using Solvera.Licensing.Client.Exceptions;
using Solvera.Licensing.Client.Options;
using Solvera.Licensing.Client.Persistence.Storage;
using Xunit;

namespace Security.Tests
{
    [Collection(StandInServerCollection.Name)]
    public class ActivationTests
    {
        internal static Action<ActivationOptionsBuilder> Options(IActivationStorage storage, string url = StandInServer.Url) =>
            opt => opt.WithTenant("tenant_test")
                .WithProduct("prod_test")
                .WithRandomSeatId()
                .WithOnlineActivationSupport(online => online.UseLicensingApi(new Uri(url)).UseHttpClientFactory(() => new HttpClient()))
                .UseStorage(storage);

        [Fact]
        public async Task OnlineActivationIsRefusedByTheServerAndItsNonceIsKept()
        {
            using (var folder = new TempFolder())
            {
                var file = Path.Combine(folder.Path, "activation.json");
                var transitions = 0;
                var activation = new Activation(opt => Options(new PlainTextFileActivationStorage(file))(opt.UseStateTransitionCallback((old, _) =>
                {
                    transitions++;
                    return Task.CompletedTask;
                })));
                await activation.Initialize();
                Assert.Equal(ActivationState.NotActivated, activation.State);
                Assert.Equal(1, transitions);
                Assert.Equal("prod_test", activation.Info.ProductId);
                Assert.Null(activation.Info.Entitlement);

                var error = await Assert.ThrowsAsync<LicensingApiException<ApiError>>(() => activation.ActivateWithCode("CODE-1"));
                Assert.Equal(403, error.StatusCode);
                Assert.Equal("request.refused", error.Result.ErrorCode);
                Assert.Contains("prod_test", error.Result.Message);
                Assert.Equal(ActivationState.NotActivated, activation.State);

                var persisted = await new PlainTextFileActivationStorage(file).Load();
                Assert.False(string.IsNullOrEmpty(persisted.ApiNonce));
                Assert.Null(persisted.ActivationState);
            }
        }

        [Fact]
        public async Task OperationsThatNeedASeatAreRefusedUntilActivated()
        {
            var activation = new Activation(Options(new InMemoryActivationStorage()));
            await Assert.ThrowsAsync<IllegalActivationOperationException>(() => activation.ActivateWithCode("CODE-1"));
            await activation.Initialize();

            await Assert.ThrowsAsync<IllegalActivationOperationException>(() => activation.Initialize());
            await Assert.ThrowsAsync<IllegalActivationOperationException>(() => activation.Deactivate());
            await Assert.ThrowsAsync<IllegalActivationOperationException>(() => activation.DeactivateOffline());
            await Assert.ThrowsAsync<IllegalActivationOperationException>(() => activation.RefreshLease());
            await Assert.ThrowsAsync<IllegalActivationOperationException>(() => activation.RefreshLeaseOffline("token"));
            await Assert.ThrowsAsync<IllegalActivationOperationException>(() => activation.PullRemoteState());
            await Assert.ThrowsAsync<IllegalActivationOperationException>(() => activation.GetActivationEntitlement());
            await Assert.ThrowsAsync<IllegalActivationOperationException>(() => activation.Features.Checkout("pool", 1));
            Assert.Empty(activation.Features);
            Assert.Equal(ActivationState.NotActivated, activation.State);
        }

        [Fact]
        public async Task OfflineRequestNeedsTheTenantKey()
        {
            var activation = new Activation(Options(new InMemoryActivationStorage()));
            await activation.Initialize();

            var error = await Assert.ThrowsAsync<ActivationException>(() => activation.GenerateOfflineActivationRequestToken("CODE-1"));
            Assert.Contains("WithOfflineActivationSupport", error.Message);
        }

        [Fact]
        public async Task UnreachableServerFailsTheCallAndLeavesTheState()
        {
            var activation = new Activation(Options(new InMemoryActivationStorage(), "http://localhost:1/"));
            await activation.Initialize();

            await Assert.ThrowsAsync<HttpRequestException>(() => activation.ActivateWithCode("CODE-1"));
            Assert.Equal(ActivationState.NotActivated, activation.State);
        }

        [Fact]
        public async Task ActivationsSetCreatesReloadsAndRemovesActivations()
        {
            using (var folder = new TempFolder())
            {
                Action<ActivationsSetOptionsBuilder> options = opt => opt.WithTenant("tenant_test")
                    .WithRandomSeatId()
                    .WithOnlineActivationSupport(online => online.UseLicensingApi(new Uri(StandInServer.Url)).UseHttpClientFactory(() => new HttpClient()))
                    .UseStorage(new PlainTextFileActivationsSetStorage(folder.Path));

                var set = new ActivationsSet(options);
                await set.Initialize();
                Assert.Empty(set);
                var first = await set.CreateActivation("prod_one");
                await set.CreateActivation("prod_two");
                Assert.Equal(ActivationState.NotActivated, first.State);

                var reloaded = new ActivationsSet(options);
                await reloaded.Initialize();
                Assert.Equal(new[] { "prod_one", "prod_two" }, reloaded.Select(a => a.Info.ProductId).OrderBy(p => p));
                Assert.All(reloaded, a => Assert.Equal(ActivationState.NotActivated, a.State));

                await Assert.ThrowsAsync<IllegalActivationsSetOperationException>(() => reloaded.RemoveActivation(first));
                await reloaded.RemoveActivation(reloaded.Single(a => a.Info.ProductId == "prod_one"));
                Assert.Single(reloaded);

                var afterRemove = new ActivationsSet(options);
                await afterRemove.Initialize();
                Assert.Equal("prod_two", afterRemove.Single().Info.ProductId);
            }
        }
    }
}
