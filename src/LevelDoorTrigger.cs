/// <summary>
/// Calls NextLevel once, when the player touches the trigger after Enable has armed it.
/// </summary>
public class LevelDoorTrigger : UnityEngine.MonoBehaviour
{
	private bool isEnabled_;

	private void OnTriggerEnter(UnityEngine.Collider other)
	{
		if (this.isEnabled_ && other.gameObject == LevelManager.instance.GetMyPlayer())
		{
			PrivetorThirdPartyManager.CrittercismLeaveBreadcrumb("Adventure/Door");
			this.isEnabled_ = false;
			LevelManager.instance.NextLevel();
		}
	}

	private void OnTriggerStay(UnityEngine.Collider other)
	{
		// Rechecks each physics step, so a player already inside when Enable arrives still
		// triggers.
		this.OnTriggerEnter(other);
	}

	private void Enable()
	{
		this.isEnabled_ = true;
	}
}
