/// <summary>
/// Bit flags OR-ed into MyData.tutorial_step (one bit per step; FriendManager tests and sets them).
/// </summary>
public enum TUTORIAL_STEP
{
	NONE = 0,
	STAGE = 1 << 0,
	STAGE_1_1 = 1 << 1,
	GATCHA = 1 << 2,
	CHARACTER = 1 << 3,
	CHARACTER_ORDER = 1 << 4,
	ITEM = 1 << 5,
	TUTORIAL_REWARD = 1 << 6,
	PVP_INFO = 1 << 7,
	FRIEND = 1 << 8,
	ENCHANT = 1 << 9,
	EVOLVE = 1 << 10,
	STAGE_1_1_1_1 = 1 << 11,
	STAGE_1_1_1_2 = 1 << 12,
	STAGE_1_1_1_8_1 = 1 << 13,
	STAGE_1_1_1_9_1 = 1 << 14,
	STAGE_1_1_1_9_2 = 1 << 15,
	STAGE_1_1_1_9_3 = 1 << 16,
	STAGE_1_1_1_11 = 1 << 17,
	GIN_GO = 1 << 18,
	MYPARTY = 1 << 19,
	GAMEMODE = 1 << 20,
	SHOP = 1 << 21,
	MANAGE = 1 << 22,
	SLIDEMENU0 = 1 << 23,
	SLIDEMENU1 = 1 << 24,
	SLIDEMENU2 = 1 << 25,
	INODIO0 = 1 << 26,
	INODIO1 = 1 << 27,
	INODIO2 = 1 << 28,
	INODIO3 = 1 << 29
}
