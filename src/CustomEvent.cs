using UnityEngine;

/// <summary>
/// An event sent through EventManager; type is the name listeners register for.
/// </summary>
public class CustomEvent
{
	public string type;

	public CustomEvent(string type)
	{
		this.type = type;
	}
}
