/*
 * Keeps one level's running score, coins, kill count and play timers, and pushes score and coin
 * totals to LevelUIManager.instance whenever they change. The score, coin, timer and most count
 * values sit in NMSGSV.CSecureVar wrappers, and their properties read and write them only through
 * Get and Set. The newest constructed object becomes the static instance. Its owner must call
 * Update each frame for the timers to run. OnStartRound, OnEndRound and UpdateStageClearTime then
 * turn those timers into round bonuses and stored clear times.
 */
using UnityEngine;

public class LevelScoreData : System.IDisposable
{
	public int killCount;
	public bool isCleared;
	public bool isDrawed;
	public bool autoPlayUsed;
	public int newClearTime;
	public bool isNewRecord;

	public static LevelScoreData instance;

	public int vipBonusCoin;
	private NMSGSV.CSecureVar<int> chestOpenCount_ = new NMSGSV.CSecureVar<int>(0);
	public int chestOpenCount
	{
		get
		{
			return chestOpenCount_.Get();
		}
		set
		{
			chestOpenCount_.Set(value);
		}
	}		

	private NMSGSV.CSecureVar<int> firstboxround_ = new NMSGSV.CSecureVar<int>(0);
	public int firstboxround
	{
		get
		{
			return firstboxround_.Get();
		}
		set
		{
			firstboxround_.Set(value);
		}
	}
	
	private NMSGSV.CSecureVar<int> firsttaground_ = new NMSGSV.CSecureVar<int>(0);
	public int firsttaground
	{
		get
		{
			return firsttaground_.Get();
		}
		set
		{
			firsttaground_.Set(value);
		}
	}

	private NMSGSV.CSecureVar<int> tagCount_ = new NMSGSV.CSecureVar<int>(0);
	public int tagCount
	{
		get
		{
			return tagCount_.Get();
		}
		set
		{
			tagCount_.Set(value);
		}
	}

	private NMSGSV.CSecureVar<int> baseScore_ = new NMSGSV.CSecureVar<int>(0);
	private NMSGSV.CSecureVar<int> bonusScore_ = new NMSGSV.CSecureVar<int>(0);
	private NMSGSV.CSecureVar<int> coin_ = new NMSGSV.CSecureVar<int>(0);

	private NMSGSV.CSecureVar<float> elapsedTime_ = new NMSGSV.CSecureVar<float>(0f);
	private NMSGSV.CSecureVar<float> elapsedRoundTime_ = new NMSGSV.CSecureVar<float>(0f);
	private NMSGSV.CSecureVar<int> _eventMobKillCount = new NMSGSV.CSecureVar<int>(0);
	private NMSGSV.CSecureVar<int> _eventMobKillCount2 = new NMSGSV.CSecureVar<int>(0);

	public bool enabled = true;

	/// <summary>
	/// Each new object replaces whatever instance held before, so the last one constructed is the
	/// one other code reaches.
	/// </summary>
	public LevelScoreData()
	{
		instance = this;
	}

	/// <summary>
	/// The finalizer only clears the static instance if it refers to this object, but while it does
	/// this object stays reachable, so this only runs after something else has replaced or cleared instance.
	/// </summary>
	~LevelScoreData()
	{
		Dispose();
	}

	public void Dispose()
	{
		if (instance == this)
		{
			instance = null;
		}
		System.GC.SuppressFinalize(this);
	}

	/// <summary>
	/// This is not a MonoBehaviour, so nothing calls it automatically. Both timers advance by the
	/// scaled frame delta, so they stop while Time.timeScale is 0 and stay frozen while enabled is
	/// false.
	/// </summary>
	public void Update()
	{
		if (!enabled)
		{
			return;
		}
		
		float delta = Time.deltaTime;
		
		elapsedTime += delta;
		elapsedRoundTime += delta;
	}

	public int baseScore
	{
		get
		{
			return baseScore_.Get();
		}
		set
		{
			baseScore_.Set(value);
		}
	}

	public int bonusScore
	{
		get
		{
			return bonusScore_.Get();
		}
		set
		{
			bonusScore_.Set(value);
		}
	}

	public int coin
	{
		get
		{
			return coin_.Get();
		}
		set
		{
			coin_.Set(value);
		}
	}

	public float elapsedTime
	{
		get
		{
			return elapsedTime_.Get();
		}
		set
		{
			elapsedTime_.Set(value);
		}
	}

	public float elapsedRoundTime
	{
		get
		{
			return elapsedRoundTime_.Get();
		}
		set
		{
			elapsedRoundTime_.Set(value);
		}
	}

	public int eventMobKillCount
	{
		get
		{
			return _eventMobKillCount.Get();
		}
		set
		{
			_eventMobKillCount.Set(value);
		}
	}

	public int eventMobKillCount2
	{
		get
		{
			return _eventMobKillCount2.Get();
		}
		set
		{
			_eventMobKillCount2.Set(value);
		}
	}

	/// <summary>
	/// Every call counts one kill, even for a zero or negative score. The UI shows base plus bonus,
	/// and LevelUIManager.instance must exist.
	/// </summary>
	public void AddBaseScore(int score)
	{
		baseScore += score;
		
		LevelUIManager.instance.SetScore(baseScore + bonusScore);
		++killCount;
	}

	public void AddBonusScore(int score)
	{
		// Zero and negative bonuses are dropped, so this method never lowers bonusScore.
		if(score <= 0)
		{
			return;
		}
		
		bonusScore += score;
		
		LevelUIManager.instance.SetScore(baseScore + bonusScore);
	}

	public void AddCoin(int addcoin)
	{
		coin += addcoin;
		
		LevelUIManager.instance.SetCoin(coin);
	}

	public void OnStartRound()
	{
		BattleLogManager.RoundStart(LevelRoundData.instance.GetCurrentRound());
		elapsedRoundTime = 0f;
	}

	public void OnEndRound()
	{
		const int BONUS_SCORE_DEFAULT = 500;
		const float BONUS_SCORE_MULTIPLIER = 50f;
		const float ELAPSED_BASE_SEC = 30.0f;
		
		// The bonus is 500 plus 50 per second under 30 seconds, truncated to int. A 20 s round
		// gives 500 + 10 × 50 = 1000. A 40 s round gives 0 and a 45 s round gives -250;
		// AddBonusScore ignores both and the log call is skipped.
		int bonusScore = (int)(BONUS_SCORE_DEFAULT + (ELAPSED_BASE_SEC - elapsedRoundTime) * BONUS_SCORE_MULTIPLIER);
		AddBonusScore(bonusScore);
		
		if (bonusScore > 0)
		{
			BattleLogManager.BonusScore(bonusScore);
		}
		
		NMLog.SurvivalPlay();
	}

	public void UpdateStageClearTime(int stageIndex)
	{
		int clearBefore = SharedData.GetStageClearTime(stageIndex);
		// The clear time is the level's total elapsed time in whole seconds, e.g. 83.6 s becomes
		// 84. Only a value strictly below the stored one counts as a record.
		newClearTime = Mathf.RoundToInt(elapsedTime);
		isNewRecord = (newClearTime < clearBefore);
		
		if (isNewRecord == true)
		{
			SharedData.SetStageClearTime(stageIndex, newClearTime);
			
			// The theme sits in the ten-thousands of the stage index, e.g. 30205 gives theme 3. A
			// leaderboard score is reported only once that theme counts as cleared, and it uses
			// the theme's total time from SharedData.
			int theme = stageIndex / 10000;
			
			if (CommonUtil.IsClearedTheme(theme))
			{
				Plugins.GameCenter.ReportScore(Plugins.GameCenter.GetDungeonLeaderBoardID(theme), SharedData.GetThemeClearTime(theme));
			}
		}
	}
}
