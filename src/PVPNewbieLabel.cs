using UnityEngine;

/// <summary>
/// Label references for the newbie PvP lobby.
/// </summary>
public class PVPNewbieLabel : MonoBehaviour
{
    public UILabel chargeLifeLabel;		// 체력 충전 시간
    public UILabel lifeLabel;			// 체력
    public UILabel playCountLabel;
    public UILabel rankLabel;
    public UILabel rankStaticLabel;
    public UILabel scoreLabel;
    public UILabel winLabel;			// 승리 숫자
    public UILabel winStreakLabel;		// 연승 숫자
}
