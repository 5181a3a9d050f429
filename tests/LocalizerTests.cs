/*
 * Checks the string and asset localizers of a service built from Game's tables. The tests cover
 * lookup by policy prefix, then fallback, then the "#-Table/Key" marker; smart formatting; async
 * loads that retry after a miss; and the cached handles that Localize reads, Release drops and
 * Dispose clears. xUnit creates a new instance for each test, so each test gets its own Game
 * through the field initializer.
 */
using System.Threading.Tasks;
using Mosaic.Localization.Runtime.Abstractions;
using Mosaic.Localization.Runtime.Core.SmartString;
using UnityEngine.Localization.Settings;
using Xunit;
using Object = UnityEngine.Object;

namespace Mosaic.Localization.Runtime.Tests
{
    public class LocalizerTests
    {
        /// <summary>
        /// Entries hold only a table and a key, so sharing them statically across tests keeps no
        /// per-test state.
        /// </summary>
        private static readonly LocalizationEntry Flag = new("Icons", "Flag"), Coin = new("Icons", "Coin"), Gem = new("Icons", "Gem");
        private readonly Game _game = new();

        [Fact]
        public void StringComesFromThePolicyPrefixThenTheFallbackElseTheMarker()
        {
            var strings = _game.Start().StringLocalizer;
            Assert.Equal("Main menu", strings.Localize(new LocalizationEntry("Menu", "Title")));
            Assert.Equal("Credits", strings.Localize(new LocalizationEntry("Menu", "Credits")));
            // Quit is in no table under either prefix, so the result is the marker built from
            // table and key.
            Assert.Equal("#-Menu/Quit", strings.Localize(new LocalizationEntry("Menu", "Quit")));
        }

        [Fact]
        public void SmartStringTakesPositionalArgsAndANamedContextAndAPlainOneIgnoresArgs()
        {
            var strings = _game.Start().StringLocalizer;
            Assert.Equal("Hello Ana, 3 messages", strings.Localize(new LocalizationEntry("Menu", "Greeting"), "Ana", "3"));
            Assert.Equal("Welcome back, Ana!", strings.Localize(new LocalizationEntry("Menu", "Welcome"), new SmartStringContext().Set("player", "Ana")));
            // Raw is not smart, so the argument is ignored and the text is returned unchanged.
            Assert.Equal("Raw {0}", strings.Localize(new LocalizationEntry("Menu", "Raw"), "Ana"));
        }

        [Fact]
        public async Task LocalizeAsyncTriesThePolicyPrefixThenTheFallback()
        {
            var assets = _game.Start().AssetLocalizer;
            Assert.Same(_game.EuropeFlag, await assets.LocalizeAsync<Object>(Flag));
            Assert.Same(_game.Coin, await assets.LocalizeAsync<Object>(Coin));
            Assert.Null(await assets.LocalizeAsync<Object>(Gem));

            // A missing asset or table is looked up again on the next call.
            var gem = new Object();
            // The handle returned by GetTableAsync is already complete, so Result is the live
            // table, and adding Gem to it lets the next call find the asset; an earlier miss is
            // therefore not cached.
            LocalizationSettings.AssetDatabase.GetTableAsync("GL_Icons", _game.En).Result.AddEntry("Gem", gem);
            Assert.Same(gem, await assets.LocalizeAsync<Object>(Gem));
            var global = _game.Global.LocalePolicy;
            // Global offers de, but no GL_Icons table exists for de yet, so the load finds
            // nothing.
            Assert.Null(await assets.LocalizeAsync<Object>(Flag, _game.De, global));
            LocalizationSettings.AssetDatabase.AddTable("GL_Icons", _game.De).AddEntry("Flag", gem);
            Assert.Same(gem, await assets.LocalizeAsync<Object>(Flag, _game.De, global));
        }

        [Fact]
        public async Task LocalizeReturnsOnlyWhatLoadAsyncLoaded()
        {
            var assets = _game.Start().AssetLocalizer;
            // Nothing has been loaded yet, and Localize never loads on its own.
            Assert.Null(assets.Localize<Object>(Flag));

            await assets.LoadAsync(new[] { Flag, Coin, Gem });
            Assert.Same(_game.EuropeFlag, assets.Localize<Object>(Flag));
            Assert.Same(_game.Coin, assets.Localize<Object>(Coin));
            // Gem failed to load, so no handle was cached for it.
            Assert.Null(assets.Localize<Object>(Gem));
        }

        [Fact]
        public async Task ReleasedAssetIsGoneUntilLoadedAgain()
        {
            var assets = _game.Start().AssetLocalizer;
            await assets.LoadAsync(Flag);

            assets.Release(Flag);
            Assert.Null(assets.Localize<Object>(Flag));
            // LocalizeAsync reloads the asset and caches it again, which is why the following
            // synchronous Localize returns it.
            Assert.Same(_game.EuropeFlag, await assets.LocalizeAsync<Object>(Flag));
            Assert.Same(_game.EuropeFlag, assets.Localize<Object>(Flag));
        }

        [Fact]
        public async Task ReleaseAllForLocaleKeepsOtherLocalesAndDisposeReleasesAllAndDropsListeners()
        {
            var service = _game.Start();
            var assets = service.AssetLocalizer;
            var europe = _game.Europe.LocalePolicy;
            await assets.LoadAsync(Flag);
            await assets.LoadAsync(Flag, _game.Fr, europe);

            // Only the handles of en under Europe go: the one loaded under the fallback stays.
            assets.ReleaseAllForLocale();
            // GlobalFlag comes back, so a handle for Flag under the fallback policy was cached by
            // LoadAsync and outlives the release.
            Assert.Same(_game.GlobalFlag, assets.Localize<Object>(Flag));
            Assert.Same(_game.FrenchFlag, assets.Localize<Object>(Flag, _game.Fr, europe));

            var fired = 0;
            service.OnLanguageChanged += () => fired++;
            service.Dispose();
            // Dispose released handles for every locale, including fr under Europe.
            Assert.Null(assets.Localize<Object>(Flag, _game.Fr, europe));
            service.SetLanguage(_game.Fr);
            // Dispose removed the handler, so the language change raises nothing visible here.
            Assert.Equal(0, fired);
        }
    }
}
