// Stand-in for the web view plugin's SampleWebView: no page is shown; it only records that a page was asked for.
using UnityEngine;

public class SampleWebView : MonoBehaviour
{
	bool loaded;

	public void LoadUrl(string url)
	{
		Debug.Log("SampleWebView.LoadUrl: " + url);
		loaded = true;
	}

	public void Hide()
	{
		loaded = false;
	}

	public bool IsLoaded()
	{
		return loaded;
	}
}
