/*
 * Collects named or positional values for smart-string formatting in one mutable dictionary; both
 * Set overloads write to it and return the same instance for chaining.
 */
using System.Collections.Generic;

namespace Mosaic.Localization.Runtime.Core.SmartString
{
	public sealed class SmartStringContext
	{
		private readonly Dictionary<string, object> _values;

		public SmartStringContext() => _values = new Dictionary<string, object>();

		private SmartStringContext(Dictionary<string, object> values) => _values = values;

		public SmartStringContext Set(string name, object value)
		{
			_values[name] = value;
			return this;
		}

		public SmartStringContext Set(int index, object value)
		{
			// Positions become string keys, so Set(0, x) overwrites what FromArgs stored for
			// args[0] or what Set("0", y) stored.
			_values[index.ToString()] = value;
			return this;
		}

		public static SmartStringContext FromArgs(params string[] args)
		{
			if (args == null || args.Length == 0)
				return new SmartStringContext();

			var dict = new Dictionary<string, object>(args.Length);
			for (int i = 0; i < args.Length; i++)
				dict[i.ToString()] = args[i];

			return new SmartStringContext(dict);
		}

		public IReadOnlyDictionary<string, object> Values => _values;
	}
}
