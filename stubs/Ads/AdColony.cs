// Stand-in for the AdColony Unity plugin: every zone named in Configure has a video, which plays once a session (the
// zone's play cap); showing it reports the video started and then finished (shown) at once.
using System.Collections.Generic;

public class AdColony
{
	public delegate void VideoStartedDelegate();

	public delegate void VideoFinishedDelegate(bool adShown);

	public static VideoStartedDelegate OnVideoStarted;
	public static VideoFinishedDelegate OnVideoFinished;

	static readonly List<string> sZones = new List<string>();
	static readonly List<string> sPlayed = new List<string>();

	public static void Configure(string appVersion, string appId, params string[] zoneIds)
	{
		sZones.Clear();
		sPlayed.Clear();
		sZones.AddRange(zoneIds);
	}

	public static bool IsVideoAvailable(string zoneId)
	{
		return sZones.Contains(zoneId) && !sPlayed.Contains(zoneId);
	}

	public static bool ShowVideoAd(string zoneId)
	{
		if (!IsVideoAvailable(zoneId))
			return false;
		sPlayed.Add(zoneId);
		OnVideoStarted?.Invoke();
		OnVideoFinished?.Invoke(true);
		return true;
	}
}
