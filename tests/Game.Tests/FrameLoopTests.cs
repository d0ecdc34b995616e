/*
 * Drives UI components through the test host's simulated frame clock and checks what they show
 * after set spans of time. The popup tests start a three-second countdown and read the label and
 * the OK button before and after it runs out. They also check that closing through the cancel
 * route stops the countdown, so a popup shown afterwards keeps its own text. The list test feeds
 * ten rows to a recycling grid and checks which rows hold data, and where, before and after the
 * panel's clip moves.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class FrameLoopTests
{
	[Fact]
	public void TimerPopupEnablesOkOnlyAfterTheCountdownHasRunOut()
	{
		TestHost.Reset();
		TestHost.UiPrefabs();
		PopupUI popup = PopupUI.instance;
		UIButton ok = popup.okButton.AddComponent<UIButton>();

		popup.ShowTimer("wait {0}", 3);
		// With 1.5 of the 3 seconds gone, the label reads 2 with the suffix the popup adds.
		TestHost.Run(1.5f);
		Assert.Equal("wait 2초", popup.msgLabel.text);
		// At 3.9 seconds in total the button is still disabled; 0.2 seconds later the label shows
		// the dash and OK is enabled.
		TestHost.Run(2.4f);
		Assert.False(ok.isEnabled);
		TestHost.Run(0.2f);
		Assert.Equal("wait -", popup.msgLabel.text);
		Assert.True(ok.isEnabled);
	}

	[Fact]
	public void TimerPopupClosedWithTheBackKeyStopsItsCountdownAndFreesOk()
	{
		TestHost.Reset();
		TestHost.UiPrefabs();
		PopupUI popup = PopupUI.instance;
		UIButton ok = popup.okButton.AddComponent<UIButton>();

		popup.ShowTimer("wait {0}", 3);
		TestHost.Run(1f);
		popup.SendMessage("onPressCancel"); // the back key's route
		// The same popup instance is reused here, so the OK button must already be free and the
		// old countdown must not rewrite the new text during the next 3 seconds.
		popup.ShowOk("hello");
		Assert.True(ok.isEnabled);
		TestHost.Run(3f);
		Assert.Equal("hello", popup.msgLabel.text);
	}

	[Fact]
	public void RecyclingListFillsOnlyTheRowsInsideThePanelClipAndRefillsThemOnScroll()
	{
		TestHost.Reset();
		UIPanel panel = new GameObject("List").AddComponent<UIPanel>();
		// With a 250-high clip and 100-high cells, only the four rows at y 0 to -300 are filled,
		// not all ten.
		panel.clipRange = new Vector4(0f, 0f, 400f, 250f);
		UICustomGrid grid = TestHost.Child(panel.gameObject, "Grid").AddComponent<UICustomGrid>();
		grid.arrangement = UIGrid.Arrangement.Vertical;
		grid.cellHeight = 100f;
		GameObject prefab = EngineHost.NewPrefab("ui/InviteSlot", "Slot");
		GameFriendInviteListSlot slot = prefab.AddComponent<GameFriendInviteListSlot>();
		slot.nameLabel = TestHost.Child(prefab, "Name").AddComponent<UILabel>();
		slot.iconSprite = TestHost.Child(prefab, "Icon").AddComponent<UISprite>();
		slot.addBtn = TestHost.Child(prefab, "Add").AddComponent<UIButton>();
		// The rows are boxed to object because SetDataList takes a List of object.
		List<object> users = Enumerable.Range(0, 10).Select(i => (object)new UserData { userid = "u" + i, nick = "P" + i }).ToList();

		grid.SetDataList(prefab, users);
		TestHost.Run(0.02f);
		Assert.Equal(new[] { "P0:0", "P1:-100", "P2:-200", "P3:-300" }, Rows(grid));

		// Moving the clip's centre down to -550 makes the grid refill its slots with rows 5 to 8
		// at y -500 to -800.
		panel.clipRange = new Vector4(0f, -550f, 400f, 250f);
		TestHost.Run(0.02f);
		Assert.Equal(new[] { "P5:-500", "P6:-600", "P7:-700", "P8:-800" }, Rows(grid));
	}

	/// <summary>
	/// Lists the active items in grid order as "nick:y", skipping null or inactive slots, so a test
	/// sees which rows hold data and their vertical positions.
	/// </summary>
	static string[] Rows(UICustomGrid grid)
	{
		return Enumerable.Range(0, grid.GetItemCount()).Select(grid.GetItem).Where(go => go != null && go.activeSelf)
			.Select(go => go.GetComponent<GameFriendInviteListSlot>().nameLabel.text + ":" + (int)go.transform.localPosition.y).ToArray();
	}
}
