using UnityEngine;

/// <summary>
/// Per-clip entry of AI.aniData, set up on the AI prefabs; the code reads none of its values.
/// </summary>
[System.Serializable]
public class AnimationData
{
}
