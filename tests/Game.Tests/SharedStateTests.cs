/*
 * Checks pieces of lobby state: the life charge timer with the top bar's key display, an effect
 * signal with no effects, the new-message badge's event listeners, and the image cache's GIF
 * decoding. Each test resets the host first. Objects whose fields must be set before they wake are
 * built while inactive and then switched on.
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;
using Xunit;

public class SharedStateTests
{
	[Fact]
	public void LifeComesBackOnEachCoolTimeUpToTheMaxAndTheKeyBarShowsIt()
	{
		TestHost.Reset();
		MyData me = FriendManager.instance.myData;
		me.life = 3;
		TimerManager.instance.max_life = 5;
		TimerManager.instance.life_cooltime = 2f;
		// Life is 3 of 5 with a two-second cool time. The bar is made half a second later,
		// inactive, so its labels are assigned before it wakes.
		TimerManager.instance.SetupLifeChargeTimer(1000, 1001);

		TestHost.Run(0.5f);
		GameObject go = new GameObject("TopBarKey");
		go.SetActive(false);
		TopBarItemKey bar = go.AddComponent<TopBarItemKey>();
		bar.timeLabel = TestHost.Child(go, "Time").AddComponent<UILabel>();
		bar.keyLabel = TestHost.Child(go, "Key").AddComponent<UILabel>();
		go.SetActive(true);

		// At 0.9 s the key reads 3/5 with 00:01 left. By 1.9 s one life has come back and the next
		// cool time shows 00:02.
		TestHost.Run(0.4f);
		Assert.Equal(3, me.life);
		Assert.Equal("x 3/5", bar.keyLabel.text);
		Assert.Equal("00:01", bar.timeLabel.text);

		TestHost.Run(1f);
		Assert.Equal("x 4/5", bar.keyLabel.text);
		Assert.Equal("00:02", bar.timeLabel.text);

		// Life keeps charging while the bar is inactive. After six more seconds it stops at the
		// max of 5, and the bar shows the max text once active again.
		go.SetActive(false);
		TestHost.Run(6f);
		go.SetActive(true);
		Assert.Equal(5, me.life);
		Assert.Equal("x 5/5", bar.keyLabel.text);
		Assert.Equal("PRIVETOR_COMMON_KEY_MAX", bar.timeLabel.text);
	}

	[Fact]
	public void EffectSignalForAnIdWithNoEffectsPlaysNothing()
	{
		TestHost.Reset();
		EffectController fx = TestHost.Child(new GameObject("Unit"), "Effect").AddComponent<EffectController>();
		fx.effectList = new EffectData[0];
		TestHost.Run(0.02f);

		// Record.Exception returns null when the call throws nothing, so the signal must pass with
		// an empty effect list.
		Assert.Null(Record.Exception(() => fx.OnSignal("hit,dust", true)));
	}

	[Fact]
	public void NewMessageBadgeFollowsTheEventUntilItsListenerIsRemovedOrDestroyed()
	{
		TestHost.Reset();
		// With an unread count of 0, the count labels stay empty until UpdateNewIcon runs.
		FriendManager.instance.SetUnreadMessage(0);
		NewIcon removed = NewMessageIcon(), destroyed = NewMessageIcon();
		TestHost.Run(0.02f);
		Assert.Equal(string.Empty, removed.countLabel.text);

		CommonUtil.UpdateNewIcon();
		Assert.Equal("1", removed.countLabel.text);
		Assert.Equal("1", destroyed.countLabel.text);
		Assert.True(removed.new_icon.activeSelf);

		SingletonMono<EventManager>.Instance.removeEventListener(CustomEventObj.UI_MSG_NEW_UPDATE, removed.gameObject);
		// Destroy takes effect at the end of the frame, hence the short run before dispatching.
		Object.Destroy(destroyed.gameObject);
		TestHost.Run(0.02f);
		FriendManager.instance.SetUnreadMessage(12);
		// With unread set to 12, the removed listener must keep its old text. Dispatching must not
		// log a missing receiver for the destroyed one.
		SingletonMono<EventManager>.Instance.dispatchEvent(new CustomEventObj(CustomEventObj.UI_MSG_NEW_UPDATE));
		Assert.Equal("1", removed.countLabel.text);
		Assert.DoesNotContain("no receiver", TestHost.Log.ToString());
	}

	static NewIcon NewMessageIcon()
	{
		GameObject go = new GameObject("NewIcon");
		go.SetActive(false);
		NewIcon icon = go.AddComponent<NewIcon>();
		icon.status = LOBBY_NEW_MARK.NEW_MESSAGE;
		icon.new_icon = TestHost.Child(go, "Mark");
		icon.countLabel = new GameObject("Count").AddComponent<UILabel>();
		go.SetActive(true);
		return icon;
	}

	// GIF89a, 2x2, palette black/red/blue/green, index 2 transparent; LZW codes (min size 2):
	// clear, 1, 6 (= 1 1, not yet in the table), 2, end give the pixels 1 1 / 1 2.
	static readonly byte[] Gif =
	{
		0x47, 0x49, 0x46, 0x38, 0x39, 0x61, 2, 0, 2, 0, 0x91, 0, 0,
		0, 0, 0, 0xFF, 0, 0, 0, 0, 0xFF, 0, 0xFF, 0,
		0x21, 0xF9, 4, 1, 0, 0, 2, 0,
		0x2C, 0, 0, 0, 0, 2, 0, 2, 0, 0,
		2, 2, 0x8C, 0x55, 0, 0x3B,
	};

	[Fact]
	public void GifPictureIsDecodedIntoTheTextureTopRowFirst()
	{
		UITexture tex = LoadGif(Gif);
		Assert.True(tex.gameObject.activeSelf);
		byte[] png = ((Texture2D)tex.mainTexture).EncodeToPNG();
		MemoryStream idat = new MemoryStream(), rows = new MemoryStream();
		// A PNG is an 8-byte signature followed by chunks: a 4-byte big-endian length, a 4-byte
		// type, the data and a 4-byte CRC. Hence the step of 12 plus the length. IDAT data is
		// gathered in file order.
		for (int at = 8, len; at < png.Length; at += 12 + len)
		{
			len = png[at] << 24 | png[at + 1] << 16 | png[at + 2] << 8 | png[at + 3];
			if (Encoding.ASCII.GetString(png, at + 4, 4) == "IDAT") idat.Write(png, at + 8, len);
		}
		idat.Position = 0;
		// The inflated IDAT data is the raw scanlines: 18 bytes for two rows, each a filter byte
		// plus two 4-byte pixels, top row first.
		using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress)) z.CopyTo(rows);
		Assert.Equal(new byte[] { 0, 0xFF, 0, 0, 0xFF, 0xFF, 0, 0, 0xFF, 0, 0xFF, 0, 0, 0xFF, 0, 0, 0, 0 }, rows.ToArray());
	}

	[Fact]
	public void CutGifHidesThePicture()
	{
		// A copy cut short cannot be read, so the texture object is hidden and the failure is
		// logged.
		UITexture tex = LoadGif(Gif[..40]);
		Assert.False(tex.gameObject.activeSelf);
		Assert.Contains("Failed to read GIF", TestHost.Log.ToString());
	}

	static UITexture LoadGif(byte[] gif)
	{
		TestHost.Reset();
		// The file is written under the host's data path and loaded by file URL. The wait ends
		// once a texture is set or the object has been hidden.
		string file = Path.Combine(EngineHost.DataPath, "picture.gif");
		Directory.CreateDirectory(EngineHost.DataPath);
		File.WriteAllBytes(file, gif);
		UITexture tex = new GameObject("Picture").AddComponent<UITexture>();
		SingletonMono<ImageCacheLoader>.Instance.LoadImage("file://" + file, tex, "u1");
		Assert.True(TestHost.RunUntil(() => tex.mainTexture != null || !tex.gameObject.activeSelf));
		return tex;
	}
}
