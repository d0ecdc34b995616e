/*
 * Declares EffectRootObject as a member-less subclass of the generic SingletonMono_DestoryType
 * base.
 */
using UnityEngine;

public class EffectRootObject : SingletonMono_DestoryType<EffectRootObject> {
}
