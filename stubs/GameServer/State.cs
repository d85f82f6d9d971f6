// Stand-in for the game server's storage and rules (outside service): the players in memory, the data files, and every change a call makes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public class Player
	{
		public string Key;          // guest device id, or Facebook uid
		public string UserId;       // what the game sends back in the AMF header ("data".userId)
		public string UserType;     // "mobi" or "fb"
		public string Token = "";
		public string Username = "Guest";
		public string PhotoPath = "";
		public int Coins;
		public int Cash;
		public int Treasures;
		public int MaxLevel = 1;
		public int CurrentLevel = 1;
		public Dictionary<int, int> HiScores = new Dictionary<int, int>();  // level number -> best score
		public Dictionary<int, int> Stars = new Dictionary<int, int>();     // level number -> best stars
		public Dictionary<string, int> Items = new Dictionary<string, int>();
		public HashSet<int> AreasOwned = new HashSet<int>();
		public int LifeSlots;
		public double Lives;            // lives at LivesTime (a fraction: refilled part of the next life)
		public double LivesTime;
		public double UnlimitedUntil;   // unlimited lives until this time
		public long LastBonusDay = -1;
		public int ConsecutiveDays;
		public Dictionary<string, double> GiftsReceived = new Dictionary<string, double>(); // gift label -> time
		public List<string> Purchases = new List<string>(); // verified order ids

		public int OverallScore { get { return HiScores.Values.Sum(); } }

		// "score-stars" per level from level 1 up, as PlayerVO reads it (index = level - 1)
		public string HighScoresString()
		{
			if (HiScores.Count == 0) return "";
			int last = HiScores.Keys.Max();
			List<string> pairs = new List<string>();
			for (int n = 1; n <= last; n++) {
				int score = HiScores.ContainsKey(n) ? HiScores[n] : 0;
				int stars = Stars.ContainsKey(n) ? Stars[n] : 0;
				pairs.Add(score + "-" + stars);
			}
			return string.Join(",", pairs);
		}
	}

	public class LevelData
	{
		public int Number;
		public int Area;
		public int[] Stars;
		public string Properties;   // the JSON text that LevelVO.InitLevelData parses
	}

	public class AreaData
	{
		public int Number;
		public string Name;
		public string Description;
		public int CoinPrize;
		public int CashPrize;
		public int Value;
	}

	public class ItemData
	{
		public int Id;
		public string Name;
		public string Description;
		public int Price;
		public string Currency;   // "cash" or "coins"
		public int Level;
	}

	public class PackageData
	{
		public int Id;
		public string Title;
		public int Currency;      // the amount the package gives
		public string Description;
		public string Gives;      // coins, cash, unlimited_lives (Currency = days), life_slot, refill
	}

	public class State
	{
		public Dictionary<string, Player> Players = new Dictionary<string, Player>();
		public List<LevelData> Levels = new List<LevelData>();
		public List<AreaData> Areas = new List<AreaData>();
		public List<ItemData> Items = new List<ItemData>();
		public List<PackageData> Packages = new List<PackageData>();
		public Dictionary<string, Dictionary<string, string>> Texts = new Dictionary<string, Dictionary<string, string>>();
		public JsonObject Config;          // the values sent as the init answer's "config"
		public JsonObject ServerConfig;    // the server's own rules (start coins, lives, rewards)
		public JsonObject Xpromo;          // platform -> {game_name, text}
		public List<string> Stats = new List<string>();   // "method field=value&..." of each stats post
		public List<string> OgPosts = new List<string>(); // "action field=value&..." of each Open Graph post
		public string LevelsVersion;
		public Func<double> Clock = () => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0;
		int _nextMobiId = 1;

		public double Now { get { return Clock(); } }

		public State(string dataDir)
		{
			JsonObject levels = Load(dataDir, "levels.json");
			foreach (JsonNode a in levels["areas"].AsArray()) {
				Areas.Add(new AreaData { Number = (int)a["number"], Name = (string)a["name"], Description = (string)a["description"],
					CoinPrize = (int)a["coinPrize"], CashPrize = (int)a["cashPrize"], Value = (int)a["value"] });
			}
			foreach (JsonNode l in levels["levels"].AsArray()) {
				Levels.Add(new LevelData { Number = (int)l["number"], Area = (int)l["area"],
					Stars = l["stars"].AsArray().Select(s => (int)s).ToArray(), Properties = l["properties"].ToJsonString() });
			}
			foreach (JsonNode i in Load(dataDir, "items.json")["items"].AsArray()) {
				Items.Add(new ItemData { Id = (int)i["id"], Name = (string)i["name"], Description = (string)i["description"],
					Price = (int)i["price"], Currency = (string)i["currency"], Level = (int)i["level"] });
			}
			foreach (KeyValuePair<string, JsonNode> lang in Load(dataDir, "texts.json")) {
				Dictionary<string, string> texts = new Dictionary<string, string>();
				foreach (KeyValuePair<string, JsonNode> t in lang.Value.AsObject()) texts[t.Key] = (string)t.Value;
				Texts[lang.Key] = texts;
			}
			JsonObject config = Load(dataDir, "config.json");
			Config = config["config"].AsObject();
			ServerConfig = config["server"].AsObject();
			Xpromo = config["xpromo"].AsObject();
			foreach (JsonNode p in config["paymentPackages"].AsArray()) {
				Packages.Add(new PackageData { Id = (int)p["id"], Title = (string)p["title"], Currency = (int)p["currency"],
					Description = (string)p["description"], Gives = (string)p["gives"] });
			}
			LevelsVersion = (string)Config["LEVELS_VERSION"];
		}

		static JsonObject Load(string dir, string file)
		{
			return JsonNode.Parse(File.ReadAllText(Path.Combine(dir, file))).AsObject();
		}

		public int ServerInt(string key) { return (int)ServerConfig[key]; }
		public int RefillTime { get { return (int)Config["free_life_time"]; } }

		// ---- players ----

		public Player GuestPlayer(string deviceId)
		{
			Player p;
			if (!Players.TryGetValue(deviceId, out p)) {
				p = NewPlayer(deviceId, "mobi_" + (_nextMobiId++), "mobi");
			}
			return p;
		}

		public Player FacebookPlayer(string uid, string token)
		{
			Player p;
			if (!Players.TryGetValue(uid, out p)) {
				p = NewPlayer(uid, uid, "fb");
				p.Username = "Facebook user " + uid;
			}
			p.Token = token;
			return p;
		}

		Player NewPlayer(string key, string userId, string type)
		{
			Player p = new Player { Key = key, UserId = userId, UserType = type };
			p.Coins = ServerInt("start_coins");
			p.Cash = ServerInt("start_cash");
			p.LifeSlots = ServerInt("life_slots");
			p.Lives = p.LifeSlots;
			p.LivesTime = Now;
			p.AreasOwned.Add(Areas[0].Number);
			foreach (ItemData item in Items) p.Items[item.Name] = 0;
			Players[key] = p;
			return p;
		}

		// The player an AMF call is for: header "data" {userId, userType mobi|fb}.
		public Player FindByUserId(string userId, string userType)
		{
			foreach (Player p in Players.Values) {
				if (p.UserId == userId && (userType == null || p.UserType == userType)) return p;
			}
			return null;
		}

		// Guest -> Facebook: the guest's progress moves to the Facebook player (unless that one is further on).
		public Player Merge(string deviceId, string uid, string token)
		{
			Player guest;
			Players.TryGetValue(deviceId, out guest);
			bool existed = Players.ContainsKey(uid);
			Player fb = FacebookPlayer(uid, token);
			if (guest != null && guest.UserType == "mobi") {
				if (!existed || fb.MaxLevel < guest.MaxLevel) {
					fb.Coins = guest.Coins; fb.Cash = guest.Cash; fb.Treasures = guest.Treasures;
					fb.MaxLevel = guest.MaxLevel; fb.CurrentLevel = guest.CurrentLevel;
					fb.HiScores = guest.HiScores; fb.Stars = guest.Stars; fb.Items = guest.Items; fb.AreasOwned = guest.AreasOwned;
					fb.LifeSlots = guest.LifeSlots; fb.Lives = guest.Lives; fb.LivesTime = guest.LivesTime; fb.UnlimitedUntil = guest.UnlimitedUntil;
				}
				Players.Remove(deviceId);
			}
			return fb;
		}

		// Daily bonus: the first init of a day gives a bonus; consecutive days count 1..5 and start again.
		public void DailyBonus(Player p, out bool isBonus, out int consecutive)
		{
			long today = (long)Math.Floor(Now / 86400.0);
			isBonus = p.LastBonusDay != today;
			if (isBonus) {
				p.ConsecutiveDays = (p.LastBonusDay == today - 1 && p.ConsecutiveDays < 5) ? p.ConsecutiveDays + 1 : 1;
				p.LastBonusDay = today;
			}
			consecutive = p.ConsecutiveDays;
		}

		// ---- lives ----

		public double CurrentLives(Player p)
		{
			double lives = p.Lives + (Now - p.LivesTime) / RefillTime;
			return Math.Min(lives, p.LifeSlots);
		}

		public int FreeLivesSeconds(Player p)
		{
			return p.UnlimitedUntil > Now ? (int)Math.Ceiling(p.UnlimitedUntil - Now) : 0;
		}

		public bool RemoveLife(Player p)
		{
			double lives = CurrentLives(p);
			if (FreeLivesSeconds(p) > 0) return true;
			if (lives < 1) return false;
			p.Lives = lives - 1;
			p.LivesTime = Now;
			return true;
		}

		void SetLives(Player p, double lives)
		{
			p.Lives = lives;
			p.LivesTime = Now;
		}

		// ---- store ----

		public ItemData Item(string name)
		{
			return Items.FirstOrDefault(i => i.Name == name);
		}

		// Takes the items' price in cash or coins and adds them; null if done, else why not.
		public string Purchase(Player p, Dictionary<string, int> wanted)
		{
			int cash = 0, coins = 0;
			foreach (KeyValuePair<string, int> w in wanted) {
				ItemData item = Item(w.Key);
				if (item == null) return "unknown item " + w.Key;
				if (w.Value < 1) return "wrong quantity for " + w.Key;
				if (item.Currency == "cash") cash += item.Price * w.Value; else coins += item.Price * w.Value;
			}
			if (p.Cash < cash) return "not enough cash";
			if (p.Coins < coins) return "not enough coins";
			p.Cash -= cash;
			p.Coins -= coins;
			foreach (KeyValuePair<string, int> w in wanted) {
				p.Items[w.Key] = (p.Items.ContainsKey(w.Key) ? p.Items[w.Key] : 0) + w.Value;
			}
			return null;
		}

		// The game sends, per item, the quantity it has left after using some (EndBoosterPopUp: bought 1, used 1, sends 0).
		public string RemoveItems(Player p, Dictionary<string, int> left)
		{
			foreach (KeyValuePair<string, int> l in left) {
				if (Item(l.Key) == null) return "unknown item " + l.Key;
			}
			foreach (KeyValuePair<string, int> l in left) {
				int has = p.Items.ContainsKey(l.Key) ? p.Items[l.Key] : 0;
				p.Items[l.Key] = Math.Max(0, Math.Min(has, l.Value));
			}
			return null;
		}

		public List<LevelData> LevelsOfArea(int area)
		{
			return Levels.Where(l => l.Area == area).OrderBy(l => l.Number).ToList();
		}

		// Owns the next area when the player has finished the last level of the area before it; null if done, else why not.
		public string ClaimArea(Player p, int area, out List<LevelData> levels)
		{
			levels = LevelsOfArea(area);
			if (levels.Count == 0 || !Areas.Any(a => a.Number == area)) return "no area " + area;
			if (p.AreasOwned.Contains(area)) return null;
			if (!p.AreasOwned.Contains(area - 1)) return "area " + (area - 1) + " not owned";
			List<LevelData> before = LevelsOfArea(area - 1);
			int last = before[before.Count - 1].Number;
			if (!p.Stars.ContainsKey(last) || p.Stars[last] < 1) return "level " + last + " not finished";
			p.AreasOwned.Add(area);
			if (p.MaxLevel <= last) {
				p.MaxLevel = levels[0].Number;
				p.CurrentLevel = p.MaxLevel;
			}
			return null;
		}

		// saveUserData: best score and stars, cash/coins differences, chests, won wild cards, advancing to the next level. The game
		// saves only a won level, which gives back the life that its start took.
		public void SaveLevel(Player p, int level, int score, int stars, int coinsDiff, int cashDiff, int treasuresAdded,
			List<string> wildCards, out bool hasAdvanced, out int goldWon)
		{
			int oldStars = p.Stars.ContainsKey(level) ? p.Stars[level] : 0;
			if (!p.HiScores.ContainsKey(level) || score > p.HiScores[level]) p.HiScores[level] = score;
			if (stars > oldStars) p.Stars[level] = stars;
			else if (!p.Stars.ContainsKey(level)) p.Stars[level] = 0;
			goldWon = Math.Max(0, stars - oldStars) * ServerInt("gold_per_new_star");
			p.Coins += coinsDiff + goldWon;
			p.Cash += cashDiff;
			p.Treasures += treasuresAdded;
			foreach (string wc in wildCards) {
				if (Item(wc) != null) p.Items[wc] = 1;
			}
			hasAdvanced = false;
			LevelData next = Levels.FirstOrDefault(l => l.Number == level + 1);
			if (stars > 0 && level >= p.MaxLevel && next != null && p.AreasOwned.Contains(next.Area)) {
				p.MaxLevel = level + 1;
				hasAdvanced = true;
			}
			p.CurrentLevel = p.MaxLevel;
			SetLives(p, Math.Min(CurrentLives(p) + 1, p.LifeSlots));
		}

		// ---- payments ----

		// Credits a verified Google Play package; null if done, else why not.
		public string CreditPackage(Player p, int packageId, string orderId)
		{
			PackageData pack = Packages.FirstOrDefault(k => k.Id == packageId);
			if (pack == null) return "unknown package " + packageId;
			if (p.Purchases.Contains(orderId)) return "order already credited " + orderId;
			p.Purchases.Add(orderId);
			switch (pack.Gives) {
				case "coins": p.Coins += pack.Currency; break;
				case "cash": p.Cash += pack.Currency; break;
				case "unlimited_lives":
					p.UnlimitedUntil = Math.Max(p.UnlimitedUntil, Now) + pack.Currency * 86400.0;
					SetLives(p, p.LifeSlots);
					break;
				case "life_slot":
					double lives = CurrentLives(p);
					p.LifeSlots += pack.Currency;
					SetLives(p, lives);
					break;
				case "refill": SetLives(p, p.LifeSlots); break;
			}
			return null;
		}
	}
}
