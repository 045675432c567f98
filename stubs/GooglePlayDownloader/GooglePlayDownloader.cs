// Stand-in for the Google Play APK expansion (OBB) downloader: the expansion folder is persistentDataPath, a pack
// is found once its file exists there, and fetching writes an empty main pack there.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
	const string MAIN_FILE = "main.obb";
	const string PATCH_FILE = "patch.obb";

	public static string GetExpansionFilePath()
	{
		return Application.persistentDataPath + "/";
	}

	// The path of the main pack, or null while it is not there.
	public static string GetMainOBBPath(string expansionFilePath)
	{
		return Existing(expansionFilePath, MAIN_FILE);
	}

	public static string GetPatchOBBPath(string expansionFilePath)
	{
		return Existing(expansionFilePath, PATCH_FILE);
	}

	public static void FetchOBB()
	{
		Directory.CreateDirectory(GetExpansionFilePath());
		File.WriteAllBytes(Path.Combine(GetExpansionFilePath(), MAIN_FILE), new byte[0]);
	}

	static string Existing(string folder, string file)
	{
		string path = Path.Combine(folder, file);
		return File.Exists(path) ? path : null;
	}
}
