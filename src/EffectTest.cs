/*
 * Plays an inspector-chosen animation on a model placed in the scene. Start finds the first root
 * object with an Animation below it, disables its SkillManager, and attaches its AI prefab and a
 * NavMeshAgent. It then adds an AnimationEventListener and keeps the AnimationController. Update
 * plays animationName whenever it is not playing, either every time when loop is set or once after
 * the name changes otherwise.
 */
using UnityEngine;

public class EffectTest : MonoBehaviour
{
    public string animationName;
    public bool loop = true;

    private AnimationController aniCtrl;
    private string curAniName;

	// Use this for initialization
	void Start () 
    {
        GameObject obj = FindTargetObject();
        InitTargetObject(ref obj);

        Animation ani = obj.GetComponentInChildren<Animation>();
        if (ani == null) return;

        ani.gameObject.AddComponent<AnimationEventListener>();
        if (obj != null)
        {
		    aniCtrl = obj.GetComponentInChildren<AnimationController>();
        }
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (null != aniCtrl && aniCtrl.IsExist(animationName))
		{
            bool isDirty = curAniName != animationName;
	        if (isDirty) curAniName = animationName;

            if (!aniCtrl.IsPlaying(animationName))
            {
                // With loop off, a stopped clip is replayed only on the frame animationName
                // changes, because isDirty is true for just that frame.
                if (loop || isDirty)
		            aniCtrl.Play(animationName, false);
            }
		}	
	}

    GameObject FindTargetObject()
    {
        GameObject[] objs = FindObjectsOfType(typeof(GameObject)) as GameObject[];
        for (int i=0; i<objs.Length; i++)
        {
            if (null != objs[i].transform.parent) continue; // not root
            Animation ani = objs[i].GetComponentInChildren<Animation>();
            if (ani != null) return objs[i];
        }

        return null;
    }

    void InitTargetObject(ref GameObject targetObject)
    {
        SkillManager skillMgr = targetObject.GetComponentInChildren<SkillManager>();
        skillMgr.enabled = false;

        GameObject prefab = null;
        // The AI prefab is looked up by the target's name, first as name_AI and then as
        // name_MobAI.
        prefab = AssetBundleLoader.Load("ai/ai/" + targetObject.name + "_AI.prefab", typeof(GameObject)) as GameObject;
        if (prefab == null) prefab = AssetBundleLoader.Load("ai/ai/" + targetObject.name + "_MobAI.prefab", typeof(GameObject)) as GameObject;

        GameObject go = Instantiate(prefab) as GameObject;
        go.transform.parent = targetObject.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;

        NavMeshAgent agent = targetObject.AddComponent<NavMeshAgent>();
        agent.height = GetHeight(targetObject);
        // Very large acceleration and angular speed let the agent reach full speed and turn almost
        // at once.
        agent.acceleration = 10000000f;
        agent.angularSpeed = 10000000f;
        agent.avoidancePriority = 50;
    }

    public static float GetHeight(GameObject obj)
    {
        AI ai = obj.GetComponentInChildren<AI>();
        if (null != ai && ai.data.height > 0f)
        {
            return ai.data.height;
        }

        float h = 0f;
        SkinnedMeshRenderer[] list = obj.GetComponentsInChildren<SkinnedMeshRenderer>();
        for (int i = 0; i < list.Length; i++)
        {
            h = Mathf.Max(h, list[i].bounds.extents.y * 2f);
        }

        // Example: a skinned mesh whose bounds have extents.y 0.9 gives height 1.8. With no
        // skinned renderers, or zero size, the height defaults to 1.
        if (h <= 0f) return 1f;

        return h;
    }
}
