// Stand-in for the app store's in-app billing: there is no store to pay here, so every product is unpaid.
// A purchase ends unpaid and a restore returns only what a test marked bought; both answer on a later frame.
using System;
using System.Collections.Generic;

namespace Billing
{
	public static class InAppStore
	{
		// Every product is listed at this price.
		const string PRICE = "$0.99";

		static readonly HashSet<string> sBought = new HashSet<string>();

		public static bool IsSupported
		{
			get { return true; }
		}

		public static string PriceTag(string productId)
		{
			return PRICE;
		}

		public static bool IsPurchased(string productId)
		{
			return sBought.Contains(productId);
		}

		// done(productId, purchased) runs on a later frame; nobody pays here, so purchased is false.
		public static void Purchase(string productId, Action<string, bool> done)
		{
			GameServer.ServerRunner.Later(() => done(productId, false));
		}

		// restored(productIds) runs on a later frame with the products the store holds as bought.
		public static void Restore(Action<string[]> restored)
		{
			string[] bought = new string[sBought.Count];
			sBought.CopyTo(bought);
			GameServer.ServerRunner.Later(() => restored(bought));
		}

		// For tests only: the store holds productId as bought.
		public static void MarkBought(string productId)
		{
			sBought.Add(productId);
		}
	}
}
