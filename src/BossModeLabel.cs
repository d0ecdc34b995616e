using UnityEngine;

/// <summary>
/// 보스모드관련 라벨들
/// </summary>
public class BossModeLabel : MonoBehaviour
{
    /// <summary>
    /// Unity serializes these public fields, so renaming one loses its saved reference.
    /// </summary>
    public UILabel chargeLifeLabel; // 보스 라이프 충전시간 
    public UILabel lifeLabel;
    public UILabel playCountLabel; // 보스모드 현재 도전횟수
    public UILabel rankLabel; // 보스모드 현재랭킹
    public UILabel rankStaticLabel;
    public UILabel scoreLabel;
    public UILabel honorLabel;
}
