// Stand-in for the Chartboost Unity SDK: an interstitial cached for a location can be shown once; showing it
// reports it closed at once.
using System;
using System.Collections.Generic;

namespace ChartboostSDK
{
	public class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation("Default");

		readonly string mName;

		CBLocation(string name)
		{
			mName = name;
		}

		public override string ToString()
		{
			return mName;
		}
	}

	public static class Chartboost
	{
		public static event Action<CBLocation> didCloseInterstitial;

		static readonly HashSet<CBLocation> sCached = new HashSet<CBLocation>();

		public static void cacheInterstitial(CBLocation location)
		{
			sCached.Add(location);
		}

		public static bool hasInterstitial(CBLocation location)
		{
			return sCached.Contains(location);
		}

		public static void showInterstitial(CBLocation location)
		{
			if (sCached.Remove(location))
				didCloseInterstitial?.Invoke(location);
		}
	}
}
