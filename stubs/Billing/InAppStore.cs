// Stand-in for the app store's in-app billing: there is no store to pay here, so every product is unpaid.
// A purchase ends unpaid and a restore returns only what a test marked bought; both answer on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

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
			InAppStoreRunner.Later(() => done(productId, false));
		}

		// restored(productIds) runs on a later frame with the products the store holds as bought.
		public static void Restore(Action<string[]> restored)
		{
			string[] bought = new string[sBought.Count];
			sBought.CopyTo(bought);
			InAppStoreRunner.Later(() => restored(bought));
		}

		// For tests only: the store holds productId as bought.
		public static void MarkBought(string productId)
		{
			sBought.Add(productId);
		}
	}

	// The hidden object whose Update answers the store's calls on a later frame.
	class InAppStoreRunner : MonoBehaviour
	{
		static InAppStoreRunner sInstance;

		readonly List<KeyValuePair<int, Action>> mPending = new List<KeyValuePair<int, Action>>();

		public static void Later(Action action)
		{
			if (sInstance == null)
			{
				GameObject go = new GameObject("InAppStore");
				DontDestroyOnLoad(go);
				sInstance = go.AddComponent<InAppStoreRunner>();
			}
			sInstance.mPending.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
		}

		void Update()
		{
			List<KeyValuePair<int, Action>> due = mPending.FindAll(p => p.Key < Time.frameCount);
			mPending.RemoveAll(p => p.Key < Time.frameCount);
			foreach (KeyValuePair<int, Action> p in due)
				p.Value();
		}
	}
}
