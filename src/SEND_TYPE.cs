/// <summary>
/// Server send_type codes. Where MessageSendType names the same sender its number is kept (user
/// mail 0, system/mission 1, GM 5, luck box 10, dano 26); the rest take codes it leaves free.
/// </summary>
public enum SEND_TYPE
{
	FRIEND,
	SYSTEM,
	BIRTHDAY,
	GACHA_HIT,
	ATTENDANCE_REWARD,
	ADMIN_GIFT,
	CONSECUTIVE_REWARD = 8,
	FRIENDSHIP_LUCKYBOX,
	LUCKYBOX,
	FRIENDSHIP_POINT_GIFT = 12,
	MAX_DAMAGE = 14,
	GUILD_REWARD,
	DANO_MISSION = 26
}
