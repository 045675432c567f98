// Stand-in for prime31's Etcetera plugin for Android: the album "picker" copies the image file that a test names
// (albumImagePath) into persistentDataPath and hands its path back on a later frame, or nothing when none is
// named; image sizes and scaling work on the file for real.
using System;
using System.IO;
using UnityEngine;

namespace Prime31
{
	public static class EtceteraAndroid
	{
		// The image the user picks from the album; null or a missing file means the user cancels.
		public static string albumImagePath;

		public static void promptForPictureFromAlbum(string name)
		{
			EtceteraAndroidManager.Pick(albumImagePath, name);
		}

		// Rewrites the image at path scaled by scale.
		public static void scaleImageAtPath(string path, float scale)
		{
			Texture2D image = Load(path);
			TextureScale.Bilinear(image, (int)(image.width * scale), (int)(image.height * scale));
			File.WriteAllBytes(path, image.EncodeToPNG());
		}

		public static Vector2 getImageSizeAtPath(string path)
		{
			Texture2D image = Load(path);
			return new Vector2(image.width, image.height);
		}

		static Texture2D Load(string path)
		{
			Texture2D image = new Texture2D(2, 2);
			image.LoadImage(File.ReadAllBytes(path));
			return image;
		}
	}

	// The plugin's event hub; its hidden object answers a pick on a later frame.
	public class EtceteraAndroidManager : MonoBehaviour
	{
		public static event Action<string> albumChooserSucceededEvent;
		public static event Action<string> photoChooserSucceededEvent;

		static EtceteraAndroidManager sInstance;

		string mSource;
		string mName;
		int mFrame = -1;

		internal static void Pick(string source, string name)
		{
			if (sInstance == null)
			{
				GameObject go = new GameObject("EtceteraAndroidManager");
				DontDestroyOnLoad(go);
				sInstance = go.AddComponent<EtceteraAndroidManager>();
			}
			sInstance.mSource = source;
			sInstance.mName = name;
			sInstance.mFrame = Time.frameCount;
		}

		void Update()
		{
			if (mFrame < 0 || mFrame >= Time.frameCount)
				return;
			mFrame = -1;
			if (string.IsNullOrEmpty(mSource) || !File.Exists(mSource))
				return;
			string path = Path.Combine(Application.persistentDataPath, mName);
			Directory.CreateDirectory(Application.persistentDataPath);
			File.Copy(mSource, path, true);
			albumChooserSucceededEvent?.Invoke(path);
		}
	}
}
