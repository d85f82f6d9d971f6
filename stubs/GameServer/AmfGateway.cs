// Stand-in for the game server's AMF gateway (outside service, POST /gateway.php): reads the AMF0 request, runs "Service.method", answers one AMF body.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Amf;

namespace GameServer
{
	public class AmfGateway
	{
		State _state;

		public AmfGateway(State state)
		{
			_state = state;
		}

		class CallError : Exception
		{
			public CallError(string message) : base(message) {}
		}

		// Where this server is reached ("http://localhost:port"): a Facebook player's photo is a blank image under its /resources.
		public string BaseUrl = "";

		// The target of the last call handled (Service.method), for the server's log.
		public string LastTarget;

		// Returns the AMF answer; ok is false when the call was refused (the HTTP status then says so, and the game's failHandler runs).
		public byte[] Handle(byte[] request, out bool ok)
		{
			AmfParser parser = new AmfParser(new MemoryStream(request));
			short version = parser.ReadInt16();
			short headerCount = parser.ReadInt16();
			List<AmfHeader> headers = new List<AmfHeader>();
			for (int i = 0; i < headerCount; i++) headers.Add(AmfHeader.Read(parser));
			short bodyCount = parser.ReadInt16();
			AmfBody body = bodyCount > 0 ? AmfBody.Read(parser) : new AmfBody { Target = "", Response = "/0" };

			LastTarget = body.Target;
			AmfBody answer = new AmfBody { Response = "null" };
			try {
				answer.Content = Dispatch(headers.FirstOrDefault(h => h.Name == "data"), body.Target, Args(body.Content));
				answer.Target = body.Response + "/onResult";
				ok = true;
			} catch (CallError e) {
				Amf3Object fault = new Amf3Object();
				fault["code"] = "Server.Error";
				fault["description"] = e.Message;
				answer.Content = fault;
				answer.Target = body.Response + "/onStatus";
				ok = false;
			}
			MemoryStream ms = new MemoryStream();
			AmfWriter writer = new AmfWriter(ms);
			writer.WriteInt16(version);
			writer.WriteInt16(0);
			writer.WriteInt16(1);
			writer.Write(answer);
			return ms.ToArray();
		}

		static List<object> Args(object content)
		{
			if (content is Amf3Array) return ((Amf3Array)content).DenseArray;
			if (content is List<object>) return (List<object>)content;
			if (content is object[]) return ((object[])content).ToList();
			return new List<object>();
		}

		object Dispatch(AmfHeader header, string target, List<object> args)
		{
			Amf3Object data = header != null ? header.Value as Amf3Object : null;
			if (data == null) throw new CallError("missing header 'data'");
			string userId = data["userId"] as string;
			string userType = data["userType"] as string;
			Player p = _state.FindByUserId(userId, userType);
			if (p == null) throw new CallError("unknown user " + userId + " (" + userType + ")");

			switch (target) {
				case "InitService.getGameData": return GetGameData(p, args);
				case "LiveService.removeLife":
					if (!_state.RemoveLife(p)) throw new CallError("no lives");
					return Obj("lives", LivesArray(p));
				case "LiveService.getLives": {
					Amf3Array lives = LivesArray(p);
					Amf3Object answer = new Amf3Object();
					foreach (KeyValuePair<string, object> kv in lives.AssociativeArray) answer[kv.Key] = kv.Value;
					return answer;
				}
				case "StoreService.purchaseItems": {
					string error = _state.Purchase(p, Quantities(Arg(args, 0)));
					if (error != null) throw new CallError(error);
					return Wallet(p);
				}
				case "StoreService.removeItems": {
					string error = _state.RemoveItems(p, Quantities(Arg(args, 0)));
					if (error != null) throw new CallError(error);
					return Wallet(p);
				}
				case "StoreService.addCashCoins":
					p.Cash += Int(Arg(args, 0));
					p.Coins += Int(Arg(args, 1));
					return Wallet(p);
				case "StoreService.claimArea": {
					List<LevelData> levels;
					string error = _state.ClaimArea(p, Int(Arg(args, 0)), out levels);
					if (error != null) throw new CallError(error);
					Amf3Array next = new Amf3Array();
					foreach (LevelData l in levels) next.DenseArray.Add(Level(l));
					Amf3Object answer = Obj("nextAreaLevels", next);
					answer["maxLevel"] = p.MaxLevel;
					return answer;
				}
				case "UserService.saveUserData": {
					List<string> wildCards = new List<string>();
					Amf3Array wc = Arg(args, 6) as Amf3Array;
					if (wc != null) wildCards.AddRange(wc.AssociativeArray.Keys);
					bool advanced;
					int gold;
					_state.SaveLevel(p, Int(Arg(args, 0)), Int(Arg(args, 1)), Int(Arg(args, 2)), Int(Arg(args, 3)), Int(Arg(args, 4)),
						Int(Arg(args, 5)), wildCards, out advanced, out gold);
					Amf3Object answer = Obj("hasAdvancedLevel", advanced);
					answer["goldWon"] = gold;
					answer["maxLevel"] = p.MaxLevel;
					return answer;
				}
			}
			throw new CallError("unknown call " + target);
		}

		static object Arg(List<object> args, int i)
		{
			if (i >= args.Count) throw new CallError("missing argument " + i);
			return args[i];
		}

		static int Int(object value)
		{
			if (value is int || value is double || value is float || value is long || value is short) return (int)Math.Round(Convert.ToDouble(value));
			int n;
			if (value is string && int.TryParse((string)value, out n)) return n;
			throw new CallError("not a number: " + value);
		}

		static Dictionary<string, int> Quantities(object value)
		{
			Amf3Array array = value as Amf3Array;
			Amf3Object obj = value as Amf3Object;
			Dictionary<string, int> result = new Dictionary<string, int>();
			if (array != null) foreach (KeyValuePair<string, object> kv in array.AssociativeArray) result[kv.Key] = Int(kv.Value);
			else if (obj != null) foreach (KeyValuePair<string, object> kv in obj.Properties) result[kv.Key] = Int(kv.Value);
			else throw new CallError("items expected");
			return result;
		}

		static Amf3Object Obj(string key, object value)
		{
			Amf3Object o = new Amf3Object();
			o[key] = value;
			return o;
		}

		Amf3Array LivesArray(Player p)
		{
			Amf3Array lives = new Amf3Array();
			lives.AssociativeArray["lives"] = (double)_state.CurrentLives(p);
			lives.AssociativeArray["lifeSlots"] = p.LifeSlots;
			lives.AssociativeArray["freeLives"] = _state.FreeLivesSeconds(p);
			return lives;
		}

		Amf3Object Wallet(Player p)
		{
			Amf3Object o = new Amf3Object();
			o["cash"] = p.Cash;
			o["coins"] = p.Coins;
			o["items"] = Items(p);
			return o;
		}

		Amf3Array Items(Player p)
		{
			Amf3Array items = new Amf3Array();
			foreach (ItemData i in _state.Items) {
				Amf3Object o = new Amf3Object();
				o["id"] = i.Id;
				o["name"] = i.Name;
				o["description"] = i.Description;
				o["price"] = i.Price;
				o["level"] = i.Level;
				o["quantity"] = p.Items.ContainsKey(i.Name) ? p.Items[i.Name] : 0;
				items.DenseArray.Add(o);
			}
			return items;
		}

		static Amf3Object Level(LevelData l)
		{
			Amf3Object o = new Amf3Object();
			o["number"] = l.Number;
			o["area"] = l.Area;
			Amf3Array stars = new Amf3Array();
			foreach (int s in l.Stars) stars.DenseArray.Add(s);
			o["stars"] = stars;
			o["properties"] = l.Properties;
			return o;
		}

		Amf3Object User(Player p)
		{
			Amf3Object o = new Amf3Object();
			o["userId"] = p.UserId;
			o["username"] = p.Username;
			o["photoPath"] = p.PhotoPath == "" && p.UserType == "fb" ? BaseUrl + "/resources/avatars/square/" + p.UserId : p.PhotoPath;
			o["value"] = 0;
			o["treasures"] = p.Treasures;
			o["overallScore"] = p.OverallScore;
			o["maxLevel"] = p.MaxLevel;
			o["highScores"] = p.HighScoresString();
			o["currentLevel"] = p.CurrentLevel;
			o["coins"] = p.Coins;
			o["cash"] = p.Cash;
			return o;
		}

		// args: [[], language, area the game has levels cached up to, app version]
		object GetGameData(Player p, List<object> args)
		{
			string language = args.Count > 1 ? args[1] as string : null;
			Amf3Object answer = new Amf3Object();

			Amf3Array locale = new Amf3Array();
			foreach (KeyValuePair<string, string> t in _state.Texts["en"]) locale.AssociativeArray[t.Key] = t.Value;
			if (language != null && _state.Texts.ContainsKey(language)) {
				foreach (KeyValuePair<string, string> t in _state.Texts[language]) locale.AssociativeArray[t.Key] = t.Value;
			}
			answer["locale"] = locale;
			answer["items"] = Items(p);

			Amf3Array config = new Amf3Array();
			foreach (KeyValuePair<string, JsonNode> kv in _state.Config) {
				JsonValue v = kv.Value.AsValue();
				string raw = v.ToJsonString();
				if (raw.StartsWith("\"")) config.AssociativeArray[kv.Key] = (string)v;
				else if (raw.Contains(".")) config.AssociativeArray[kv.Key] = (double)v;
				else config.AssociativeArray[kv.Key] = (int)v;
			}
			config.AssociativeArray["LEVELS_VERSION"] = _state.LevelsVersion;
			answer["config"] = config;

			answer["userData"] = User(p);

			Amf3Array friends = new Amf3Array();
			if (p.UserType == "fb") {
				foreach (Player f in _state.Players.Values) {
					if (f.UserType != "fb") continue; // the player's own entry too, as the game's server sends it
					Amf3Object o = User(f);
					friends.DenseArray.Add(o);
				}
			}
			answer["friends"] = friends;
			answer["lives"] = LivesArray(p);
			answer["timestamp"] = Math.Floor(_state.Now);

			Amf3Array gifts = new Amf3Array();
			foreach (KeyValuePair<string, double> g in p.GiftsReceived) {
				Amf3Object o = new Amf3Object();
				o["label"] = g.Key;
				o["quantity"] = 1;
				o["timestamp"] = g.Value;
				gifts.DenseArray.Add(o);
			}
			answer["gifts"] = gifts;

			// every level of the areas the player owns (the game keeps those above its cached ones)
			Amf3Array levels = new Amf3Array();
			foreach (LevelData l in _state.Levels.Where(l => p.AreasOwned.Contains(l.Area)).OrderBy(l => l.Number)) levels.DenseArray.Add(Level(l));
			answer["levels"] = levels;

			Amf3Array areas = new Amf3Array();
			foreach (AreaData a in _state.Areas) {
				Amf3Object o = new Amf3Object();
				o["number"] = a.Number;
				o["name"] = a.Name;
				o["description"] = a.Description;
				o["coinPrize"] = a.CoinPrize;
				o["cashPrize"] = a.CashPrize;
				o["value"] = a.Value;
				o["owned"] = p.AreasOwned.Contains(a.Number);
				areas.DenseArray.Add(o);
			}
			answer["areas"] = areas;
			return answer;
		}
	}
}
