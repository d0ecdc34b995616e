// Stand-in for Unity's BlurEffect image effect (nothing is rendered here).
using UnityEngine;

public class BlurEffect : MonoBehaviour
{
}
