/*
 * Base for loading-screen panels. It stores the next level name that LoadingMain passes in, finds
 * the camera among its parents, and each frame moves one highlighted dot along dotsSprite.
 * SetTexture is empty here and can be overridden.
 */
using UnityEngine;

public class LoadingPanelBase : MonoBehaviour 
{

	protected string _nextLevelName = string.Empty;

	public string NextLevelName
	{
		set{ _nextLevelName = value; }
	}

	public UISprite textSprite_Waiting;
	public UISprite[] dotsSprite;

	protected Camera       camera_;
	protected float remainTime_ = 0.0f;
	
	void Awake()
	{ 
		camera_ = NGUITools.FindInParents<Camera>(gameObject); 
	}
	
	// Update is called once per frame
	void Update () 
	{
		UpdateDot();
	}
	
	private int mCnt = 0;
    protected void UpdateDot()
    {
		remainTime_ -= Time.deltaTime;
		// Every 0.4 s one dot gets loading_c01 and the rest loading_c02, and the highlight then
		// steps forward and wraps. Adding 0.4 instead of resetting keeps the rhythm when a frame
		// overshoots. With three dots the highlight goes 0,1,2,0.
		if( remainTime_ < 0.0f )
		{
			remainTime_ += 0.4f;
			
			for( int i = 0; i < dotsSprite.Length; i++ )
			{
				if( i == mCnt )
				{                   
					dotsSprite[i].spriteName = "loading_c01";
				}
				else
				{
					dotsSprite[i].spriteName = "loading_c02";
				}
			}
			
			mCnt++;
			if( mCnt == dotsSprite.Length )
			{
				mCnt = 0;
			}
		}
    }

	public virtual void SetTexture( Texture texture )
	{
	
	}
	
}
