/*
 * Contract for the central localization service. It holds the current language and locale policy,
 * exposes the string and asset localizers, and offers a separate change event for each of the two
 * settings.
 */
using System;
using Mosaic.Localization.Runtime.Abstractions;
using Mosaic.Localization.Runtime.Core.Localizers.Abstractions;
using UnityEngine.Localization;

namespace Mosaic.Localization.Runtime.Service.Abstractions
{
    public interface ILocalizationService
    {
        LocalePolicy LocalePolicy { get; }
        Locale Language { get; }
        IStringLocalizer StringLocalizer { get; }
        IAssetLocalizer AssetLocalizer { get; }
        event Action OnLanguageChanged;
        event Action OnLocalePolicyChanged;
        void SetLanguage(Locale locale);
        void SetLocalePolicy(LocalePolicy policy);
        void Dispose();
    }
}
