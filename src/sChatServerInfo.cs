using UnityEngine;

/// <summary>
/// One chat server from the server file and the channels it serves.
/// </summary>
public class sChatServerInfo
{
	public string server_ip;
	public int server_port;
	public int min_channel;
	public int max_channel;
}
