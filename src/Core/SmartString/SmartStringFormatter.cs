/*
 * Formats a string table entry: a non-smart entry returns its localized string and ignores args,
 * while a smart entry runs its raw Value through the settings' SmartFormatter with args.
 */
using System.Collections.Generic;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace Mosaic.Localization.Runtime.Core.SmartString
{
	public static class SmartStringFormatter
	{
		static public string Format(StringTableEntry entry, IReadOnlyDictionary<string, object> args)
		{
			if (!entry.IsSmart)
				return entry.GetLocalizedString();

			return LocalizationSettings.StringDatabase.SmartFormatter.Format(entry.Value, args);
		}
	}
}
