/*
 * Tests how LocalizationService chooses a policy and a language when it is built and when
 * SetLanguage or SetLocalePolicy is called. Each test also checks that the chosen language is
 * written to LocalizationSettings.SelectedLocale.
 */
using System.Collections.Generic;
using Mosaic.Localization.Runtime.Abstractions;
using Mosaic.Localization.Runtime.Service;
using UnityEngine.Localization.Settings;
using Xunit;

namespace Mosaic.Localization.Runtime.Tests
{
    public class ServiceTests
    {
        private readonly Game _game = new();

        [Fact]
        public void StartTakesTheDefaultPolicyAndALanguageItOffers()
        {
            var service = _game.Start();
            Assert.Equal("Europe", service.LocalePolicy.Name);
            // Europe's default language is en.
            Assert.Same(_game.En, service.Language);

            service = new LocalizationService(_game.Configuration, _game.Fr);
            Assert.Same(_game.Fr, service.Language);
            Assert.Same(_game.Fr, LocalizationSettings.SelectedLocale);

            service = new LocalizationService(_game.Configuration, _game.De);
            // Europe does not offer de, so the service uses Europe's default, en.
            Assert.Same(_game.En, service.Language);
            Assert.Same(_game.En, LocalizationSettings.SelectedLocale);

            // A policy that the configuration does not list gives way to the default locale's.
            service = new LocalizationService(_game.Configuration, new LocalePolicy { Name = "Mars" }, _game.Fr);
            Assert.Equal("Europe", service.LocalePolicy.Name);
            // Fr is kept because the Europe policy it fell back to offers it.
            Assert.Same(_game.Fr, service.Language);
        }

        [Fact]
        public void SetLanguageChangesItOnceAndIgnoresNullOrTheSame()
        {
            var service = _game.Start();
            var fired = 0;
            service.OnLanguageChanged += () => fired++;

            service.SetLanguage(_game.Fr);
            // Setting the same language again and passing null both leave the language as it is,
            // so the handler fires only once.
            service.SetLanguage(_game.Fr);
            service.SetLanguage(null);

            Assert.Same(_game.Fr, service.Language);
            Assert.Same(_game.Fr, LocalizationSettings.SelectedLocale);
            Assert.Equal(1, fired);
        }

        [Fact]
        public void SetLocalePolicySwitchesToItsDefaultLanguageFirstAndIgnoresAnUnregisteredOne()
        {
            var service = _game.Start();
            service.SetLanguage(_game.Fr);
            var events = new List<string>();
            service.OnLanguageChanged += () => events.Add("language");
            service.OnLocalePolicyChanged += () => events.Add("policy");

            // Global does not offer fr, so the language changes to Global's default first, and the
            // language event comes before the policy event.
            service.SetLocalePolicy(_game.Global.LocalePolicy);
            Assert.Equal(new[] { "language", "policy" }, events);
            Assert.Same(_game.En, service.Language);
            Assert.Same(_game.En, LocalizationSettings.SelectedLocale);

            // Mars is not in the configuration, so the call leaves Global in place.
            service.SetLocalePolicy(new LocalePolicy { Name = "Mars", TablePrefix = "MA_" });
            Assert.Equal("Global", service.LocalePolicy.Name);
        }
    }
}
