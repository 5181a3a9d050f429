/*
 * Contract for turning a localization entry into a formatted string. Arguments come either as
 * positional strings or as a SmartStringContext. The language and policy are either the service's
 * current ones or an explicitly given pair.
 */
using Mosaic.Localization.Runtime.Abstractions;
using Mosaic.Localization.Runtime.Core.SmartString;
using UnityEngine.Localization;

namespace Mosaic.Localization.Runtime.Core.Localizers.Abstractions
{
    public interface IStringLocalizer
    {
        string Localize(LocalizationEntry entry, params string[] args);
        string Localize(LocalizationEntry entry, Locale language, LocalePolicy policy, params string[] args);
        string Localize(LocalizationEntry entry, SmartStringContext context = null);
        string Localize(LocalizationEntry entry, Locale language, LocalePolicy policy, SmartStringContext context = null);
    }
}
