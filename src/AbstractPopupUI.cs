/*
 * Base for popups that exist once per type T. The static instance property loads "ui/<type
 * name>.prefab" from an asset bundle on first use and keeps its T component. OnShow activates the
 * popup, stores a listener and method name, and turns off touch on other UI cameras. OnClose
 * restores those cameras, destroys the object and clears the static reference, and only then sends
 * the close message. Subclasses call OnShow and OnClose, and the back key in Update also closes
 * the popup.
 */
using UnityEngine;
using System.Collections.Generic;

/// ポップアップ基本抽象クラス
public abstract class AbstractPopupUI<T> : MonoBehaviour where T:Component
{
    private static T instance_;

    protected static T instance
    {
        get
        {
            // 初回呼び出し時にプレハブから生成する
            if (null == instance_)
            {
                // The path comes from typeof(T).ToString(), so for a class PopupA it is
                // "ui/PopupA.prefab". If the prefab root has no T component, instance_ stays null
                // and the load repeats on the next access.
                string bundlePath = string.Format("ui/{0}.prefab", typeof(T).ToString());
                GameObject prefab = AssetBundleLoader.Load(bundlePath, typeof(GameObject)) as GameObject;
                GameObject obj = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;

                instance_ = obj.GetComponent<T>();
            }

            return instance_;
        }
    }

    public UICamera rootCamera_; // ポップアップのルートカメラ

    protected GameObject eventListener_; // 終了イベントの受信者
    protected string methodName_ = string.Empty; // 終了イベントの受信メソッド名
    private List<UICamera> cameraList_ = new List<UICamera>(); // 当たり判定を無効化した他のカメラのリスト

    /// <summary>
    /// 開始
    /// </summary>
    protected virtual void Awake()
    {
        // 未設定ならカメラを探す
        if (null == rootCamera_)
        {
            rootCamera_ = GetComponentInChildren<UICamera>();

            // 子になければ自身から探す
            if (null == rootCamera_)
            {
                rootCamera_ = GetComponent<UICamera>();
            }
        }
    }

    /// <summary>
    /// 終了
    /// </summary>
    protected virtual void OnDestroy()
    {
        // Clears the static reference only when this object is the cached one, so destroying a
        // stray copy does not drop the live instance.
        if (instance_ == this)
        {
            instance_ = null;
        }
    }

    /// <summary>
    /// オープン
    /// </summary>
    protected virtual void OnShow(GameObject eventListener = null, string methodName = "")
    {
        gameObject.SetActive(true);
        SetEventListener(eventListener, methodName);
        EnableCollision(false); // 後ろの画面がタッチを受けないようにする
    }

    /// <summary>
    /// 終了イベントの受信設定
    /// </summary>
    private void SetEventListener(GameObject eventListener, string methodName)
    {
        eventListener_ = eventListener;
        methodName_ = methodName;
    }

    /// <summary>
    /// クローズ
    /// </summary>
    protected virtual void OnClose()
    {
        EnableCollision(true); // 後ろの画面のタッチを元に戻す
        gameObject.SetActive(false);
        // Destroy takes effect at the end of the frame, so the listener fields read by
        // DispatchEvent below are still set.
        Destroy(gameObject);
        instance_ = null;
        DispatchEvent(); // 閉じた後に終了イベントを送信する

    }

    /// <summary>
    /// 終了イベント送信
    /// </summary>
    protected void DispatchEvent()
    {
        if (null != eventListener_ && !string.IsNullOrEmpty(methodName_))
        {
            eventListener_.SendMessage(methodName_);
        }
    }

    /// <summary>
    /// ポップアップ以外のUIカメラの当たり判定を切り替える
    /// </summary>
    protected void EnableCollision(bool enable)
    {
        if (null != rootCamera_)
        {
            CommonUtil.EnableUICameraCollision(enable, rootCamera_, cameraList_);
        }
    }

    protected virtual void Update()
    {
        // バックキーで閉じる
        if (CommonUtil.IsBackKeyPressed(gameObject))
        {
            OnClose();
        }
    }
}
