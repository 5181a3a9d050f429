/*
 * Contract for loading, returning and releasing Unity assets named by localization entries, per
 * language and policy. LoadAsync prepares one entry or many without returning them. Localize
 * returns the asset as a UnityEngine.Object subtype. The Release family undoes loads by entry, by
 * language and policy, or all at once.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Mosaic.Localization.Runtime.Abstractions;
using UnityEngine;
using UnityEngine.Localization;

namespace Mosaic.Localization.Runtime.Core.Localizers.Abstractions
{
    /// <summary>
    /// Overloads without a language and policy use the service's current ones, as the
    /// string localizer does.
    /// </summary>
    public interface IAssetLocalizer
    {
        T Localize<T>(LocalizationEntry entry) where T : Object;
        T Localize<T>(LocalizationEntry entry, Locale language, LocalePolicy policy) where T : Object;
        Task<T> LocalizeAsync<T>(LocalizationEntry entry, CancellationToken ct = default) where T : Object;
        Task<T> LocalizeAsync<T>(LocalizationEntry entry, Locale language, LocalePolicy policy, CancellationToken ct = default) where T : Object;
        Task LoadAsync(LocalizationEntry entry, CancellationToken ct = default);
        Task LoadAsync(LocalizationEntry entry, Locale language, LocalePolicy policy, CancellationToken ct = default);
        Task LoadAsync(IEnumerable<LocalizationEntry> entries, CancellationToken ct = default);
        Task LoadAsync(IEnumerable<LocalizationEntry> entries, Locale language, LocalePolicy policy, CancellationToken ct = default);
        void Release(LocalizationEntry entry);
        void Release(LocalizationEntry entry, Locale locale, LocalePolicy policy);
        void Release(IEnumerable<LocalizationEntry> entries);
        void Release(IEnumerable<LocalizationEntry> entries, Locale locale, LocalePolicy policy);
        void ReleaseAllForLocale();
        void ReleaseAllForLocale(Locale locale, LocalePolicy policy);
        /// <summary>
        /// Takes no language or policy, so it covers every language and policy at once.
        /// </summary>
        void ReleaseAll();
    }
}
