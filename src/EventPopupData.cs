/*
 * Plain holder for a popup's title, text and web URL.
 */
using UnityEngine;

public class EventPopupData : object
{
	public string title;
	public string text;
	public string webUrl;
}
