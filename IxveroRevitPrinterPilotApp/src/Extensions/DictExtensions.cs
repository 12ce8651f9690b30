/*
 * Adds a dictionary lookup that returns the value for a key, or the type's default when the key is
 * absent.
 */
using System.Collections.Generic;

namespace Ixvero.RevitPrinter.PilotApp.Extensions
{
	public static class DictExtensions
	{
		#region Methods

		#region Public

		public static TValue GetValueOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key)
		{
			// On a miss TryGetValue leaves value at default(TValue), null for strings, so absent
			// keys never throw; a null key still does, which is why callers pass key ?? "".
			dict.TryGetValue(key, out TValue value);
			return value;
		}

		#endregion Public

		#endregion Methods
	}
}
