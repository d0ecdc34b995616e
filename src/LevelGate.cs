/// <summary>
/// Opens a gate by playing its open clip, if present, and deactivating its nav obstacle so agents
/// can pass through.
/// </summary>
public class LevelGate : UnityEngine.MonoBehaviour
{
	private UnityEngine.Animation animation_;

	private UnityEngine.NavMeshObstacle obstacle_;

	protected void Awake()
	{
		this.animation_ = base.GetComponentInChildren<UnityEngine.Animation>();
		this.obstacle_ = base.GetComponentInChildren<UnityEngine.NavMeshObstacle>();
	}

	private void OpenGate()
	{
		if (null != this.animation_ && null != this.animation_["open"])
		{
			this.animation_.Play("open");
		}
		this.obstacle_.gameObject.SetActive(false);
	}
}
