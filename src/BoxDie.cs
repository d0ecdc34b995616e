/*
 * A box's death gives the player coins, logs the kill when rewards apply, runs the common death
 * handling, and then clears and stops every particle system under it.
 */
using UnityEngine;

public class BoxDie : Die
{
    protected override void OnEnable()
    {
		// 다이아 제한에 걸려서 골드가 나오지 않을 경우 동전 드랍도 하지 않음
		if (FriendManager.instance.CheckPunished(Punish.ZeroProfit) == false)
		{
			int GOLD_BOX_BASE_VALUE = 20;
			int GOLD_BOX_RAND_VALUE = 10;
			// With a gauge rate of 1 the value is 20 plus 10, which is 30; an event_coin of 50
			// then multiplies it by 1.5, giving 45.
			float GAUGE_RATE = (float)CommonUtil.GetRoundOffset() / CommonUtil.BoxGoldStandardOffset;
			int totalCoinValue = CommonUtil.RoundToInt(GOLD_BOX_BASE_VALUE * GAUGE_RATE * GAUGE_RATE + GOLD_BOX_RAND_VALUE);
			totalCoinValue = CommonUtil.RoundToInt(totalCoinValue * (1f + SharedData.event_coin / 100f));
			LevelManager.instance.GetMyPlayerAI().AddCoin(totalCoinValue);

			if (_ai.isNoReward == false)
			{
				BattleLogManager.KillMob(_ai.characterId, _ai.data.level, _ai.data.bossType, 0);
			}
		}

		// Runs after the coin award, and the particle cleanup runs after it.
		base.OnEnable();
		var allPS = _ai.GetRootGameObject().GetComponentsInChildren<ParticleSystem>();
		foreach (var ps in allPS)
		{
			ps.Clear();
			ps.Stop();
		}
	}
}
