/*
 * Looks up localized strings in Unity's string database and formats them with a
 * SmartStringContext. Plain-argument overloads wrap their arguments in a context, and
 * current-language overloads take the language and policy from the service. Every call ends in the
 * explicit-context overload. That overload looks under the given policy's table prefix, then under
 * the configured fallback policy's prefix, and returns a placeholder when neither lookup finds the
 * entry. Loaded tables are cached per table name and locale.
 */
using System.Collections.Generic;
using Mosaic.Localization.Runtime.Abstractions;
using Mosaic.Localization.Runtime.Core.Localizers.Abstractions;
using Mosaic.Localization.Runtime.Core.SmartString;
using Mosaic.Localization.Runtime.ScriptableObjects;
using Mosaic.Localization.Runtime.Service.Abstractions;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace Mosaic.Localization.Runtime.Core.Localizers
{
    public sealed class StringLocalizer : IStringLocalizer
    {
        private readonly LocalizationConfiguration _config;
        private readonly ILocalizationService _service;
        /// <summary>
        /// Only tables that were found are stored, so a missing table is requested from the
        /// database again on every lookup.
        /// </summary>
        private readonly Dictionary<(string table, Locale locale), StringTable> _tableCache = new();
        private readonly object _lock = new();

        public StringLocalizer(LocalizationConfiguration config, ILocalizationService service)
        {
            _config = config;
            _service = service;
        }

        public string Localize(LocalizationEntry entry, SmartStringContext context = null)
        {
            return Localize(entry, _service.Language, _service.LocalePolicy, context);
        }

        public string Localize(LocalizationEntry entry, params string[] args)
        {
            return Localize(entry, _service.Language, _service.LocalePolicy, args);
        }

        /// <summary>
        /// Null or empty args reuse the shared empty context instead of building a new one.
        /// </summary>
        public string Localize(LocalizationEntry entry, Locale language, LocalePolicy policy, params string[] args)
        {
            if (args is null || args.Length == 0)
                return Localize(entry, language, policy, EmptyContext);

            var context = SmartStringContext.FromArgs(args);
            return Localize(entry, language, policy, context);
        }

        /// <summary>
        /// Example: with policy prefix "EU_", fallback prefix "Base_", table "Menu" and key
        /// "Title", the lookup tries table "EU_Menu" and then "Base_Menu", both in the requested
        /// language. An empty prefix skips its step, so the unprefixed table "Menu" is never tried.
        /// </summary>
        public string Localize(LocalizationEntry entry, Locale language, LocalePolicy policy, SmartStringContext context = null)
        {
            context ??= EmptyContext;

            if (!string.IsNullOrEmpty(policy.TablePrefix))
            {
                if (TryGetEntry(entry.WithPrefix(policy.TablePrefix), language, out var value))
                    return SmartStringFormatter.Format(value, context.Values);
            }

            var fallbackPolicy = _config.FallbackLocale.LocalePolicy;
            if (!string.IsNullOrEmpty(fallbackPolicy.TablePrefix))
            {
                if (TryGetEntry(entry.WithPrefix(fallbackPolicy.TablePrefix), language, out var value))
                    return SmartStringFormatter.Format(value, context.Values);
            }

            Debug.LogError($"[Localization] Couldn't find entry's table and key: table prefix: {entry.Prefix} | table: {entry.Table} | key: {entry.Key}");
            // The placeholder is built from the caller's entry. For an entry without a prefix, the
            // example above yields "#-Menu/Title".
            return $"#{entry.Prefix}-{entry.Table}/{entry.Key}";
        }


        /// <summary>
        /// Returns false either when the resolved table is missing or when the table has no such
        /// key.
        /// </summary>
        private bool TryGetEntry(LocalizationEntry entry, Locale locale, out StringTableEntry value)
        {
            value = null;
            var table = GetTable(entry.ResolvedTable, locale);
            if (table == null) return false;

            value = table.GetEntry(entry.Key);
            return value is not null;
        }

        /// <summary>
        /// The lock is released during the database call, so two threads that miss the same key may
        /// both load the table. The later write replaces the earlier one.
        /// </summary>
        private StringTable GetTable(string tableName, Locale locale)
        {
            (string table, Locale locale) cacheKey = (tableName, locale);

            lock (_lock)
            {
                if (_tableCache.TryGetValue(cacheKey, out var cached))
                    return cached;
            }

            var loaded = LocalizationSettings.StringDatabase.GetTable(tableName, locale);
            if (loaded == null) return null;

            lock (_lock)
            {
                _tableCache[cacheKey] = loaded;
                return loaded;
            }
        }

        /// <summary>
        /// Shared instance used whenever no context or no arguments are given.
        /// </summary>
        private static readonly SmartStringContext EmptyContext = new();
    }
}
