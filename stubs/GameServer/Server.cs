// Stand-in for the game's own server: accounts (create, sign in, guest), stats, leaderboards, friends,
// referrals and reports. In-process and without network: it keeps what it holds in gameserver.json under
// Application.persistentDataPath, computes every answer from that, and hands the answer back on a later
// frame, as a server's answer would come.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using UnityEngine;

namespace GameServer
{
	// What the server tells about a player.
	public class Profile
	{
		public string Name;
		public string Clan = "";
		public string Country = "";
		public int Score = Server.START_SCORE;
		public long Kills;
		public long Deaths;
		public long Headshots;
		public int GamesPlayed;
		// Place in the players' leaderboard (0 for a guest); computed for each answer.
		[JsonIgnore]
		public long Rank;
	}

	// What a sign-in opens: the player, and whether scores count double today.
	public class Session
	{
		public Profile Player;
		public bool BonusSession;
	}

	public class Account
	{
		public Profile Player = new Profile();
		public string Password;
		public string Email;
		public bool Guest;
		public string ReferredBy;
		public List<string> Friends = new List<string>();
	}

	public class Report
	{
		public string Kind;
		public string From;
		public string Text;
		public DateTime Time;
	}

	// Everything the server holds, as kept in its file.
	public class Store
	{
		public List<Account> Accounts = new List<Account>();
		public List<Report> Reports = new List<Report>();
		public int GuestCount;
		public bool BonusSession;
		public string MinimumVersion = "1.0";
	}

	public static class Server
	{
		// Answers of the account calls
		public const int OK = 0;
		public const int REFUSED = 1;			// name or password empty or malformed
		public const int WRONG_SIGNIN = 2;		// unknown name or wrong password
		public const int BAD_EMAIL = 3;
		public const int NAME_TAKEN = 4;
		public const int MUST_UPGRADE = 5;		// the game is older than the server's minimum version
		public const int BAD_CLAN = 16;

		// Answers of a referral
		public const int REFERRAL_DONE = 1;
		public const int REFERRER_UNKNOWN = 2;
		public const int ALREADY_REFERRED = 4;
		public const int REFERRAL_REFUSED = 6;

		// A new player's score, and the lowest score a ranked match can leave
		public const int START_SCORE = 5000;
		public const int LEADERBOARD_SIZE = 30;
		public const string GUEST_PREFIX = "PlayerGuest";

		// The server's own limits on what a player types
		public const int NAME_LENGTH = 16;
		public const int PASSWORD_LENGTH = 16;
		public const int EMAIL_LENGTH = 64;
		public const int CLAN_LENGTH = 4;
		const int REPORTS_KEPT = 500;

		// Clan tags that only staff accounts hold
		static readonly string[] STAFF_CLANS = { "MOD", "DEV" };
		static readonly Regex NAME_RULE = new Regex("^[A-Za-z0-9_-]+$");
		static readonly Regex EMAIL_RULE = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");
		static readonly Regex CLAN_RULE = new Regex("^[A-Za-z0-9]*$");
		static readonly JsonSerializerOptions JSON = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

		public static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "gameserver.json"); }
		}

		//--- Accounts

		public static void CreateAccount(string aName, string aPassword, string aEmail, string aCountry, string aVersion, Action<int, Session> aDone)
		{
			Store vStore = Load();
			int vStatus = CheckVersion(vStore, aVersion);
			if (vStatus == OK && (string.IsNullOrEmpty(aName) || aName.Length > NAME_LENGTH || !NAME_RULE.IsMatch(aName)
			                      || string.IsNullOrEmpty(aPassword) || aPassword.Length > PASSWORD_LENGTH))
			{
				vStatus = REFUSED;
			}
			if (vStatus == OK && (aEmail == null || aEmail.Length > EMAIL_LENGTH || !EMAIL_RULE.IsMatch(aEmail)))
			{
				vStatus = BAD_EMAIL;
			}
			if (vStatus == OK && (aName.StartsWith(GUEST_PREFIX, StringComparison.OrdinalIgnoreCase) || Find(vStore, aName) != null))
			{
				vStatus = NAME_TAKEN;
			}
			Account vAccount = null;
			if (vStatus == OK)
			{
				vAccount = new Account { Password = aPassword, Email = aEmail };
				vAccount.Player.Name = aName;
				vAccount.Player.Country = aCountry ?? "";
				vStore.Accounts.Add(vAccount);
				Save(vStore);
			}
			Answer(aDone, vStatus, vStore, vAccount);
		}

		public static void SignIn(string aName, string aPassword, string aClan, string aCountry, string aVersion, Action<int, Session> aDone)
		{
			Store vStore = Load();
			int vStatus = CheckVersion(vStore, aVersion);
			Account vAccount = Find(vStore, aName);
			if (vStatus == OK && (vAccount == null || vAccount.Guest || string.IsNullOrEmpty(aPassword) || vAccount.Password != aPassword))
			{
				vStatus = WRONG_SIGNIN;
			}
			aClan = aClan ?? "";
			if (vStatus == OK && (aClan.Length > CLAN_LENGTH || !CLAN_RULE.IsMatch(aClan)
			                      || (Array.IndexOf(STAFF_CLANS, aClan.ToUpper()) >= 0 && !aClan.Equals(vAccount.Player.Clan, StringComparison.OrdinalIgnoreCase))))
			{
				vStatus = BAD_CLAN;
			}
			if (vStatus == OK)
			{
				vAccount.Player.Clan = aClan;
				vAccount.Player.Country = aCountry ?? vAccount.Player.Country;
				Save(vStore);
			}
			Answer(aDone, vStatus, vStore, vStatus == OK ? vAccount : null);
		}

		// A guest plays under a new name (PlayerGuest1, PlayerGuest2, ...) that nobody can sign in with.
		public static void SignInGuest(string aCountry, string aVersion, Action<int, Session> aDone)
		{
			Store vStore = Load();
			int vStatus = CheckVersion(vStore, aVersion);
			Account vAccount = null;
			if (vStatus == OK)
			{
				vStore.GuestCount++;
				vAccount = new Account { Guest = true };
				vAccount.Player.Name = GUEST_PREFIX + vStore.GuestCount;
				vAccount.Player.Country = aCountry ?? "";
				vStore.Accounts.Add(vAccount);
				Save(vStore);
			}
			Answer(aDone, vStatus, vStore, vAccount);
		}

		//--- Stats

		// A match's result: a ranked match moves the score (never below START_SCORE); every match adds to the stats.
		public static void SubmitMatch(string aName, int aMatchScore, bool aRanked, int aKills, int aDeaths, int aHeadshots, Action<Profile> aDone)
		{
			Store vStore = Load();
			Account vAccount = Find(vStore, aName);
			if (vAccount == null)
			{
				return;
			}
			Profile vPlayer = vAccount.Player;
			if (aRanked)
			{
				vPlayer.Score = Math.Max(START_SCORE, vPlayer.Score + aMatchScore);
			}
			vPlayer.Kills += aKills;
			vPlayer.Deaths += aDeaths;
			vPlayer.Headshots += aHeadshots;
			vPlayer.GamesPlayed++;
			Save(vStore);
			Profile vView = View(vStore, vAccount);
			ServerRunner.Later(() => aDone(vView));
		}

		// Players by score (guests left out), and countries by the sum of their players' scores.
		public static void GetLeaderboards(Action<List<Profile>, List<KeyValuePair<string, int>>> aDone)
		{
			Store vStore = Load();
			List<Profile> vPlayers = new List<Profile>();
			Dictionary<string, int> vCountries = new Dictionary<string, int>();
			foreach (Account vAccount in Ranked(vStore))
			{
				if (vPlayers.Count < LEADERBOARD_SIZE)
				{
					vPlayers.Add(View(vStore, vAccount));
				}
				string vCountry = vAccount.Player.Country;
				if (!string.IsNullOrEmpty(vCountry))
				{
					vCountries[vCountry] = (vCountries.TryGetValue(vCountry, out int vSum) ? vSum : 0) + vAccount.Player.Score;
				}
			}
			List<KeyValuePair<string, int>> vCountryBoard = new List<KeyValuePair<string, int>>(vCountries);
			vCountryBoard.Sort((a, b) => a.Value != b.Value ? b.Value.CompareTo(a.Value) : string.CompareOrdinal(a.Key, b.Key));
			if (vCountryBoard.Count > LEADERBOARD_SIZE)
			{
				vCountryBoard.RemoveRange(LEADERBOARD_SIZE, vCountryBoard.Count - LEADERBOARD_SIZE);
			}
			ServerRunner.Later(() => aDone(vPlayers, vCountryBoard));
		}

		//--- Friends

		// A friend without an account on this server is told with a new player's figures.
		public static void GetFriends(string aName, Action<List<Profile>> aDone)
		{
			Store vStore = Load();
			Account vAccount = Find(vStore, aName);
			List<Profile> vFriends = new List<Profile>();
			if (vAccount != null)
			{
				foreach (string vFriend in vAccount.Friends)
				{
					Account vFriendAccount = Find(vStore, vFriend);
					vFriends.Add(vFriendAccount != null ? View(vStore, vFriendAccount) : new Profile { Name = vFriend });
				}
			}
			ServerRunner.Later(() => aDone(vFriends));
		}

		public static void AddFriend(string aName, string aFriend)
		{
			Store vStore = Load();
			Account vAccount = Find(vStore, aName);
			if (vAccount != null && aFriend != aName && !vAccount.Friends.Contains(aFriend))
			{
				vAccount.Friends.Add(aFriend);
				Save(vStore);
			}
		}

		public static void RemoveFriend(string aName, string aFriend)
		{
			Store vStore = Load();
			Account vAccount = Find(vStore, aName);
			if (vAccount != null && vAccount.Friends.Remove(aFriend))
			{
				Save(vStore);
			}
		}

		//--- Referral and reports

		// aName says who brought them to the game, once; neither may be a guest or themselves.
		public static void Refer(string aName, string aReferrer, Action<int> aDone)
		{
			Store vStore = Load();
			Account vAccount = Find(vStore, aName);
			Account vReferrer = Find(vStore, aReferrer);
			int vStatus = REFERRAL_DONE;
			if (vAccount == null || vAccount.Guest)
			{
				vStatus = REFERRAL_REFUSED;
			}
			else if (vAccount.ReferredBy != null)
			{
				vStatus = ALREADY_REFERRED;
			}
			else if (vReferrer == null || vReferrer.Guest)
			{
				vStatus = REFERRER_UNKNOWN;
			}
			else if (vReferrer == vAccount)
			{
				vStatus = REFERRAL_REFUSED;
			}
			else
			{
				vAccount.ReferredBy = vReferrer.Player.Name;
				Save(vStore);
			}
			ServerRunner.Later(() => aDone(vStatus));
		}

		// Kinds the game sends: "comment", "abuse", "exception", "ads". The latest REPORTS_KEPT are kept.
		public static void Report(string aKind, string aFrom, string aText)
		{
			Store vStore = Load();
			vStore.Reports.Add(new Report { Kind = aKind, From = aFrom, Text = aText, Time = DateTime.UtcNow });
			if (vStore.Reports.Count > REPORTS_KEPT)
			{
				vStore.Reports.RemoveRange(0, vStore.Reports.Count - REPORTS_KEPT);
			}
			Save(vStore);
		}

		//--- What it holds

		public static Store Load()
		{
			return File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath), JSON) : new Store();
		}

		public static void Save(Store aStore)
		{
			File.WriteAllText(FilePath, JsonSerializer.Serialize(aStore, JSON));
		}

		static Account Find(Store aStore, string aName)
		{
			return string.IsNullOrEmpty(aName) ? null : aStore.Accounts.Find(a => a.Player.Name.Equals(aName, StringComparison.OrdinalIgnoreCase));
		}

		static int CheckVersion(Store aStore, string aVersion)
		{
			Version vGame, vMinimum;
			bool vOld = Version.TryParse(aVersion, out vGame) && Version.TryParse(aStore.MinimumVersion, out vMinimum) && vGame < vMinimum;
			return vOld ? MUST_UPGRADE : OK;
		}

		// The accounts that the leaderboard ranks, best first (ties by name).
		static List<Account> Ranked(Store aStore)
		{
			List<Account> vRanked = aStore.Accounts.FindAll(a => !a.Guest);
			vRanked.Sort((a, b) => a.Player.Score != b.Player.Score ? b.Player.Score.CompareTo(a.Player.Score) : string.CompareOrdinal(a.Player.Name, b.Player.Name));
			return vRanked;
		}

		// A copy of the player's public part, with the rank filled in.
		static Profile View(Store aStore, Account aAccount)
		{
			Profile vPlayer = aAccount.Player;
			return new Profile
			{
				Name = vPlayer.Name, Clan = vPlayer.Clan, Country = vPlayer.Country, Score = vPlayer.Score,
				Kills = vPlayer.Kills, Deaths = vPlayer.Deaths, Headshots = vPlayer.Headshots, GamesPlayed = vPlayer.GamesPlayed,
				Rank = aAccount.Guest ? 0 : Ranked(aStore).IndexOf(aAccount) + 1
			};
		}

		static void Answer(Action<int, Session> aDone, int aStatus, Store aStore, Account aAccount)
		{
			Session vSession = aAccount == null ? null : new Session { Player = View(aStore, aAccount), BonusSession = aStore.BonusSession };
			ServerRunner.Later(() => aDone(aStatus, vSession));
		}
	}

	// The hidden object whose Update hands the stand-in servers' answers (this one's, the app store's) back on a
	// later frame.
	class ServerRunner : MonoBehaviour
	{
		static ServerRunner sInstance;

		readonly List<KeyValuePair<int, Action>> mPending = new List<KeyValuePair<int, Action>>();

		public static void Later(Action aAction)
		{
			if (sInstance == null)
			{
				GameObject vObject = new GameObject("GameServer");
				DontDestroyOnLoad(vObject);
				sInstance = vObject.AddComponent<ServerRunner>();
			}
			sInstance.mPending.Add(new KeyValuePair<int, Action>(Time.frameCount, aAction));
		}

		void Update()
		{
			List<KeyValuePair<int, Action>> vDue = mPending.FindAll(p => p.Key < Time.frameCount);
			mPending.RemoveAll(p => p.Key < Time.frameCount);
			foreach (KeyValuePair<int, Action> p in vDue)
			{
				p.Value();
			}
		}
	}
}
