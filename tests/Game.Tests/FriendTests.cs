/*
 * Checks FriendManager's tutorial progress bits and how it turns a friend list reply into friends,
 * each test starting from the host reset in Fresh.
 */
using System.Collections.Generic;
using Xunit;

public class FriendTests
{
	static FriendManager Fresh()
	{
		TestHost.Reset();
		return FriendManager.instance;
	}

	[Fact]
	public void TutorialStepIsItsOwnBitAndTheEndRequestSendsTheWholeMask()
	{
		FriendManager fm = Fresh();
		// Clearing one step leaves another uncleared.
		fm.SetTutorialCleared(TUTORIAL_STEP.STAGE);
		Assert.False(fm.CheckTutorialCleared(TUTORIAL_STEP.GATCHA));
		using (TestGameServer server = new TestGameServer())
		{
			TestHost.UiPrefabs();
			server.Replies["tutorialend"] = "{\"err\":0}";
			// The end request goes out with step=5. After the reply, both steps count as cleared
			// and GATCHA no longer counts as playing.
			fm.SetTutorialPlay(TUTORIAL_STEP.GATCHA);
			fm.SendTutorialEnd(TUTORIAL_STEP.GATCHA);
			Assert.True(TestHost.RunUntil(() => server.Seen().Length > 0));
			Assert.Equal("tutorialend?step=5", server.Requests[0]);
		}
		Assert.True(fm.CheckTutorialCleared(TUTORIAL_STEP.STAGE) && fm.CheckTutorialCleared(TUTORIAL_STEP.GATCHA));
		Assert.False(fm.IsTutorialPlaying(TUTORIAL_STEP.GATCHA));
	}

	[Fact]
	public void FriendListReplyBecomesTheFriendListWithoutThePlayer()
	{
		FriendManager fm = Fresh();
		fm.myData.userid = "me";
		// now is 1000, so login_dt 900 gives a login timer of 100 and pickup_reset_dt 1300 gives
		// 300. Boss life is max_boss_life 5 less boss_play_cnt 2, which is 3.
		fm.FriendList("{\"err\":0,\"now\":1000,\"friendlist\":[" +
			"{\"openid\":\"me\",\"nick\":\"Me\",\"ctype\":1,\"lv\":1,\"buddystate\":0}," +
			"{\"openid\":\"u2\",\"nick\":\"Lee\",\"ctype\":3,\"lv\":12,\"buddystate\":3,\"score\":500,\"login_dt\":900,\"pickup_reset_dt\":1300}," +
			"{\"openid\":\"u3\",\"nick\":\"\",\"ctype\":5,\"lv\":2,\"buddystate\":2,\"score\":0}]," +
			"\"max_boss_life\":5,\"boss_play_cnt\":2}");
		IList<UserData> list = fm.GetFriendList();
		// The entry whose openid equals the player's userid is dropped, leaving two entries in
		// reply order.
		Assert.Equal(2, list.Count);
		UserData lee = list[0], u3 = list[1];
		Assert.Equal(new object[] { "u2", "Lee", 3, 12, FRIEND_STATE.ISFRIEND, 500 }, new object[] { lee.data.openid, lee.nick, lee.character, lee.level, lee.buddystate, lee.survival_score });
		Assert.Equal(100f, lee.login_timer.remainTime);
		Assert.Equal(300f, lee.pickup_timer.remainTime);
		// u3's empty nick is shown as its openid. buddystate 3 counts as a friend and 2 as
		// requested, one of each.
		Assert.Equal(new object[] { "u3", 5, FRIEND_STATE.REQUESTED }, new object[] { u3.nick, u3.character, u3.buddystate });
		Assert.Equal(1, fm.GetFriendCount());
		Assert.Equal(1, fm.GetRequestedCount());
		Assert.Equal(3, fm.myData.boss_life);
	}
}
