using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sprite animation, a simple UV movement-based animation system.
/// Use with your atlases for non-dynamic textures.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(UISprite))]
public class UISpriteGleamAnimation : MonoBehaviour
{
    float mDelayTime = 0.0f;
    UISprite mSprite;
    float mDelta = 0f;
    int mIndex = 0;
    [SerializeField]
    float mNextDelay = 1.0f;
    [SerializeField]
    int mFPS = 30;
    [SerializeField]
    string mPrefix = "";
    [SerializeField]
    bool mLoop = true;
    bool mActive;
    List<string> mSpriteNames = new List<string>();

    /// <summary>
    /// Number of frames in the animation.
    /// </summary>

    public int frames { get { return mSpriteNames.Count; } }

    /// <summary>
    /// Animation framerate.
    /// </summary>

    public int framesPerSecond { get { return mFPS; } set { mFPS = value; } }

    /// <summary>
    /// Sprite name prefix used to filter atlas sprites.
    /// </summary>

    public string namePrefix
    {
        get
        {
            return mPrefix;
        }
        set
        {
            if (mPrefix != value)
            {
                mPrefix = value;
                RebuildSpriteList();
            }
        }
    }

    /// <summary>
    /// Whether the animation will loop.
    /// </summary>

    public bool loop { get { return mLoop; } set { mLoop = value; } }

    /// <summary>
    /// Returns is the the animation still running
    /// </summary>
    public bool isPlaying { get { return mActive; } }

    void Update()
    {
        // Runs only in play mode with at least two frames and a positive FPS. The sprite plays
        // once, hides, waits mNextDelay seconds, then plays again.
        if (mActive && mSpriteNames.Count > 1 && Application.isPlaying && mFPS > 0f)
        {
            mDelta += Time.deltaTime;
            float rate = 1f / mFPS;

            if (rate < mDelta)
            {
                // The overflow is carried over, so on a long frame the animation still advances
                // only one frame per Update.
                mDelta = (rate > 0f) ? mDelta - rate : 0f;

                // After the last frame it resets to frame 0 and hides the sprite until the delay
                // has passed.
                if (++mIndex >= mSpriteNames.Count)
                {
                    mIndex = 0;
                    mActive = false;

                    //루프하지않으면 다시 이펙트가 나오지 않도록 비활성화 시킨다.
                    mSprite.enabled = false;
                    mSprite.spriteName = mSpriteNames[mIndex];
                }

                if (mActive)
                {
                    mSprite.spriteName = mSpriteNames[mIndex];
                }
            }
        }
        else if(!mActive && mSpriteNames.Count > 1 && Application.isPlaying && mFPS > 0f)
        {
            mDelayTime += Time.deltaTime;
            
            if(mNextDelay < mDelayTime)
            {
                mDelayTime = 0.0f;
                mActive = true;
                mSprite.enabled = true;
            }
        }
    }

    void RebuildSpriteList()
    {
        // The list is built only once; later prefix changes do not rebuild a list that is already
        // filled.
        if (mSpriteNames.Count > 0)
            return;

        if (mSprite == null) mSprite = GetComponent<UISprite>();
        mSpriteNames.Clear();

        if (mSprite != null && mSprite.atlas != null)
        {
            List<UIAtlas.Sprite> sprites = mSprite.atlas.spriteList;

            for (int i = 0, imax = sprites.Count; i < imax; ++i)
            {
                UIAtlas.Sprite sprite = sprites[i];

                if (string.IsNullOrEmpty(mPrefix) || sprite.name.StartsWith(mPrefix))
                {
                    mSpriteNames.Add(sprite.name);
                }
            }

            // Frames play in name order, so sprite names must sort in animation order.
            mSpriteNames.Sort();
        }
    }

    /// <summary>
    /// Reset the animation to the beginning.
    /// </summary>

    public void Reset()
    {
        mActive = true;
        mIndex = 0;
        mDelayTime = 0.0f;

        if (mSprite != null && mSpriteNames.Count > 0)
        {
            mSprite.spriteName = mSpriteNames[mIndex];
        }
    }

    void OnEnable()
    {
        RebuildSpriteList();
        Reset();
    }
}
