/*
 * Tests rules that the localizers build on. LocalePolicy equality depends on Name alone.
 * LocalizationEntry equality ignores the prefix, while ResolvedTable joins prefix and table. The
 * handle registry shares one in-flight load and does not keep a load whose loader threw.
 * WithCancellation ends a wait on cancellation but passes a failed task's own exception through.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Mosaic.Localization.Runtime.Abstractions;
using Mosaic.Localization.Runtime.Core.Localizers;
using Mosaic.Localization.Runtime.Extensions;
using UnityEngine.ResourceManagement.AsyncOperations;
using Xunit;

namespace Mosaic.Localization.Runtime.Tests
{
    public class RuleTests
    {
        [Fact]
        public void LocalePolicyIsEqualByNameAlone()
        {
            var europe = new LocalePolicy { Name = "Europe", TablePrefix = "EU_" };
            var other = new LocalePolicy { Name = "Europe", TablePrefix = "XX_" };
            // The prefixes differ ("EU_" vs "XX_"), yet the two policies compare equal.
            Assert.True(europe == other);
            Assert.Equal(europe.GetHashCode(), other.GetHashCode());
            Assert.True(europe != new LocalePolicy { Name = "Global", TablePrefix = "EU_" });
        }

        [Fact]
        public void LocalizationEntryIsEqualWhateverItsPrefixAndResolvesPrefixPlusTable()
        {
            var entry = new LocalizationEntry("Menu", "Title");
            var prefixed = entry.WithPrefix("EU_");
            // Because a prefixed entry equals the bare one and hashes the same, both act as the
            // same key in hashed collections.
            Assert.Equal(entry, prefixed);
            Assert.Equal(entry.GetHashCode(), prefixed.GetHashCode());
            Assert.NotEqual(entry, new LocalizationEntry("Menu", "Quit"));
            Assert.Equal("Menu", entry.ResolvedTable);
            // ResolvedTable is prefix plus table: "EU_" + "Menu" gives "EU_Menu".
            Assert.Equal("EU_Menu", prefixed.ResolvedTable);
        }

        [Fact]
        public async Task RegistrySharesAnInFlightLoadAndRetriesAfterALoaderThatThrows()
        {
            var registry = new LocalizationAssetHandleRegistry();
            var entry = new LocalizationEntry("Icons", "Flag");
            var policy = new LocalePolicy { Name = "Europe" };
            // The load stays pending until SetResult, so the second GetOrCreate runs while the
            // first is still in flight.
            var pending = new TaskCompletionSource<AsyncOperationHandle>();
            var calls = 0;

            var first = registry.GetOrCreate(entry, null, policy, () => { calls++; return pending.Task; });
            var second = registry.GetOrCreate(entry, null, policy, () => { calls++; return pending.Task; });
            // The second call gets the same task, and its loader is never invoked.
            Assert.Same(first, second);
            pending.SetResult(default);
            await first;
            Assert.Equal(1, calls);

            var failed = new LocalizationEntry("Icons", "Coin");
            // The loader throws, yet awaiting the task completes without an exception, and nothing
            // is stored for the entry.
            await registry.GetOrCreate(failed, null, policy, () => { calls++; throw new InvalidOperationException(); });
            Assert.False(registry.TryGet(failed, null, policy, out _));
            await registry.GetOrCreate(failed, null, policy, () => { calls++; return Task.FromResult(default(AsyncOperationHandle)); });
            Assert.True(registry.TryGet(failed, null, policy, out _));
            // Three calls: the shared load, the throwing loader and the retry.
            Assert.Equal(3, calls);
        }

        [Fact]
        public async Task WithCancellationStopsTheWaitAndPassesOnTheTasksOwnException()
        {
            using var cts = new CancellationTokenSource();
            // This task never completes, so only the token can end the wait.
            var running = new TaskCompletionSource<bool>().Task.WithCancellation(cts.Token);
            cts.Cancel();
            await Assert.ThrowsAsync<OperationCanceledException>(() => running);

            var failing = Task.FromException(new InvalidOperationException());
            // The token is already canceled, yet the task's own InvalidOperationException is what
            // surfaces.
            await Assert.ThrowsAsync<InvalidOperationException>(() => failing.WithCancellation(cts.Token));
        }
    }
}
