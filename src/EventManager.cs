using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps listeners per event name. dispatchEvent sends the event to each listener's method by
/// SendMessage; listeners whose objects have been destroyed are dropped on the way.
/// </summary>
public class EventManager : SingletonMono<EventManager>
{
	private Dictionary<string, List<KeyValuePair<GameObject, string>>> listeners_ = new Dictionary<string, List<KeyValuePair<GameObject, string>>>();

	/// <summary>
	/// Registering the same object and method twice keeps one entry, so it is called once.
	/// </summary>
	public void addEventListener(string type, GameObject listener, string method)
	{
		List<KeyValuePair<GameObject, string>> list;
		if (!listeners_.TryGetValue(type, out list))
		{
			list = new List<KeyValuePair<GameObject, string>>();
			listeners_.Add(type, list);
		}

		KeyValuePair<GameObject, string> entry = new KeyValuePair<GameObject, string>(listener, method);
		if (!list.Contains(entry))
		{
			list.Add(entry);
		}
	}

	/// <summary>
	/// Removes every method the object registered for this event.
	/// </summary>
	public void removeEventListener(string type, GameObject listener)
	{
		List<KeyValuePair<GameObject, string>> list;
		if (listeners_.TryGetValue(type, out list))
		{
			list.RemoveAll(entry => entry.Key == listener);
		}
	}

	/// <summary>
	/// Goes over a copy of the list, so listeners may add or remove themselves while handling it.
	/// </summary>
	public void dispatchEvent(CustomEvent evt)
	{
		List<KeyValuePair<GameObject, string>> list;
		if (!listeners_.TryGetValue(evt.type, out list))
		{
			return;
		}

		list.RemoveAll(entry => null == entry.Key);
		foreach (KeyValuePair<GameObject, string> entry in list.ToArray())
		{
			entry.Key.SendMessage(entry.Value, evt);
		}
	}
}
