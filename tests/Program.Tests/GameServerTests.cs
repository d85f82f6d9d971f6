// Tests of the game server's stand-in (stubs/GameServer): each call made as the game makes it (AMFRequest through RemoteManager,
// REST addresses built as ApplicationInitCommand builds them, forms as the shop pop-ups fill them), and the server's state after it.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Amf;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in the Engine collection run one at a time, since EngineHost and the global AMF header are
/// shared.
/// </summary>
[Collection("Engine")]
public class GameServerTests : IDisposable
{
	const string Device = "device-42";
	GameServer.Server _server;
	string _api;
	/// <summary>
	/// Empty until GuestInit reads it from the init answer; every Amf call needs it set first.
	/// </summary>
	string _gateway;

	/// <summary>
	/// Each test gets a fresh engine and its own server on a free port, and Dispose stops both.
	/// </summary>
	public GameServerTests()
	{
		EngineHost.Reset();
		int port = Ports.Free();
		_server = new GameServer.Server();
		_server.Start(port);
		_api = "http://localhost:" + port + "/api";
	}

	public void Dispose()
	{
		_server.Stop();
		EngineHost.Reset();
	}

	static string Md5(string s)
	{
		StringBuilder sb = new StringBuilder();
		// Lower-case hex MD5 of the UTF-8 bytes, the form the server's hash checks compare
		// against.
		foreach (byte b in MD5.HashData(Encoding.UTF8.GetBytes(s))) sb.Append(b.ToString("x2"));
		return sb.ToString();
	}

	// RemoteManagerSimple, as ApplicationInitCommand / the shop pop-ups use it; frames run until it answers.
	string Rest(string url, WWWForm form, out string error)
	{
		// Each call makes a new GameObject whose handlers set ok or fail. After 100 frames with no
		// answer, both the result and the error are null.
		RemoteManagerSimple simple = new GameObject("rest").AddComponent<RemoteManagerSimple>();
		string ok = null, fail = null;
		simple.url = url;
		simple.form = form;
		simple.SuccesHandler += d => ok = d;
		simple.FailHandler += d => fail = d;
		simple.Call();
		for (int i = 0; i < 100 && ok == null && fail == null; i++) EngineHost.Frame();
		error = fail;
		return ok;
	}

	// The guest init, its address built as ApplicationInitCommand.InitApiCall builds it.
	JsonNode GuestInit()
	{
		// The hash is MD5 of the device id joined to a shared key, and a wrong hash is refused, as
		// the first test shows.
		string url = _api + "/initMobi/device_id/" + Device + "/hash/" + Md5(Device + "atlantis-local-secret")
			+ "/isNewUser/1/deviceOS/Android/format/json";
		string error;
		JsonNode json = JsonNode.Parse(Rest(url, null, out error));
		// Stores the AMF gateway and installs the global header for this user; every later Amf
		// call relies on both.
		_gateway = (string)json["gameServer"];
		AmfHeaderData((string)json["userData"]["userId"], "mobi");
		return json;
	}

	static void AmfHeaderData(string userId, string userType)
	{
		Amf3Object data = new Amf3Object();
		data["userId"] = userId;
		data["userType"] = userType;
		data["app_ver"] = "1.0";
		// A global header, so it goes with every AMFRequest made afterwards until it is replaced.
		AMFRequest.addGlobalHeader("data", false, data);
	}

	// An AMFRequest through a RemoteManager; returns the answer's body.Content, or null with failed = true.
	object Amf(string service, string method, Amf3Array args, out bool failed)
	{
		RemoteManager remote = new GameObject("remote").AddComponent<RemoteManager>();
		remote.AddHeader("Content-Type", "application/x-amf");
		remote.url = _gateway;
		AMFRequest request = new AMFRequest(service, method, args);
		object content = null;
		bool done = false, fail = false;
		// The handlers are attached before Call, and either one sets done, which ends the frame
		// loop.
		request.successHandler += d => { content = ((AMFResponse)d).body.Content; done = true; };
		request.failHandler += d => { fail = true; done = true; };
		remote.Call(request);
		for (int i = 0; i < 100 && !done; i++) EngineHost.Frame();
		// Fails the test when neither handler runs within 100 frames.
		Assert.True(done);
		failed = fail;
		return content;
	}

	object Amf(string service, string method, params object[] args)
	{
		Amf3Array body = new Amf3Array();
		// The params arguments become the body's dense array in order; a single Amf3Array argument
		// stays one element.
		body.DenseArray.AddRange(args);
		bool failed;
		object content = Amf(service, method, body, out failed);
		Assert.False(failed, service + "." + method + " failed");
		return content;
	}

	bool AmfFails(string service, string method, params object[] args)
	{
		Amf3Array body = new Amf3Array();
		body.DenseArray.AddRange(args);
		bool failed;
		Amf(service, method, body, out failed);
		return failed;
	}

	static Amf3Array Assoc(string key, object value)
	{
		Amf3Array a = new Amf3Array();
		a.AssociativeArray[key] = value;
		return a;
	}

	[Fact]
	public void GuestInitAnswersRestAndAmfAndWrongHashIsRefused()
	{
		string error;
		// The hash 0123 doesn't match, so the call fails with an error and no player is created.
		Assert.Null(Rest(_api + "/initMobi/device_id/" + Device + "/hash/0123/isNewUser/1/deviceOS/Android/format/json", null, out error));
		Assert.NotNull(error);
		Assert.Empty(_server.Players);

		JsonNode json = GuestInit();
		Assert.Equal(_server.BaseUrl + "/gateway.php", _gateway);
		Assert.Equal("1", (string)json["dailyBonus"]["isBonus"]);
		Assert.Equal(_server.BaseUrl + "/xpromo/", (string)json["livesXpromoUrl"]);
		Assert.Equal(16, json["paymentPackages"].AsArray().Count);
		GameServer.Player player = _server.Players[Device];
		Assert.Equal(player.UserId, (string)json["userData"]["userId"]);

		_server.LevelsVersion = "7";
		// LevelsVersion is set before the call so that it shows up in the returned config.
		object init = Amf("InitService", "getGameData", new Amf3Array().DenseArray, "en", 0, "1.0");
		Assert.Equal("Connection Problem", ((Amf3Array)Resolver.Resolve(init, "locale")).AssociativeArray["connection_problem_title"]);
		Amf3Array config = (Amf3Array)Resolver.Resolve(init, "config");
		Assert.Equal("7", config.AssociativeArray["LEVELS_VERSION"]);
		// Number types matter here: free_life_time is read as an int and points_coefficient as a
		// double.
		Assert.IsType<int>(config.AssociativeArray["free_life_time"]);
		Assert.IsType<double>(config.AssociativeArray["points_coefficient"]);
		Assert.Equal(player.UserId, ((Amf3Object)Resolver.Resolve(init, "userData"))["userId"]);
		Assert.Equal(5.0, ((Amf3Array)Resolver.Resolve(init, "lives")).AssociativeArray["lives"]);
		Amf3Array levels = (Amf3Array)Resolver.Resolve(init, "levels");
		Assert.Equal(4, levels.DenseArray.Count); // area 1 only
		LevelVO level = new LevelVO();
		level.FillData(levels.DenseArray[0]);
		Assert.Equal(1, level.number);
		Assert.Contains("\"goal\"", level.properties);
		Assert.Equal(3, ((Amf3Array)Resolver.Resolve(init, "areas")).DenseArray.Count);
		// An unknown service or method fails the call.
		Assert.True(AmfFails("NoService", "noMethod"));
	}

	[Fact]
	public void LivesAreRemovedAndRefillOverTime()
	{
		GuestInit();
		double now = 1000000;
		// Server time is a closure over now, so advancing now moves the clock without waiting.
		_server.State.Clock = () => now;
		_server.Players[Device].LivesTime = now;
		object removed = Amf("LiveService", "removeLife");
		Assert.Equal(4.0, ((Amf3Array)Resolver.Resolve(removed, "lives")).AssociativeArray["lives"]);
		now += 900; // half of free_life_time
		object lives = Amf("LiveService", "getLives");
		// 900 of the 1800 seconds a life takes gives half a life, 4 + 0.5 = 4.5; another 900
		// brings the count to 5.0.
		Assert.Equal(4.5, (double)Resolver.Resolve(lives, "lives"));
		Assert.Equal(5, (int)Resolver.Resolve(lives, "lifeSlots"));
		now += 900;
		Assert.Equal(5.0, (double)Resolver.Resolve(Amf("LiveService", "getLives"), "lives"));
	}

	[Fact]
	public void StoreBuysRemovesAndAddsCashCoins()
	{
		GuestInit();
		GameServer.Player player = _server.Players[Device];
		int cash = player.Cash;
		Amf("StoreService", "purchaseItems", Assoc("deck_joker", 1), true);            // JokerContainer
		Assert.Equal(cash - 2, player.Cash);
		Assert.Equal(1, player.Items["deck_joker"]);
		Amf("StoreService", "removeItems", Assoc("deck_joker", 0), false);             // EndBoosterPopUp: quantity left
		Assert.Equal(0, player.Items["deck_joker"]);
		Amf("StoreService", "addCashCoins", 1, 30);                                   // BonusDaily
		// Buying the joker spent 2 and the daily bonus added 1, so the net is one less than at the
		// start.
		Assert.Equal(cash - 1, player.Cash);
		Assert.True(AmfFails("StoreService", "purchaseItems", Assoc("double_coins", 5))); // 200 cash: too dear
		// The refused purchase adds no items.
		Assert.Equal(0, player.Items["double_coins"]);
	}

	[Fact]
	public void SavingLevelsAdvancesAndClaimAreaOwnsTheNextArea()
	{
		GuestInit();
		GameServer.Player player = _server.Players[Device];
		// Level 1 with score 700 and 2 stars, as HighScoresString "700-2" shows; the last
		// argument's items are added to the player's items.
		object saved = Amf("UserService", "saveUserData", 1, 700, 2, 0f, 0f, 0, Assoc("wild_card_1", 1));
		Assert.True((bool)Resolver.Resolve(saved, "hasAdvancedLevel"));
		// goldWon is compared as text, so the number type it comes back as doesn't matter.
		Assert.Equal("20", Resolver.Resolve(saved, "goldWon").ToString());
		Assert.Equal(2, player.MaxLevel);
		Assert.Equal("700-2", player.HighScoresString());
		Assert.Equal(1, player.Items["wild_card_1"]);
		// Levels 2 and 3 are saved, then 4; saving 4 doesn't advance the player.
		for (int n = 2; n <= 3; n++) Amf("UserService", "saveUserData", n, 400, 1, 0f, 0f, 0, new Amf3Array());
		saved = Amf("UserService", "saveUserData", 4, 400, 1, 0f, 0f, 0, new Amf3Array());
		Assert.False((bool)Resolver.Resolve(saved, "hasAdvancedLevel")); // level 5 is in area 2, not owned yet
		// Area 3 can't be claimed before area 2.
		Assert.True(AmfFails("StoreService", "claimArea", 3));
		object claimed = Amf("StoreService", "claimArea", 2);                         // Intro.ClaimArea
		Amf3Array next = (Amf3Array)Resolver.Resolve(claimed, "nextAreaLevels");
		Assert.Equal(new object[] { 5, 6 }, new object[] { ((Amf3Object)next.DenseArray[0])["number"], ((Amf3Object)next.DenseArray[1])["number"] });
		Assert.Contains(2, player.AreasOwned);
		// Claiming area 2 moves MaxLevel from 4 to 5, the first level it returns.
		Assert.Equal(5, player.MaxLevel);
	}

	[Fact]
	public void FacebookInitMergeAndPaymentChecks()
	{
		GuestInit();
		_server.Players[Device].Coins = 777;
		string uid = "10001", token = "tok";
		// The Facebook hash is MD5 of uid, token and the shared key, in that order.
		string hash = Md5(uid + token + "atlantis-local-secret");
		string error;
		string merged = Rest(_api + "/mobileFbMerge/uid/" + uid + "/token/" + token + "/hash/" + hash + "/device_id/" + Device + "/format/json", null, out error);
		Assert.True((bool)JsonNode.Parse(merged)["userData"]);
		// The merge moves the device player, with its coins, under the uid key.
		Assert.False(_server.Players.ContainsKey(Device));
		Assert.Equal(777, _server.Players[uid].Coins);
		// A bad hash is refused on init as well as on initMobi.
		Assert.Null(Rest(_api + "/init/uid/" + uid + "/token/" + token + "/hash/bad/isNewUser/0/deviceOS/Android/format/json", null, out error));
		string init = Rest(_api + "/init/uid/" + uid + "/token/" + token + "/hash/" + hash + "/isNewUser/0/deviceOS/Android/format/json", null, out error);
		Assert.Equal(_server.BaseUrl + "/gateway.php", (string)JsonNode.Parse(init)["gameServer"]);

		WWWForm form = new WWWForm();                                                   // BuyCoins, Facebook user
		form.AddField("token", token);
		form.AddField("uid", uid);
		form.AddField("hash", hash);
		form.AddField("order_id", "GPA.1");
		form.AddField("package_id", "3");
		form.AddField("json_sig", "{}");
		form.AddField("signature", "sig");
		Assert.Contains("<status>ok</status>", Rest(_api + "/verifyAndroidPayments/format/xml", form, out error));
		// Package 3 adds 500 coins.
		Assert.Equal(777 + 500, _server.Players[uid].Coins);
		// Posting the same order_id again is refused and adds no coins.
		Assert.Null(Rest(_api + "/verifyAndroidPayments/format/xml", form, out error)); // the same order again
		Assert.Equal(777 + 500, _server.Players[uid].Coins);
	}

	[Fact]
	public void StatsResourcesAndCrossPromotion()
	{
		GuestInit();
		WWWForm stats = new WWWForm();
		stats.AddField("helper_id", "undo_it");
		stats.AddField("level_id", 3);
		string error;
		Rest(_server.BaseUrl + "/stats/post_helper", stats, out error);
		// The server records each stats post as the last part of its path plus its form fields.
		Assert.Equal("post_helper helper_id=undo_it&level_id=3", _server.State.Stats[0]);
		// Resources sit beside the gateway; the image is polled frame by frame with no frame limit
		// until it is done.
		WWW image = new WWW(_gateway.Replace("/gateway.php", "/resources") + "/MapBackgrounds_03_2015/android800/map03.jpg");
		while (!image.isDone) EngineHost.Frame();
		Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, new byte[] { image.bytes[0], image.bytes[1], image.bytes[2], image.bytes[3] });
		JsonNode promo = JsonNode.Parse(Rest(_server.BaseUrl + "/xpromo/android", null, out error));
		Assert.Equal("solitaire_atlantis_2", (string)promo["game_name"]);
	}
}
