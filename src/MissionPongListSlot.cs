/*
 * Component with an OnClick handler whose body is empty.
 */
using UnityEngine;

/// ミッションボードのリストスロット
public class MissionPongListSlot : MonoBehaviour
{

    void OnClick()
    {
    }
}
