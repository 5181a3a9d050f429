using System;
using UnityEngine;
using Mosaic.Localization.Runtime.Abstractions;

namespace Mosaic.Localization.Runtime.ScriptableObjects
{
    /// <summary>
    /// Represents a localization policy and its associated defaults.
    /// </summary>
    [CreateAssetMenu(menuName = "Mosaic/Localization/Locale Object", fileName = nameof(LocaleObject), order = 1)]
    public class LocaleObject : ScriptableObject
    {
        /// <summary>
        /// Serialized so the policy is assigned in the asset inspector; the getter is read-only at
        /// runtime.
        /// </summary>
        [SerializeField]
        private LocalePolicy localePolicy;

        public LocalePolicy LocalePolicy => localePolicy;
    }
}
