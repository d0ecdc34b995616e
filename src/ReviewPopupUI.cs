/*
 * Shows a review request at most once per calendar day, and never again after the player either
 * reviews or declines. The date of the last showing is stored as tick text and compared by year,
 * month and day.
 */
using System;
using UnityEngine;

public class ReviewPopupUI : AbstractPopupUI<ReviewPopupUI>
{
	public static void Show()
	{
		if (PlayerPrefs.GetInt("REVIEW", 0) == 0 && IsOpenable())
		{
			instance.OnShow();
			// The date is saved only when the popup actually opens, so the once-per-day limit
			// counts showings, not attempts.
			PlayerPrefs.SetString("ReviewDate", DateTime.Today.Ticks.ToString());
		}
	}

	private static bool IsOpenable()
	{
		if (!PlayerPrefs.HasKey("ReviewDate"))
		{
			return true;
		}
		long ticks = long.Parse(PlayerPrefs.GetString("ReviewDate"));
		DateTime dateTime = new DateTime(ticks);
		if (DateTime.Today.Year == dateTime.Year && DateTime.Today.Month == dateTime.Month && DateTime.Today.Day == dateTime.Day)
		{
			return false;
		}
		return true;
	}

	private void OnShow()
	{
		base.OnShow(null, string.Empty);
	}

	private void OnClickReview()
	{
		Plugins.common.OpenWeb(ServerInfo.review_url);
		OnClose();
		PlayerPrefs.SetInt("REVIEW", 1);
	}

	private void OnClickNo()
	{
		OnClose();
		// Review and No both set the permanent flag that Show checks; Later only closes, so the
		// popup may return on a later day.
		PlayerPrefs.SetInt("REVIEW", 1);
	}

	private void OnClickLater()
	{
		OnClose();
	}
}
