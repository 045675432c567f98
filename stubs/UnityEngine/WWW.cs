// Stand-in for Unity's WWW: a file:// address reads the file at once; any other address fails with an error,
// as there is no network here.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class WWW
	{
		byte[] mBytes = new byte[0];
		string mError;

		public WWW(string url)
		{
			if (!url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				mError = "Cannot connect to destination host";
				return;
			}
			string path = Uri.TryCreate(url, UriKind.Absolute, out Uri u) ? u.LocalPath : url.Substring(7);
			if (File.Exists(path))
				mBytes = File.ReadAllBytes(path);
			else
				mError = "Couldn't open file " + path;
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url);
		}

		public bool isDone
		{
			get { return true; }
		}

		public string error
		{
			get { return mError; }
		}

		public byte[] bytes
		{
			get { return mBytes; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(mBytes); }
		}
	}
}
