// Stand-in for Unity's WWW: a file:// address is done at once, with an error if the file is missing; any other
// address fails with an error, as there is no network here.
using System;
using System.IO;

namespace UnityEngine
{
	public class WWW
	{
		string mError;

		public WWW(string url)
		{
			if (!url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				mError = "Cannot connect to destination host";
				return;
			}
			string path = Uri.TryCreate(url, UriKind.Absolute, out Uri u) ? u.LocalPath : url.Substring(7);
			if (!File.Exists(path))
				mError = "Couldn't open file " + path;
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url);
		}

		public string error
		{
			get { return mError; }
		}
	}
}
