/*
 * Builds two locale policies and their tables in the global LocalizationSettings databases, then
 * drives a LocalizationService through string lookups, smart formatting, language and policy
 * changes, and asset loading, printing each result. Tables are stored under a policy prefix
 * ("EU_Menu", "GL_Icons"), but callers name only the bare table ("Menu"), so each lookup depends
 * on the service adding the current or fallback policy's prefix. The tables are added before any
 * lookup runs. The change handlers are attached before SetLanguage and SetLocalePolicy so that
 * their events print, and Dispose comes last.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using Mosaic.Localization.Runtime.Abstractions;
using Mosaic.Localization.Runtime.Core.Fields;
using Mosaic.Localization.Runtime.Core.SmartString;
using Mosaic.Localization.Runtime.ScriptableObjects;
using Mosaic.Localization.Runtime.Service;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

namespace Mosaic.Localization.Example
{
    /// <summary>
    /// Does the game's and the engine's part with the stand-ins in stubs/, then uses the library as a
    /// game's scripts would.
    /// </summary>
    public static class Program
    {
        public static async Task Main()
        {
            // The engine's part: locales, locale objects as the serializer fills them, a configuration.
            Locale en = new() { name = "en" }, fr = new() { name = "fr" }, de = new() { name = "de" };
            // Europe offers en, fr and de, with en as its default, and its tables carry the EU_
            // prefix.
            var europe = CreateLocaleObject("Europe", "EU_", new[] { en, fr, de }, en);
            // Global offers only en and de, so switching to it while fr is selected cannot keep fr
            // (step 4).
            var global = CreateLocaleObject("Global", "GL_", new[] { en, de }, en);
            // Europe is the default, so the service starts under it; Global is the fallback whose
            // GL_ tables are tried when an entry is absent under EU_.
            var configuration = new LocalizationConfiguration
            {
                Locales = new() { europe, global },
                DefaultLocale = europe,
                FallbackLocale = global
            };

            // Tables built in the editor: some entries only in the fallback's tables, one smart.
            var menu = LocalizationSettings.StringDatabase.AddTable("EU_Menu", en);
            // Every Menu entry except Title exists only in the en table.
            menu.AddEntry("Title", "Main menu");
            // Marked smart, so {0} and {1} are filled from the positional arguments in step 3.
            menu.AddEntry("Greeting", "Hello {0}, you have {1} new messages").IsSmart = true;
            // {player} is a named placeholder, filled from a SmartStringContext rather than from
            // positional arguments.
            menu.AddEntry("Welcome", "Welcome back, {player}!").IsSmart = true;
            menu.AddEntry("Play", "Play");
            // The French table holds only Title, which step 4 reads after switching to fr.
            LocalizationSettings.StringDatabase.AddTable("EU_Menu", fr).AddEntry("Title", "Menu principal");
            // Credits exists only under the GL_ prefix, so it is reached only through the fallback
            // policy.
            LocalizationSettings.StringDatabase.AddTable("GL_Menu", en).AddEntry("Credits", "Made by the Global team");
            // Coin sits only in the Global en asset table, so step 5 finds it through the
            // fallback.
            LocalizationSettings.AssetDatabase.AddTable("GL_Icons", en).AddEntry("Coin", new UnityEngine.Object { name = "coin_en" });

            // The constructor picks a policy and a language and writes the language to
            // LocalizationSettings.SelectedLocale, which step 1 prints.
            var service = new LocalizationService(configuration);
            var strings = service.StringLocalizer;
            var assets = service.AssetLocalizer;
            // Language events fire before policy events when a policy change forces a new
            // language, as in step 4.
            service.OnLanguageChanged += () => Console.WriteLine($"  event: language changed to {service.Language.name}");
            service.OnLocalePolicyChanged += () => Console.WriteLine($"  event: policy changed to {service.LocalePolicy.Name}");

            Console.WriteLine($"1. start: policy {service.LocalePolicy.Name}, language {service.Language.name}, selected {LocalizationSettings.SelectedLocale.name}");

            var field = new LocalizationEntryField { Type = LocalizationEntryField.EntryType.String, Table = "Menu", Key = "Play" };
            // Found in EU_Menu for en, so this prints "Main menu".
            Console.WriteLine($"2. policy prefix: {strings.Localize(new LocalizationEntry("Menu", "Title"))}");
            Console.WriteLine($"   fallback prefix: {strings.Localize(new LocalizationEntry("Menu", "Credits"))}");
            Console.WriteLine($"   entry field: {strings.Localize(field.GetEntry())}");
            // Quit is in no table, so a marker of the form "#-Menu/Quit" is printed instead of
            // text.
            Console.WriteLine($"   missing: {strings.Localize(new LocalizationEntry("Menu", "Quit"))}");

            // With "Ana" and "3", this prints "Hello Ana, you have 3 new messages".
            Console.WriteLine($"3. smart, positional: {strings.Localize(new LocalizationEntry("Menu", "Greeting"), "Ana", "3")}");
            var context = new SmartStringContext().Set("player", "Ana");
            Console.WriteLine($"   smart, named: {strings.Localize(new LocalizationEntry("Menu", "Welcome"), context)}");

            Console.WriteLine("4. SetLanguage(fr):");
            // Europe offers fr, so the language changes and the event handler prints.
            service.SetLanguage(fr);
            Console.WriteLine($"   language {service.Language.name}: {strings.Localize(new LocalizationEntry("Menu", "Title"))}");
            Console.WriteLine("   SetLocalePolicy(Global), which lacks fr:");
            // Global lacks fr, so the service first switches to Global's default language (en) and
            // then changes the policy, printing both events in that order.
            service.SetLocalePolicy(global.LocalePolicy);
            Console.WriteLine($"   policy {service.LocalePolicy.Name}, language {service.Language.name}");

            var coin = new LocalizationEntry("Icons", "Coin");
            Console.WriteLine($"5. LocalizeAsync: {(await assets.LocalizeAsync<UnityEngine.Object>(coin))?.name}");
            // Gem is in no table, so its load fails with a warning.
            await assets.LoadAsync(new[] { coin, new LocalizationEntry("Icons", "Gem") });
            // Localize is synchronous and returns only what a load has already cached, so it works
            // here only because of the LoadAsync above.
            Console.WriteLine($"   after LoadAsync, Localize: {assets.Localize<UnityEngine.Object>(coin)?.name}");
            assets.Release(coin);
            // After Release, the cached handle is gone, so this prints "null".
            Console.WriteLine($"   after Release, Localize: {assets.Localize<UnityEngine.Object>(coin)?.name ?? "null"}");
            // LocalizeAsync loads the asset again rather than reading the cache.
            Console.WriteLine($"   LocalizeAsync again: {(await assets.LocalizeAsync<UnityEngine.Object>(coin))?.name}");
            service.Dispose();
            Console.WriteLine("   disposed");
        }

        /// <summary>
        /// Sets the private serialized policy as Unity's serializer would.
        /// </summary>
        private static LocaleObject CreateLocaleObject(string name, string prefix, Locale[] languages, Locale defaultLanguage)
        {
            var localeObject = new LocaleObject { name = name };
            var policy = new LocalePolicy { Name = name, TablePrefix = prefix, Languages = languages, DefaultLanguage = defaultLanguage };
            // The field name must match exactly; otherwise GetField returns null and SetValue
            // throws a NullReferenceException.
            typeof(LocaleObject).GetField("localePolicy", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(localeObject, policy);
            return localeObject;
        }
    }
}
