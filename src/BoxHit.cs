/*
 * A box's hit reaction stops the current animation and plays "hit", or "hit01" when the box has no
 * "hit" clip.
 */
using UnityEngine;

public class BoxHit : Hit
{
	void OnEnable()
	{
		_aniCtrl.Stop();
		if (_aniCtrl.IsExist("hit"))
			_aniCtrl.Play("hit", false);
		else
			_aniCtrl.Play("hit01", false);
	}
}
