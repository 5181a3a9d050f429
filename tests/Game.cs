/*
 * Builds fresh locales, two LocaleObjects whose private policy is set through reflection, a
 * configuration, and string and asset tables. Each test creates its own Game and calls Start to
 * get a new LocalizationService over that configuration. The tables live in the static
 * LocalizationSettings databases, keyed by table name and Locale object. Each Game makes new
 * Locale instances, so tables added by one test are not reached through another test's locales.
 */
using System.Reflection;
using Mosaic.Localization.Runtime.Abstractions;
using Mosaic.Localization.Runtime.ScriptableObjects;
using Mosaic.Localization.Runtime.Service;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using Xunit;

// LocalizationSettings is global, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Mosaic.Localization.Runtime.Tests
{
    /// <summary>
    /// The game's part, as the example does it: locales, two policies, a configuration and tables.
    /// Europe (EU_, en and fr) is the default; Global (GL_, en and de) is the fallback.
    /// </summary>
    internal sealed class Game
    {
        public readonly Locale En = new() { name = "en" }, Fr = new() { name = "fr" }, De = new() { name = "de" };
        public readonly LocaleObject Europe, Global;
        public readonly LocalizationConfiguration Configuration;
        /// <summary>
        /// The tests compare these with Assert.Same, so they only need to be distinct objects.
        /// </summary>
        public readonly UnityEngine.Object EuropeFlag = new(), GlobalFlag = new(), Coin = new(), FrenchFlag = new();

        public Game()
        {
            Europe = CreateLocaleObject("Europe", "EU_", new[] { En, Fr }, En);
            Global = CreateLocaleObject("Global", "GL_", new[] { En, De }, En);
            Configuration = new LocalizationConfiguration { Locales = new() { Europe, Global }, DefaultLocale = Europe, FallbackLocale = Global };

            var menu = LocalizationSettings.StringDatabase.AddTable("EU_Menu", En);
            menu.AddEntry("Title", "Main menu");
            // Not marked smart, so "{0}" stays as written even when arguments are passed.
            menu.AddEntry("Raw", "Raw {0}");
            menu.AddEntry("Greeting", "Hello {0}, {1} messages").IsSmart = true;
            menu.AddEntry("Welcome", "Welcome back, {player}!").IsSmart = true;
            var globalMenu = LocalizationSettings.StringDatabase.AddTable("GL_Menu", En);
            // Title also exists here, and the tests expect the EU_ value, which shows that the
            // policy prefix wins over the fallback.
            globalMenu.AddEntry("Title", "Global menu");
            globalMenu.AddEntry("Credits", "Credits");

            LocalizationSettings.AssetDatabase.AddTable("EU_Icons", En).AddEntry("Flag", EuropeFlag);
            // The French flag exists only under Europe for fr, which lets tests load Flag for a
            // second locale.
            LocalizationSettings.AssetDatabase.AddTable("EU_Icons", Fr).AddEntry("Flag", FrenchFlag);
            var globalIcons = LocalizationSettings.AssetDatabase.AddTable("GL_Icons", En);
            globalIcons.AddEntry("Flag", GlobalFlag);
            // Coin exists only in Global, so Europe lookups reach it through the fallback.
            globalIcons.AddEntry("Coin", Coin);
        }

        /// <summary>
        /// Each call builds a new service over the same configuration.
        /// </summary>
        public LocalizationService Start() => new(Configuration);

        private static LocaleObject CreateLocaleObject(string name, string prefix, Locale[] languages, Locale defaultLanguage)
        {
            var localeObject = new LocaleObject { name = name };
            var policy = new LocalePolicy { Name = name, TablePrefix = prefix, Languages = languages, DefaultLanguage = defaultLanguage };
            typeof(LocaleObject).GetField("localePolicy", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(localeObject, policy);
            return localeObject;
        }
    }
}
