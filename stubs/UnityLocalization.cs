// Stand-in for Unity Localization (UnityEngine.Localization), which cannot be had here: only the
// members that the library and its example call. Unity's editor builds the tables as assets; here
// the two databases hold the tables that a caller adds.
using System.Collections.Generic;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.Localization
{
    /// <summary>
    /// Stands in for Unity's Locale asset; a locale is known by its object, as a game references it.
    /// </summary>
    public class Locale : ScriptableObject
    {
    }
}

namespace UnityEngine.Localization.Settings
{
    using UnityEngine.Localization.SmartFormat;
    using UnityEngine.Localization.Tables;

    /// <summary>
    /// Stands in for Unity's global localization settings.
    /// </summary>
    public static class LocalizationSettings
    {
        public static Locale SelectedLocale { get; set; }
        public static LocalizedStringDatabase StringDatabase { get; } = new LocalizedStringDatabase();
        public static LocalizedAssetDatabase AssetDatabase { get; } = new LocalizedAssetDatabase();
    }

    /// <summary>
    /// Stands in for Unity's string database: the string tables by name and locale.
    /// </summary>
    public class LocalizedStringDatabase
    {
        private readonly Dictionary<(string, Locale), StringTable> _tables = new();

        public SmartFormatter SmartFormatter { get; } = new SmartFormatter();

        public StringTable AddTable(string tableName, Locale locale)
            => _tables[(tableName, locale)] = new StringTable();

        public StringTable GetTable(string tableName, Locale locale)
            => _tables.TryGetValue((tableName, locale), out var table) ? table : null;
    }

    /// <summary>
    /// Stands in for Unity's asset database: the asset tables by name and locale. A handle is
    /// complete when returned, as the engine's is for content that is already loaded.
    /// </summary>
    public class LocalizedAssetDatabase
    {
        private readonly Dictionary<(string, Locale), AssetTable> _tables = new();

        public AssetTable AddTable(string tableName, Locale locale)
            => _tables[(tableName, locale)] = new AssetTable();

        public AsyncOperationHandle<AssetTable> GetTableAsync(string tableName, Locale locale)
            => AsyncOperationHandle<AssetTable>.Complete(_tables.TryGetValue((tableName, locale), out var table) ? table : null);
    }
}

namespace UnityEngine.Localization.Tables
{
    /// <summary>
    /// Stands in for Unity's string table: entries by key.
    /// </summary>
    public class StringTable
    {
        private readonly Dictionary<string, StringTableEntry> _entries = new();

        public StringTableEntry AddEntry(string key, string value)
            => _entries[key] = new StringTableEntry { Value = value };

        public StringTableEntry GetEntry(string key)
            => _entries.TryGetValue(key, out var entry) ? entry : null;
    }

    /// <summary>
    /// Stands in for Unity's string table entry; a smart entry's Value is formatted with arguments.
    /// </summary>
    public class StringTableEntry
    {
        public string Value { get; set; }
        public bool IsSmart { get; set; }

        public string GetLocalizedString() => Value;
    }

    /// <summary>
    /// Stands in for Unity's asset table: assets by key.
    /// </summary>
    public class AssetTable
    {
        private readonly Dictionary<string, Object> _assets = new();

        public void AddEntry(string key, Object asset) => _assets[key] = asset;

        public AsyncOperationHandle<T> GetAssetAsync<T>(string key) where T : Object
            => AsyncOperationHandle<T>.Complete(_assets.TryGetValue(key, out var asset) ? asset as T : null);
    }
}

namespace UnityEngine.Localization.SmartFormat
{
    /// <summary>
    /// Stands in for Unity's smart formatter; the formatting itself is the SmartFormat package's.
    /// </summary>
    public class SmartFormatter
    {
        private readonly global::SmartFormat.SmartFormatter _formatter = global::SmartFormat.Smart.CreateDefaultSmartFormat();

        public string Format(string format, params object[] args) => _formatter.Format(format, args);
    }
}
