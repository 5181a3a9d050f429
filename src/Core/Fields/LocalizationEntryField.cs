/*
 * Serializable field holding a table and key that GetEntry turns into a LocalizationEntry with no
 * prefix. Type plays no part in that conversion.
 */
using System;
using Mosaic.Localization.Runtime.Abstractions;

namespace Mosaic.Localization.Runtime.Core.Fields
{
    [Serializable]
    public class LocalizationEntryField
    {
        public EntryType Type;
        public string Table;
        public string Key;

        public LocalizationEntry GetEntry() => new(Table, Key);

        public enum EntryType
        {
            Both,
            String,
            Asset
        }
    }
}
