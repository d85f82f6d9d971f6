// Stand-in for UnityEngine.Resources (Unity engine). Data files come from the "Resources" folder next to the executable
// (AppContext.BaseDirectory/Resources: src/Program.csproj copies src/Resources/** there); any file there loads as a TextAsset
// (or a Texture2D for .png/.jpg). Missing art is a blank placeholder: a 512x512 Texture2D, a silent AudioClip.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		public static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		static string FindFile(string path)
		{
			string full = Path.Combine(Folder, path.Replace('/', Path.DirectorySeparatorChar));
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			if (File.Exists(full)) return full;
			string[] found = Directory.GetFiles(dir, Path.GetFileName(full) + ".*");
			Array.Sort(found, StringComparer.Ordinal);
			return found.Length > 0 ? found[0] : null;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type type)
		{
			string file = FindFile(path);
			string ext = file == null ? "" : Path.GetExtension(file).ToLowerInvariant();
			bool image = ext == ".png" || ext == ".jpg" || ext == ".jpeg";
			Object asset = null;
			if (typeof(Texture).IsAssignableFrom(type) || (type == typeof(Object) && image))
			{
				Texture2D tex = new Texture2D(512, 512);
				if (image) tex.LoadImage(File.ReadAllBytes(file));
				asset = tex;
			}
			else if (type == typeof(AudioClip))
				asset = new AudioClip();
			else if (file != null && (type == typeof(Object) || type == typeof(TextAsset)))
			{
				TextAsset text = new TextAsset();
				text.data = File.ReadAllBytes(file);
				asset = text;
			}
			if (asset != null) asset.name = Path.GetFileName(path);
			else Debug.LogWarning("Resources.Load: nothing at \"" + path + "\" (" + type.Name + ")");
			return asset;
		}

		public static void UnloadUnusedAssets() {}
	}
}
