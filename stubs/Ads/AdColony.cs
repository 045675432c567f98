// Stand-in for the AdColony Unity plugin: every zone named in Configure has a video; showing it reports the video
// started and then finished (shown) at once.
using System.Collections.Generic;

public class AdColony
{
	public delegate void VideoStartedDelegate();

	public delegate void VideoFinishedDelegate(bool adShown);

	public static VideoStartedDelegate OnVideoStarted;
	public static VideoFinishedDelegate OnVideoFinished;

	static readonly List<string> sZones = new List<string>();

	public static void Configure(string appVersion, string appId, params string[] zoneIds)
	{
		sZones.AddRange(zoneIds);
	}

	public static bool IsVideoAvailable(string zoneId)
	{
		return sZones.Contains(zoneId);
	}

	public static bool ShowVideoAd(string zoneId)
	{
		if (!IsVideoAvailable(zoneId))
			return false;
		OnVideoStarted?.Invoke();
		OnVideoFinished?.Invoke(true);
		return true;
	}
}
