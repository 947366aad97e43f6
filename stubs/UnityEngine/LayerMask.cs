// Stand-in for UnityEngine.LayerMask (Unity engine): a layer bit mask; layer names are Unity's built-in ones plus those the start names (Engine.NameLayer).
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		internal static readonly Dictionary<int, string> names = new Dictionary<int, string>();
		int mask;

		static LayerMask()
		{
			Reset();
		}

		public static implicit operator int(LayerMask mask) { return mask.mask; }
		public static implicit operator LayerMask(int mask) { return new LayerMask { mask = mask }; }

		public static int NameToLayer(string layerName)
		{
			foreach (KeyValuePair<int, string> pair in names)
				if (pair.Value == layerName)
					return pair.Key;
			return -1;
		}

		internal static void Reset()
		{
			names.Clear();
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
		}
	}
}
