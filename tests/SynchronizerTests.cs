/*
 * Tests the game's Synchronizer by running it inside a game host and checking what it records and
 * stores. Each test opens the menu scene and calls Synchronizer methods through Run. It then moves
 * time forward with Seconds or Host.Step. Results are read from recorded lists (Chartboost.shown,
 * ParseCloud.calls, ParseAnalytics.events, scheduled notifications) and from PlayerPrefs. Define
 * sets the answer a cloud function gives, so a test can check that the Synchronizer accepts an
 * answer with a matching h and rejects one without.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ChartboostSDK;
using OnePF;
using Parse;
using UnityEngine;
using Xunit;

public class SynchronizerTests : GameTest
{
	// Signs in as the player does, in the menu scene; the menu hands the plug-in's player to the Synchronizer.
	static FacebookUserInfo SignInFacebook()
	{
		Run(Get<menuscript>("Menu").Login);
		// The id, firstName and profilePicture of this player are the values later tests put into
		// their expected h strings.
		return Sync.userInfo;
	}

	[Fact]
	public void AdsShowOnceWhenCached()
	{
		Menu();
		// loadAds caches an ad one time in two.
		for (int i = 0; i < 20 && Sync.currentAdsLocation == null; i++) Run(Sync.loadAds);
		Run(Sync.showAds);
		// The second showAds adds nothing to shown, which is why the count below is exactly 2.
		Run(Sync.showAds);
		Run(Sync.showMoreApps);
		Assert.Equal("interstitial " + Sync.currentAdsLocation, Chartboost.shown[0]);
		Assert.StartsWith("more apps ", Chartboost.shown[1]);
		Assert.Equal(2, Chartboost.shown.Count);
		Assert.True(UM_AdManager.instance.initialized);
	}

	[Fact]
	public void SkinsUploadSendsSkinsAndTheIdWithTheHash()
	{
		Menu();
		// Setting skin2 makes it appear after the skin dictionary in the expected string.
		StaticVar.skin = "skin2";
		Run(Sync.uploadSkins);
		// Before sign-in the expected string is built with DeviceId; after sign-in the Facebook id
		// takes the same position.
		Assert.Equal(H("h4shSk!n" + DeviceId + "{\"skin1\":true}skin2ouT"), Sent("updateSkin")["h"]);
		string id = SignInFacebook().id;
		Run(Sync.uploadSkins);
		IDictionary<string, object> sent = Sent("updateSkin");
		// The key order is asserted, so the order in which the fields are sent matters.
		Assert.Equal(new[] { "facebookId", "Skins", "defaultSkin", "h" }, sent.Keys);
		Assert.Equal(H("h4shSk!n" + id + "{\"skin1\":true}skin2ouT"), sent["h"]);
	}

	[Fact]
	public void PausingSchedulesTheLivesNotificationAndResumingCancelsIt()
	{
		Menu();
		StaticVar.localTimer = 120;
		Sync.gameObject.SendMessage("OnApplicationPause", true);
		Assert.Equal("Your lives are fully restored.", UM_NotificationController.instance.scheduled.Single().Item2);
		// Item3 carries the localTimer value of 120 as the notification's delay.
		Assert.Equal(120, UM_NotificationController.instance.scheduled.Single().Item3);
		Sync.gameObject.SendMessage("OnApplicationPause", false);
		Assert.Empty(UM_NotificationController.instance.scheduled);
		Assert.Equal(0, StaticVar.localTimer);
		StaticVar.localTimer = 60;
		// With the Notification preference at 0, pausing schedules nothing, but
		// restoreNotification still schedules with its own delay of 30.
		PlayerPrefs.SetInt("Notification", 0);
		Sync.gameObject.SendMessage("OnApplicationPause", true);
		Assert.Empty(UM_NotificationController.instance.scheduled);
		Sync.restoreNotification(30);
		Assert.Equal(30, UM_NotificationController.instance.scheduled.Single().Item3);
	}

	[Fact]
	public void TrackCallsSendTheirEventWithDeviceAndValue()
	{
		Menu();
		Sync.trackEventPlay(4);
		Sync.trackAdsOrMoregames("ads");
		Sync.trackEventData("opened");
		Sync.trackEditedData("edited");
		// Taking only the last four events keeps the check independent of events logged before
		// these calls.
		KeyValuePair<string, IDictionary<string, string>>[] events = ParseAnalytics.events.Skip(ParseAnalytics.events.Count - 4).ToArray();
		Assert.Equal(new[] { "play", "adsOrMoregames", "eventData", "tryingEditData" }, events.Select(e => e.Key));
		// Each event stores its value under a different key: level, function, event, then function
		// again.
		Assert.Equal(new[] { "4", "ads", "opened", "edited" }, new[] { events[0].Value["level"], events[1].Value["function"], events[2].Value["event"], events[3].Value["function"] });
		Assert.All(events, e => Assert.Equal(DeviceId, e.Value["deviceId"]));
		Assert.All(events, e => Assert.Equal(SystemInfo.operatingSystem, e.Value["deviceOS"]));
	}

	[Fact]
	public void PushIdIsRegisteredAndRemoved()
	{
		Menu();
		Seconds(0.2f);
		string token = "push-" + DeviceId;
		IDictionary<string, object> sent = Sent("registerPushNotification");
		// The values must come in this order: platform, token, device id, h.
		Assert.Equal(new object[] { "google", token, DeviceId, H("pu$h" + token + DeviceId + "tok3n") }, sent.Values);
		Run(Sync.unregisterPushNotification);
		Seconds(0.2f);
		// Unregistering sends registerPushNotification again with the token "removed"; it does not
		// call a separate function.
		Assert.Equal("removed", Sent("registerPushNotification")["deviceToken"]);
		Assert.Equal(H("pu$hremoved" + DeviceId + "tok3n"), Sent("registerPushNotification")["h"]);
	}

	[Fact]
	public void UserSyncTakesGemsAndLivesFromAnAnswerWithTheRightHash()
	{
		Menu();
		Seconds(0.2f);
		Assert.Equal(DeviceId, Sent("saveUserNotFacebook")["deviceId"]);
		Run(Sync.forceSyncUser);
		Seconds(0.5f);
		// A forced sync before sign-in calls saveUserNotFacebook again, on top of the call made at
		// menu load, giving 2.
		Assert.Equal(2, ParseCloud.calls.Count(c => c.Key == "saveUserNotFacebook"));
		string id = SignInFacebook().id;
		// The matching h uses life (4) before coin (99), and these are stored as Lifes 4 and Gems
		// 99.
		Define("saveUserFacebook", p => Answer(H("force" + 4 + 99 + "f0rC3sync"), "life", 4, "coin", 99));
		Run(Sync.forceSyncUser);
		Seconds(0.5f);
		Assert.Equal(id, Sent("saveUserFacebook")["facebookId"]);
		Assert.Equal(new[] { 99, 4 }, new[] { "Gems", "Lifes" }.Select(Num));
		// An answer with the wrong h is ignored, so Gems stays at 99.
		Define("saveUserFacebook", p => Answer("wrong", "life", 1, "coin", 1));
		Run(Sync.forceSyncUser);
		Seconds(0.5f);
		Assert.Equal(99, Num("Gems"));
		Assert.True(Tracked("forceSync"));
	}

	[Fact]
	public void ScoresFromTheServerAreStoredWhenTheirHashIsRight()
	{
		Menu();
		FacebookUserInfo u = SignInFacebook();
		Map();
		Define("getCoinAndLife", p => Answer(H("g3tC01N" + 30 + 2 + "4ndL!fes"), "coin", 30, "life", 2));
		// When hash is null, the helper builds the matching value from the score, the stage and
		// the user id; any other string is sent as given.
		Func<int, int, string, ParseObject> score = (s, stage, hash) => Answer(hash ?? H("Fr!zZySc0re" + s + stage + u.id + "fr!zzySc0re"), "score", s, "stage", stage);
		Define("getScoreFromServer", p => new List<ParseObject> { score(1200, 1, null), score(3500, 2, null) });
		Run(Sync.getScoreFromServer);
		Seconds(1);
		// Both scores are stored, and OpenLevel and LastOpenedLevel take the highest stage, 2.
		Assert.Equal(new[] { 30, 2, 1200, 3500, 2, 2 }, new[] { "Gems", "Lifes", "Score1", "Score2", "OpenLevel", "LastOpenedLevel" }.Select(Num));
		Assert.Equal(2, PlayerPrefs.GetInt("Level.002.StarsCount"));
		Assert.Equal(1, PlayerPrefs.GetInt("dontLoad"));
		IDictionary<string, object> sent = Sent("syncScore");
		// The accepted scores are sent back in syncScore with total 2, and entry a2 holds stage 2.
		Assert.Equal(2, sent["total"]);
		Assert.Equal(H("Fr!zZySc0re" + "3500" + "2" + u.firstName + u.id + SystemInfo.deviceModel + DeviceId + u.profilePicture + "2" + "fr!zzySc0re"), ((IDictionary<string, object>)sent["a2"])["h"]);
		Run(() => Sync.saveScore(1200, 1));
		Seconds(0.2f);
		Assert.Equal(H("Fr!zZySc0re" + "1200" + "1" + u.firstName + u.id + SystemInfo.deviceModel + DeviceId + u.profilePicture + "1" + "fr!zzySc0re"), Sent("saveScore")["h"]);
		// Resetting dontLoad lets the next download be processed; after the rejected answer it is
		// still 0.
		PlayerPrefs.SetInt("dontLoad", 0);
		Define("getScoreFromServer", p => new List<ParseObject> { score(9000, 3, "wrong") });
		Run(Sync.getScoreFromServer);
		Seconds(1);
		Assert.Equal(0, Num("Score3"));
		Assert.Equal(0, PlayerPrefs.GetInt("dontLoad"));
		Assert.True(Tracked("syncProcessFromServer"));
	}

	[Fact]
	public void ScreenshotIsUploadedAndPostedAndItsEventAddsGems()
	{
		// Port 0 lets the system pick a free port, which is read back from LocalEndpoint for
		// http_proxy.
		TcpListener server = new TcpListener(IPAddress.Loopback, 0);
		server.Start();
		string body = null;
		Task serving = Task.Run(() =>
		{
			using (TcpClient client = server.AcceptTcpClient())
			using (NetworkStream stream = client.GetStream())
			{
				// The whole request has to fit in this 1 MiB buffer.
				byte[] buffer = new byte[1 << 20];
				int read = 0, end = -1, length = 0;
				// The loop keeps reading until the blank line is found and all Content-Length
				// bytes after it have arrived; for example, a header ending at 100 with length 500
				// needs 604 bytes.
				while (end < 0 || read < end + 4 + length)
				{
					read += stream.Read(buffer, read, buffer.Length - read);
					string head = Encoding.ASCII.GetString(buffer, 0, read);
					end = head.IndexOf("\r\n\r\n");
					int at = head.IndexOf("Content-Length: ", StringComparison.OrdinalIgnoreCase);
					// 16 is the length of "Content-Length: ".
					if (at >= 0) length = int.Parse(head.Substring(at + 16, head.IndexOf('\r', at) - at - 16));
				}
				body = Encoding.UTF8.GetString(buffer, end + 4, length);
				// The body "photos/abc.jpg" is exactly 14 bytes, which matches the declared
				// length.
				byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 14\r\nConnection: close\r\n\r\nphotos/abc.jpg");
				stream.Write(reply, 0, reply.Length);
			}
		});
		// The test relies on the screenshot upload following http_proxy so that it reaches the
		// listener.
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port);
		Menu();
		string id = SignInFacebook().id;
		Map();
		Run(Sync.screenShot);
		// This waits up to 500 steps of about 10 ms each for the story to be posted.
		for (int i = 0; i < 500 && FacebookSNS.Instance().stories.Count == 0; i++) { Host.Step(1); Thread.Sleep(10); }
		// Stopping the listener ends a still-blocked AcceptTcpClient, so the wait below fails
		// instead of hanging.
		server.Stop();
		Assert.True(serving.Wait(1000));
		JSON sent = new JSON { serialized = body };
		Assert.Equal(id, sent["id"]);
		// FF D8 is the start marker of a JPEG file.
		Assert.Equal(new byte[] { 0xFF, 0xD8 }, Convert.FromBase64String((string)sent["fileToUpload"]).Take(2));
		Assert.EndsWith("/photos/abc.jpg", FacebookSNS.Instance().stories.Single()[5]);
		Assert.Equal(ScreenshotStatus.Ready, Sync.screenshotStatus);
		Define("screenshotEvent", p => Answer(H("g3tC01N" + 3 + "4ndL!fes")));
		Run(() => Sync.getScreenshotEvent("story1"));
		Seconds(0.5f);
		// The player starts with 12 gems and the event adds 3, giving 15.
		Assert.Equal(15, Num("Gems"));
		Assert.Equal("You have 15 gems now.", InitScriptName.InitScript.Instance.loadingText.text);
	}

	[Fact]
	public void AchievementRewardsAreAddedOnceAndCheckedByHash()
	{
		Menu();
		string player = SocialManager.Instance.getGameCenterId();
		Func<string, int, string, string, ParseObject> achievement = (id, coins, h, objectId) =>
			Answer(objectId, "gameCenterId", player, "achievementId", id, "deviceId", DeviceId, "claimCoin", coins, "h", h);
		Define("getAchievement", p =>
		{
			string id = (string)p["achievementId"];
			// Only skin2 gets a matching h; skin3 answers with objectId "claimed" and skin4 with a
			// wrong h.
			if (id == "skin2") return achievement(id, 20, H("st4rt" + player + id + DeviceId + 20 + "3nd"), "a1");
			return id == "skin3" ? achievement(id, 50, "-", "claimed") : achievement(id, 30, "wrong", "a2");
		});
		foreach (string id in new[] { "skin2", "skin3", "skin4" }) Run(() => SocialManager.Instance.updateAchievementId(id));
		Seconds(0.5f);
		Assert.Equal(new[] { "skin2", "skin3", "skin4" }, Social.reported.Select(r => r.Key));
		// Only skin2's 20 coins are added to the starting 12.
		Assert.Equal(12 + 20, Num("Gems"));
		// skin3 is marked 1 even though it adds no gems; skin4, with the wrong h, stays 0.
		Assert.Equal(new[] { 1, 1, 0 }, new[] { "skin2", "skin3", "skin4" }.Select(k => PlayerPrefs.GetInt(k)));
		Assert.True(Tracked("getAchievement"));
		int calls = ParseCloud.calls.Count;
		Run(() => SocialManager.Instance.updateAchievementId("skin2"));
		// Because skin2 is already marked, updating it again makes no new cloud call.
		Assert.Equal(calls, ParseCloud.calls.Count);
	}

	[Fact]
	public void OpenGameObjectActivatesAfterItsInterval()
	{
		Menu();
		GameObject panel = new GameObject("Panel");
		panel.SetActive(false);
		Run(() => Sync.openGameObject(panel, 0.5f));
		Host.Step(29);
		Assert.False(panel.activeSelf);
		// The panel turns on at the 30th step and stays off through the first 29.
		Host.Step(1);
		Assert.True(panel.activeSelf);
	}
}
