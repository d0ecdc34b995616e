/*
 * Activation shows the ranking reward and hides the play reward; deactivation swaps them.
 */
using UnityEngine;

public class PVPRewardPanel : MonoBehaviour {

    public GameObject rankingReward;
    public GameObject playReward;
  
    private void OnActivate( bool bActivate )
    {
        rankingReward.SetActive( bActivate );
        playReward.SetActive(!bActivate);
    }
}
