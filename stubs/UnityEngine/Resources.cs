// Stand-in for Unity's Resources and TextAsset: text files under 001_part/Resources load as TextAssets; assets the
// host registered (Engine.RegisterResource / Engine.Prefab) load as themselves; anything else is a blank
// placeholder of the asked type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] mBytes;

		public TextAsset()
		{
			mBytes = new byte[0];
		}

		internal TextAsset(byte[] bytes)
		{
			mBytes = bytes;
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(mBytes); }
		}

		public override string ToString()
		{
			return text;
		}
	}

	public static class Resources
	{
		static readonly string[] sTextExtensions = { ".txt", ".bytes", ".json", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };
		static Dictionary<string, Object> sLoaded = new Dictionary<string, Object>();
		static string sFolder;

		// 001_part/Resources, looked for upwards from the working folder, the assembly's folder, then this source
		// file's folder (for a build whose output lies outside the project).
		internal static string Folder
		{
			get
			{
				if (sFolder == null)
					foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory, SourceFolder() })
						for (DirectoryInfo d = new DirectoryInfo(start); d != null && sFolder == null; d = d.Parent)
						{
							string p = Path.Combine(d.FullName, "001_part", "Resources");
							if (Directory.Exists(p))
								sFolder = p;
						}
				return sFolder;
			}
		}

		static string SourceFolder([CallerFilePath] string aFile = "")
		{
			return Path.GetDirectoryName(aFile);
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = systemTypeInstance.Name + ":" + path;
			if (Engine.sResources.TryGetValue(path, out Object registered) && systemTypeInstance.IsInstanceOfType(registered))
				return registered;
			if (sLoaded.TryGetValue(key, out Object asset) && asset)
				return asset;
			asset = LoadText(path, systemTypeInstance) ?? Placeholder(path, systemTypeInstance);
			sLoaded[key] = asset;
			return asset;
		}

		static Object LoadText(string path, Type type)
		{
			if (!type.IsAssignableFrom(typeof(TextAsset)) || Folder == null)
				return null;
			foreach (string ext in sTextExtensions)
			{
				string file = Path.Combine(Folder, path + ext);
				if (File.Exists(file))
					return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
			}
			return null;
		}

		static Object Placeholder(string path, Type type)
		{
			string name = Path.GetFileName(path);
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = Engine.Prefab(path);
				return type == typeof(Object) || type == typeof(GameObject) ? go : go.AddComponent(type);
			}
			if (type == typeof(TextAsset))
				return null;
			Object o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation { mDone = true };
		}

		internal static void ResetAll()
		{
			sLoaded.Clear();
		}
	}

	public static partial class Engine
	{
		internal static Dictionary<string, Object> sResources = new Dictionary<string, Object>();

		// A prefab: a GameObject kept out of the scene (not found, not updated, not destroyed by a level load) that
		// Resources.Load(path) returns; its components get Awake only in the copies that Instantiate makes.
		public static GameObject Prefab(string path)
		{
			GameObject go = new GameObject(System.IO.Path.GetFileName(path));
			go.mAsset = true;
			sResources[path] = go;
			return go;
		}
	}
}
