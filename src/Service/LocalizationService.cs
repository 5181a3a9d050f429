/*
 * Tracks the active locale policy and language, mirrors the language into Unity's
 * LocalizationSettings.SelectedLocale, and raises change events. Each constructor builds the
 * string and asset localizers, then Initialize sets the policy before the language, because a
 * language is checked against the current policy's Languages. A policy must be registered in the
 * configuration's Locales. A language outside the policy becomes the policy's DefaultLanguage.
 * Dispose releases assets held by the asset localizer and drops event subscribers.
 */
using System;
using System.Linq;
using Mosaic.Localization.Runtime.Abstractions;
using Mosaic.Localization.Runtime.Core.Localizers;
using Mosaic.Localization.Runtime.Core.Localizers.Abstractions;
using Mosaic.Localization.Runtime.Service.Abstractions;
using Mosaic.Localization.Runtime.ScriptableObjects;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

namespace Mosaic.Localization.Runtime.Service
{
    public class LocalizationService : ILocalizationService
    {
        public LocalizationService(LocalizationConfiguration configuration)
        {
            Configuration   = configuration;
            // The localizers receive this service before Initialize runs, so while they are being
            // built it has no policy or language yet.
            StringLocalizer = new StringLocalizer(configuration, this);
            AssetLocalizer  = new AssetLocalizer(configuration, this);
            var policy      = configuration.DefaultLocale.LocalePolicy;
            var language    = policy.DefaultLanguage;
            Initialize(policy, language);
        }

        public LocalizationService(LocalizationConfiguration configuration, Locale language)
        {
            Configuration   = configuration;
            StringLocalizer = new StringLocalizer(configuration, this);
            AssetLocalizer  = new AssetLocalizer(configuration, this);
            var policy      = configuration.DefaultLocale.LocalePolicy;
            Initialize(policy, language);
        }

        public LocalizationService(LocalizationConfiguration configuration, LocalePolicy localePolicy, Locale language)
        {
            Configuration   = configuration;
            StringLocalizer = new StringLocalizer(configuration, this);
            AssetLocalizer  = new AssetLocalizer(configuration, this);
            Initialize(localePolicy, language);
        }

        public LocalePolicy LocalePolicy { get; private set; }
        public Locale Language { get; private set; }

        public IStringLocalizer StringLocalizer { get; }
        public IAssetLocalizer AssetLocalizer { get; }

        public LocalizationConfiguration Configuration { get; }

        public event Action OnLanguageChanged;
        public event Action OnLocalePolicyChanged;

        private void Initialize(LocalePolicy policy, Locale language)
        {
            SetLocalePolicyInternal(policy);
            SetLanguageInternal(language);
            // Initialize raises neither event.
            LocalizationSettings.SelectedLocale = Language;
        }

        public void SetLanguage(Locale locale)
        {
            // A null or unchanged locale does nothing. An unsupported locale still passes this
            // check. With languages {en, fr}, default en and current en, SetLanguage(de) keeps en
            // but reassigns SelectedLocale and raises OnLanguageChanged.
            if (locale == null || locale == Language)
                return;

            SetLanguageInternal(locale);
            LocalizationSettings.SelectedLocale = Language;
            OnLanguageChanged?.Invoke();
        }

        public void SetLocalePolicy(LocalePolicy policy)
        {
            if (policy == LocalePolicy)
                return;

            SetLocalePolicyInternal(policy);
            // A rejected policy leaves the current one in place, so nothing changed.
            if (LocalePolicy != policy)
                return;

            // With current fr and a new policy of {en, de} with default en, the language becomes
            // en, and OnLanguageChanged fires before OnLocalePolicyChanged.
            if (!LocalePolicy.Languages.Contains(Language))
            {
                Language = LocalePolicy.DefaultLanguage;
                LocalizationSettings.SelectedLocale = Language;
                OnLanguageChanged?.Invoke();
            }

            OnLocalePolicyChanged?.Invoke();
        }

        public void Dispose()
        {
            // Clearing the events stops old subscribers from being called after disposal.
            AssetLocalizer.ReleaseAll();
            OnLanguageChanged = null;
            OnLocalePolicyChanged = null;
        }

        private void SetLocalePolicyInternal(LocalePolicy policy)
        {
            // Matching uses ==, and the first registered entry that matches wins.
            var match = Configuration.Locales.FirstOrDefault(l => l.LocalePolicy == policy);
            // An unregistered policy is logged and ignored, leaving the previous policy in place;
            // during construction, when there is none yet, the default locale's policy is taken.
            if (match == null)
            {
                Debug.LogError("[Localization] Locale policy is not registered in the configuration.");
                if (LocalePolicy == default)
                    LocalePolicy = Configuration.DefaultLocale.LocalePolicy;
                return;
            }

            LocalePolicy = match.LocalePolicy;
        }

        private void SetLanguageInternal(Locale language)
        {
            // This relies on LocalePolicy already being set. A null language also resolves to the
            // default.
            if (language == null || !LocalePolicy.Languages.Contains(language))
            {
                Language = LocalePolicy.DefaultLanguage;
                return;
            }

            Language = language;
        }
    }
}
