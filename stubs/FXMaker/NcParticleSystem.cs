// Stand-in for FXMaker's NcParticleSystem effect script (a marker component here).
using UnityEngine;

public class NcParticleSystem : MonoBehaviour
{
}
