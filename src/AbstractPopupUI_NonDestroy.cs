/*
 * A popup base that closes by deactivating rather than destroying, so the cached instance and its
 * state survive and are reused on the next show.
 */
using UnityEngine;

/// 破棄しないポップアップ基本抽象クラス
public abstract class AbstractPopupUI_NonDestroy<T> : AbstractPopupUI<T> where T:Component
{
	protected AbstractPopupUI_NonDestroy()
	{
	}

	/// <summary>
	/// 開始
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

        OnEnable();
	}

    protected virtual void OnEnable()
    {

    }

	/// <summary>
	/// クローズ
	/// </summary>
	protected override void OnClose()
	{
        EnableCollision(true); // 後ろの画面のタッチを元に戻す
        gameObject.SetActive(false);
        DispatchEvent(); // 終了イベント送信
	}
}
