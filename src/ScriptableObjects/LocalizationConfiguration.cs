/*
 * Unity asset holding the localization setup: the registered locales, the default locale whose
 * policy the service starts from, and a fallback locale.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Mosaic.Localization.Runtime.ScriptableObjects
{
    /// <summary>
    /// Top-level configuration asset containing locale definitions and defaults.
    /// </summary>
    [CreateAssetMenu(menuName = "Mosaic/Localization/Localization Configuration", fileName = nameof(LocalizationConfiguration), order = 0)]
    public class LocalizationConfiguration : ScriptableObject
    {
        /// <summary>
        /// The registry of accepted policies: the service takes a policy only if some entry's
        /// LocalePolicy equals it.
        /// </summary>
        public List<LocaleObject> Locales;
        public LocaleObject DefaultLocale;
        public LocaleObject FallbackLocale;        
    }
}
