// Jobs F1 to F3: Facebook friends' scores, lives sent as gifts and accepted, and the Open Graph posts, with the Facebook stand-in.
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Runs in the Engine collection with the other tests that share EngineHost and the Facebook
/// fields.
/// </summary>
[Collection("Engine")]
public class FriendsTests : GameTest
{
	const string Device = "friends-device";

	public FriendsTests() : base(Device) {}

	// A Facebook player signs in on this device: level 1 for a new one, the map for one who has played.
	void SignIn(string id, string name, string friends)
	{
		// These static Facebook fields must be set before StartGame so that the sign-in click uses
		// them; friends are id:name pairs separated by commas.
		Prime31.FacebookAndroid.userId = id;
		Prime31.FacebookAndroid.userName = name;
		Prime31.FacebookAndroid.friends = friends;
		Prime31.FacebookAndroid.invitableFriends = "fd:Dan";
		// Avatar pictures are loaded from the local test server, with the {0} slot filled for each
		// picture.
		Prime31.FacebookAndroid.pictureUrl = "http://localhost:" + _server.Port + "/resources/avatars/square/{0}";
		StartGame();
		EngineHost.Click("FbRegisterButton");
		// Waits at most 600 frames for the Start scene to be left, then three seconds for the next
		// scene to settle.
		for (int i = 0; i < 600 && Application.loadedLevelName == "Start"; i++) EngineHost.Frame();
		EngineHost.Wait(3f);
	}

	// A friend who played level 1 with this score.
	GameServer.Player Friend(string id, int score)
	{
		// The token is built from the id, and the Open Graph posts below expect that exact token.
		GameServer.Player friend = _server.State.FacebookPlayer(id, "local-token-" + id);
		friend.Username = "Friend " + id;
		friend.HiScores[1] = score;
		friend.Stars[1] = 1;
		friend.MaxLevel = 3;
		return friend;
	}

	[Fact]
	public void TheFriendsListOrdersFriendsByScoreWithThePlayerAndInvitesTheRestThenTheHeartSendsALife()
	{
		Friend("fb", 500);
		Friend("fc", 50);
		SignIn("fa", "Ann", "fb:Bob,fc:Cid");
		LevelModel.Instance.score = 200;
		GameObject.Find("Pop Ups Controller").GetComponent<PopUpsControllerGame>().ShowPanel("completed");
		EngineHost.Wait(1f);

		string list = "completed/FriendsList/Friend";
		string screen = Screen();
		// Rows 1 and 2 are friends by score, 500 then 50. Row 3 shows 0 and has no heart. Row 4 is
		// the invitable friend, shown by name in its score label.
		Assert.Contains(list + "1/Score \"500\"", screen);
		Assert.Contains(list + "2/Score \"50\"", screen);
		Assert.Contains(list + "3/Score \"0\"", screen);
		Assert.Contains(list + "1/Heart [heart]", screen);
		Assert.DoesNotContain(list + "3/Heart [heart]", screen);
		Assert.Contains(list + "4/Score \"Dan\"", screen);

		// Shown again, the list sends one life a click.
		NGUITools.SetActive(EngineHost.FindTarget("Pop Ups Controller/completed"), false);
		GameObject.Find("Pop Ups Controller").GetComponent<PopUpsControllerGame>().ShowPanel("completed");
		EngineHost.Wait(1f);
		int dialogs = Prime31.FacebookAndroid.dialogs.Count;
		// A friend row opens one game request to that friend carrying a life gift; the invite row
		// opens a share dialog instead.
		EngineHost.Click(list + "1");
		Assert.Equal(dialogs + 1, Prime31.FacebookAndroid.dialogs.Count);
		Prime31.FacebookGameRequestContent request = (Prime31.FacebookGameRequestContent)Prime31.FacebookAndroid.dialogs[Prime31.FacebookAndroid.dialogs.Count - 1];
		Assert.Equal("fb", request.recipients[0]);
		Assert.Contains("\"gift\": \"life\"", request.data);
		EngineHost.Click(list + "4");
		Assert.IsType<Prime31.FacebookShareContent>(Prime31.FacebookAndroid.dialogs[Prime31.FacebookAndroid.dialogs.Count - 1]);
	}

	[Fact]
	public void ALifeSentByAFriendIsCountedOnTheGiftsButtonAndAcceptedOnceInItsCooldown()
	{
		GameServer.Player ann = Friend("fa", 100);
		// Two lives as of the server's current time, so accepting a life can raise the count.
		ann.Lives = 2;
		ann.LivesTime = _server.State.Now;
		Friend("fb", 100).MaxLevel = 2;
		SignIn("fb", "Bob", "fa:Ann");
		// Two gifts from the same sender: the counter shows both, but only one can be accepted
		// within the cooldown.
		FacebookController.Instance.SendGift("fa", AppConfig.Instance.GIFT_LIFE);
		FacebookController.Instance.SendGift("fa", AppConfig.Instance.GIFT_LIFE);

		// Signs in as the receiver, who has played before and so lands on the map.
		SignIn("fa", "Ann", "fb:Bob");
		Assert.Equal("MapScene", Application.loadedLevelName);
		Assert.Contains("HUD/Gifts/Counter \"2\"", Screen());
		int lives = PlayerModel.Instance.player.lives;
		EngineHost.Click("HUD/Gifts");
		EngineHost.Click("gifts/Grid/gift(Clone)#1/Accept");
		EngineHost.Wait(1f);
		Assert.Equal(lives + 1, PlayerModel.Instance.player.lives);
		Assert.Contains("HUD/Gifts/Counter \"1\"", Screen());
		// Once one gift is accepted, the other's button is greyed, and clicking it leaves lives
		// unchanged.
		Assert.Contains("gifts/Grid/gift(Clone)/Accept/Background [btn_green] (grey)", Screen());
		EngineHost.Click("gifts/Grid/gift(Clone)/Accept");
		Assert.Equal(lives + 1, PlayerModel.Instance.player.lives);

		// Clicking a friend's avatar on the map sends a game request to that friend.
		EngineHost.Click("Levels/level#2/avatar(Clone)");
		Prime31.FacebookGameRequestContent request = (Prime31.FacebookGameRequestContent)Prime31.FacebookAndroid.dialogs[Prime31.FacebookAndroid.dialogs.Count - 1];
		Assert.Equal("fb", request.recipients[0]);
	}

	[Fact]
	public void AWinThatPassesAFriendShowsHimThenSharesThePassAndGoesToTheMap()
	{
		Friend("fa", 100).MaxLevel = 1;
		SignIn("fb", "Bob", "fa:Ann");
		// The backend host is redirected to the local server so the Open Graph post is recorded,
		// and finally removes the redirect so later tests don't see it.
		EngineHost.HostRedirects["www.game-backend.example"] = "http://localhost:" + _server.Port;
		try
		{
			// With the level marked as advanced and max_level 2, the player is past the friend
			// whose MaxLevel is 1, so closing the completed panel shows that friend.
			LevelModel.Instance.has_advanced_level = true;
			PlayerModel.Instance.player.max_level = 2;
			GameObject.Find("Pop Ups Controller").GetComponent<PopUpsControllerGame>().ShowPanel("completed");
			EngineHost.Wait(1f);
			EngineHost.Click("completed/Close");
			Assert.Contains("friendpassed/Name \"Friend\"", Screen());

			EngineHost.Click("friendpassed/Share");
			EngineHost.Wait(1f);
			Prime31.FacebookShareContent share = (Prime31.FacebookShareContent)Prime31.FacebookAndroid.dialogs[Prime31.FacebookAndroid.dialogs.Count - 1];
			Assert.Equal("Catch up - I just passed you in level 1", share.quote);
			// Exactly one surpass post reaches the backend, with the player's token, the passed
			// friend's id and level 1.
			Assert.Equal(new string[] { "surpass_profile token=local-token-fb&user_id=fa&level_id=1" }, _server.State.OgPosts);
			Assert.Equal("MapScene", EngineHost.LoadedScene);
		}
		finally
		{
			EngineHost.HostRedirects.Remove("www.game-backend.example");
		}
	}

	[Fact]
	public void TheOpenGraphPostsWaitForPublishPermissionThenReachTheBackend()
	{
		Friend("fa", 100);
		SignIn("fa", "Ann", "");
		EngineHost.HostRedirects["www.game-backend.example"] = "http://localhost:" + _server.Port;
		try
		{
			// Logging out, logging back in with read permission only and clearing publishAllowed
			// leave publish permission missing, so both calls must wait for it.
			Prime31.FacebookAndroid.logout();
			Prime31.FacebookAndroid.loginWithReadPermissions(new string[] { "public_profile" });
			EngineHost.Wait(0.1f);
			PlayerPrefs.SetInt("publishAllowed", 0);
			FacebookController.Instance.DoUnlockZoneCall(2);
			FacebookController.Instance.DoCompleteLevelCall(1, 300, 2);
			// Nothing reaches the backend until publish_actions is granted.
			Assert.Empty(_server.State.OgPosts);

			EngineHost.Wait(1f);
			Assert.Contains("publish_actions", Prime31.FacebookAndroid.getSessionPermissions());
			// Only the level completion post arrives, and the unlock call adds none.
			Assert.Equal(new string[] { "complete_level token=local-token-fa&level_id=1&score=300&stars=2" }, _server.State.OgPosts);
		}
		finally
		{
			EngineHost.HostRedirects.Remove("www.game-backend.example");
		}
	}
}
