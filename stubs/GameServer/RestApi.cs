// Stand-in for the game server's REST side (outside service): /api (init, merge, payment checks), /stats, /resources images, /xpromo,
// and the game backend's Open Graph posts (/service_og_post.php/<action>), which the engine stand-in's WWW sends here.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
	public class RestAnswer
	{
		public int Status = 200;
		public string ContentType = "application/json";
		public byte[] Body;

		public static RestAnswer Text(int status, string contentType, string text)
		{
			return new RestAnswer { Status = status, ContentType = contentType, Body = Encoding.UTF8.GetBytes(text) };
		}
	}

	public class RestApi
	{
		State _state;
		public string Secret;

		public RestApi(State state, string secret)
		{
			_state = state;
			Secret = secret;
		}

		public static string Md5(string s)
		{
			byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(s));
			return string.Concat(hash.Select(b => b.ToString("x2")));
		}

		// "/a/1/b/2" -> {a:1, b:2}
		static Dictionary<string, string> Pairs(string[] parts, int from)
		{
			Dictionary<string, string> d = new Dictionary<string, string>();
			for (int i = from; i + 1 < parts.Length; i += 2) d[parts[i]] = Uri.UnescapeDataString(parts[i + 1]);
			return d;
		}

		static RestAnswer Error(int status, string message)
		{
			JsonObject o = new JsonObject { ["error"] = message };
			return RestAnswer.Text(status, "application/json", o.ToJsonString());
		}

		static string Get(Dictionary<string, string> d, string key)
		{
			string v;
			return d.TryGetValue(key, out v) ? v : null;
		}

		// path without the query; origin = "http://host:port" as the game called it
		public RestAnswer Handle(string method, string path, Dictionary<string, string> form, string origin)
		{
			string[] parts = path.Trim('/').Split('/');
			if (parts.Length >= 2 && parts[0] == "api") {
				switch (parts[1]) {
					case "initMobi": return InitMobi(Pairs(parts, 2), origin);
					case "init": return InitFb(Pairs(parts, 2), origin);
					case "mobileFbMerge": return Merge(Pairs(parts, 2));
					case "verifyAndroidMobilePayments": return Verify(form, true);
					case "verifyAndroidPayments": return Verify(form, false);
				}
				return Error(404, "unknown api call " + parts[1]);
			}
			if (parts.Length == 2 && parts[0] == "stats" && method == "POST") {
				string fields = string.Join("&", form.Select(kv => kv.Key + "=" + kv.Value));
				_state.Stats.Add(parts[1] + " " + fields);
				JsonObject o = new JsonObject { ["status"] = "ok", ["method"] = parts[1], ["count"] = _state.Stats.Count };
				return RestAnswer.Text(200, "application/json", o.ToJsonString());
			}
			if (parts.Length == 2 && parts[0] == "service_og_post.php" && method == "POST") {
				string fields = string.Join("&", form.Select(kv => kv.Key + "=" + kv.Value));
				_state.OgPosts.Add(parts[1] + " " + fields);
				return RestAnswer.Text(200, "application/json", new JsonObject { ["status"] = "ok", ["action"] = parts[1] }.ToJsonString());
			}
			if (parts.Length == 4 && parts[0] == "resources") {
				return new RestAnswer { ContentType = "image/png", Body = BlankPng(64, 64) };
			}
			if (parts.Length == 2 && parts[0] == "xpromo") {
				JsonNode game = _state.Xpromo[parts[1]];
				return RestAnswer.Text(200, "application/json", game == null ? "null" : game.ToJsonString());
			}
			return Error(404, "not found " + path);
		}

		RestAnswer InitMobi(Dictionary<string, string> p, string origin)
		{
			string deviceId = Get(p, "device_id");
			if (deviceId == null || Get(p, "hash") != Md5(deviceId + Secret)) return Error(403, "wrong hash");
			return InitAnswer(_state.GuestPlayer(deviceId), origin);
		}

		RestAnswer InitFb(Dictionary<string, string> p, string origin)
		{
			string uid = Get(p, "uid"), token = Get(p, "token");
			if (uid == null || token == null || Get(p, "hash") != Md5(uid + token + Secret)) return Error(403, "wrong hash");
			return InitAnswer(_state.FacebookPlayer(uid, token), origin);
		}

		RestAnswer InitAnswer(Player player, string origin)
		{
			bool isBonus;
			int consecutive;
			_state.DailyBonus(player, out isBonus, out consecutive);
			JsonArray packages = new JsonArray();
			foreach (PackageData k in _state.Packages) {
				packages.Add(new JsonObject { ["id"] = k.Id.ToString(), ["title"] = k.Title, ["currency"] = k.Currency.ToString(), ["description"] = k.Description });
			}
			JsonObject o = new JsonObject {
				["gameServer"] = origin + "/gateway.php",
				["userData"] = new JsonObject { ["userId"] = player.UserId },
				["dailyBonus"] = new JsonObject { ["isBonus"] = isBonus ? "1" : "0", ["consecutive"] = consecutive.ToString() },
				["livesXpromoUrl"] = origin + "/xpromo/",
				["paymentPackages"] = packages
			};
			return RestAnswer.Text(200, "application/json", o.ToJsonString());
		}

		RestAnswer Merge(Dictionary<string, string> p)
		{
			string uid = Get(p, "uid"), token = Get(p, "token"), deviceId = Get(p, "device_id");
			if (uid == null || token == null || deviceId == null || Get(p, "hash") != Md5(uid + token + Secret)) return Error(403, "wrong hash");
			Player fb = _state.Merge(deviceId, uid, token);
			JsonObject o = new JsonObject { ["userData"] = true, ["userId"] = fb.UserId, ["maxLevel"] = fb.MaxLevel };
			return RestAnswer.Text(200, "application/json", o.ToJsonString());
		}

		// Form: device_id (guest) or token+uid (Facebook), hash, order_id, package_id (server id), json_sig, signature. Answers XML.
		RestAnswer Verify(Dictionary<string, string> form, bool guest)
		{
			Player player = null;
			if (guest) {
				string deviceId = Get(form, "device_id");
				if (deviceId == null || Get(form, "hash") != Md5(deviceId + Secret)) return XmlError(403, "wrong hash");
				_state.Players.TryGetValue(deviceId, out player);
			} else {
				string uid = Get(form, "uid"), token = Get(form, "token");
				if (uid == null || token == null || Get(form, "hash") != Md5(uid + token + Secret)) return XmlError(403, "wrong hash");
				_state.Players.TryGetValue(uid, out player);
			}
			if (player == null) return XmlError(404, "unknown player");
			int packageId;
			if (!int.TryParse(Get(form, "package_id"), out packageId)) return XmlError(400, "no package_id");
			string orderId = Get(form, "order_id") ?? "";
			string error = _state.CreditPackage(player, packageId, orderId);
			if (error != null) return XmlError(400, error);
			string xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<response><status>ok</status>"
				+ "<order_id>" + Escape(orderId) + "</order_id><package_id>" + packageId + "</package_id>"
				+ "<coins>" + player.Coins + "</coins><cash>" + player.Cash + "</cash>"
				+ "<lifeSlots>" + player.LifeSlots + "</lifeSlots><freeLives>" + _state.FreeLivesSeconds(player) + "</freeLives></response>";
			return RestAnswer.Text(200, "text/xml", xml);
		}

		static RestAnswer XmlError(int status, string message)
		{
			return RestAnswer.Text(status, "text/xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<response><status>error</status><error>" + Escape(message) + "</error></response>");
		}

		static string Escape(string s)
		{
			return s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
		}

		// A blank (light grey) PNG, made here: signature, IHDR, one IDAT (zlib), IEND.
		public static byte[] BlankPng(int width, int height)
		{
			MemoryStream raw = new MemoryStream();
			for (int y = 0; y < height; y++) {
				raw.WriteByte(0); // no filter
				for (int x = 0; x < width * 3; x++) raw.WriteByte(0xC0);
			}
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw.ToArray(), 0, (int)raw.Length);

			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			byte[] ihdr = new byte[13];
			BigEndian(ihdr, 0, (uint)width);
			BigEndian(ihdr, 4, (uint)height);
			ihdr[8] = 8;  // bit depth
			ihdr[9] = 2;  // colour type RGB
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void BigEndian(byte[] b, int at, uint v)
		{
			b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] len = new byte[4];
			BigEndian(len, 0, (uint)data.Length);
			s.Write(len, 0, 4);
			byte[] typeAndData = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			s.Write(typeAndData, 0, typeAndData.Length);
			byte[] crc = new byte[4];
			BigEndian(crc, 0, Crc32(typeAndData));
			s.Write(crc, 0, 4);
		}

		static uint Crc32(byte[] data)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in data) {
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return ~crc;
		}
	}
}
