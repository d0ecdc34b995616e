/// <summary>
/// Controls a level exit door. Awake caches child components, keeps the collider off and sets the
/// effect's local height to 0.2. OpenDoor arms the door. SetAsEntrance snaps animations to their
/// end so the door appears already open.
/// </summary>
public class LevelDoor : UnityEngine.MonoBehaviour
{
	private UnityEngine.BoxCollider collider_;

	private CustomEffectComponent effect_;

	private UnityEngine.Animation animation_;

	private UnityEngine.NavMeshObstacle obstacle_;

	protected void Awake()
	{
		this.collider_ = base.GetComponentInChildren<UnityEngine.BoxCollider>();
		this.collider_.enabled = false;
		this.effect_ = base.GetComponentInChildren<CustomEffectComponent>();
		UnityEngine.Vector3 localPosition = this.effect_.transform.localPosition;
		localPosition.y = 0.2f;
		this.effect_.transform.localPosition = localPosition;
		this.animation_ = base.GetComponentInChildren<UnityEngine.Animation>();
		this.obstacle_ = base.GetComponentInChildren<UnityEngine.NavMeshObstacle>();
	}

	private void OpenDoor()
	{
		// BroadcastMessage calls Enable on this object and its children, which arms
		// LevelDoorTrigger.
		base.BroadcastMessage("Enable");
		AudioManager.PlaySFX("entrance", 0f);
		this.collider_.enabled = true;
		if (null != this.animation_ && null != this.animation_["open"])
		{
			this.animation_.Play("open");
		}
		// Deactivating the obstacle lets navmesh agents path through the doorway.
		this.obstacle_.gameObject.SetActive(false);
		this.effect_.Play();
	}

	private void SetAsEntrance()
	{
		if (null != this.animation_)
		{
			UnityEngine.AnimationState animationState = this.animation_["open"];
			if (null != animationState)
			{
				this.animation_.Play("open");
				// Setting time to the clip length shows the final open pose without playing the
				// motion.
				animationState.time = animationState.length;
			}
			UnityEngine.AnimationState animationState2 = this.animation_[this.animation_.clip.name];
			animationState2.time = animationState2.length;
		}
	}
}
