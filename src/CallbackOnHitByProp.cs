using UnityEngine;

/// <summary>
/// Called by a boss attack prop when it hits: the boss animation that launched it and the target.
/// </summary>
public delegate void CallbackOnHitByProp(string aniName, GameObject target);
