// Stand-in for FXMaker's NcCurveAnimation effect script (a marker component here).
using UnityEngine;

public class NcCurveAnimation : MonoBehaviour
{
}
