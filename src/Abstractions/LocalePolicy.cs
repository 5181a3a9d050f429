/*
 * Serializable value naming a localization policy: a table prefix, its languages and a default
 * language. Equality and hashing use only Name, compared ordinally, so policies with the same name
 * but different prefixes or languages are equal and collide as dictionary keys.
 */
using System;
using UnityEngine.Localization;

namespace Mosaic.Localization.Runtime.Abstractions
{
    [Serializable]
    public struct LocalePolicy : IEquatable<LocalePolicy>
    {
        public string Name;
        public string TablePrefix;
        public Locale[] Languages;
        public Locale DefaultLanguage;

        public bool Equals(LocalePolicy other)
        {
            return string.Equals(Name, other.Name, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return obj is LocalePolicy other && Equals(other);
        }

        public override int GetHashCode()
        {
            // A null Name hashes to 0, which agrees with Equals treating two null names as equal.
            return Name is null ? 0 : StringComparer.Ordinal.GetHashCode(Name);
        }

        public static bool operator ==(LocalePolicy left, LocalePolicy right) => left.Equals(right);
        public static bool operator !=(LocalePolicy left, LocalePolicy right) => !left.Equals(right);
    }
}
