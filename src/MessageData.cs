/*
 * Plain data record for one message: sender fields, type, value, quantity, character id, timer and
 * GameObject.
 */
using UnityEngine;

public class MessageData
{
	public	string		send_userid;
	public	int			msg_type;
	public	long			sn;
	public	int			qty;
	public	string		send_nick;
	public	int			send_ctype;
	public	int			send_type;
	public	int			msg_value;
	public	int			char_id;
	public	TimerData		timer;
	public	GameObject	gameObject;
};
