// Stand-in for UnityEngine.TextAsset (Unity engine): a data file shipped with the game (src/Data/, copied to the output).
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] data = new byte[0];

		public string text { get { return new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF'); } }
		public byte[] bytes { get { return data; } }

		// The stand-in's control surface: the start loads a data file, path relative to the program's folder (e.g. "Data/Credits.xml").
		public static TextAsset FromFile(string relativePath)
		{
			TextAsset asset = new TextAsset();
			asset.data = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, relativePath));
			asset.name = Path.GetFileNameWithoutExtension(relativePath);
			return asset;
		}
	}
}
