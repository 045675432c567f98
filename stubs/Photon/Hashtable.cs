// Stand-in for ExitGames.Client.Photon.Hashtable (Photon's property table): a dictionary whose
// indexer gives null for a missing key, as Photon's does.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get
			{
				object value;
				return TryGetValue(key, out value) ? value : null;
			}
			set
			{
				base[key] = value;
			}
		}

		// Applies a property update: a null value removes the key.
		internal void Merge(Hashtable aUpdate)
		{
			foreach (KeyValuePair<object, object> entry in aUpdate)
			{
				if (entry.Value == null)
				{
					Remove(entry.Key);
				}
				else
				{
					base[entry.Key] = entry.Value;
				}
			}
		}
	}
}
