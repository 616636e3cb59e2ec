// Stand-in for the engine: a bit mask of layers. Layers are names; each name gets a number the first time it is asked for.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly List<string> names = new List<string>();

		static LayerMask() { ResetNames(); }

		internal static void ResetNames()
		{
			names.Clear();
			names.AddRange(new string[] { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "" });
		}

		int mask;

		public int value { get { return mask; } set { mask = value; } }

		/// The layer number for a name; a name not seen before gets the next free number (up to 31), or -1 when all are taken.
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			int i = names.IndexOf(layerName);
			if (i >= 0) return i;
			if (names.Count >= 32) return -1;
			names.Add(layerName);
			return names.Count - 1;
		}

		public static implicit operator int(LayerMask m) { return m.mask; }
		public static implicit operator LayerMask(int i) { LayerMask m = new LayerMask(); m.mask = i; return m; }
	}
}
