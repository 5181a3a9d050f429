/*
 * Immutable table-and-key reference to a localized item, with an optional prefix that picks a
 * prefixed variant of the table.
 */
using System;

namespace Mosaic.Localization.Runtime.Abstractions
{
    public readonly struct LocalizationEntry : IEquatable<LocalizationEntry>
    {
        public readonly string Table;
        public readonly string Key;
        public readonly string Prefix;

        /// <summary>
        /// String concatenation treats a null prefix as empty, so table "Menu" resolves to "Menu"
        /// with no prefix and to "EU_Menu" with prefix "EU_".
        /// </summary>
        public string ResolvedTable => Prefix + Table;

        public LocalizationEntry(string table, string key, string prefix = null)
        {
            Table = table;
            Key = key;
            Prefix = prefix;
        }

        public LocalizationEntry WithPrefix(string prefix)
        {
            return new LocalizationEntry(Table, Key, prefix);
        }

        /// <summary>
        /// Prefix takes no part in equality or hashing, so an entry and its WithPrefix copy compare
        /// equal.
        /// </summary>
        public bool Equals(LocalizationEntry other) => Table == other.Table && Key == other.Key;
        public override bool Equals(object obj) => obj is LocalizationEntry other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(Table, Key);
    }
}
