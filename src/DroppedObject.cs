/*
 * Moves one dropped pickup from its start point to a landing spot along a bouncing ballistic arc
 * while spinning it. The local player can collect it only after it first touches down. Collecting
 * adds its coins, or grants a random drop buff when its coin value is zero, and then floats the
 * object upward until it is destroyed. A pickup left uncollected blinks and is destroyed by
 * BlinkRoutine.
 */
using UnityEngine;
using System.Collections;

public class DroppedObject : MonoBehaviour
{	
	private const float g_ = 12.6f;
	
	private float v0_;
	private float t_;
	private Vector3 startPosition_;
	private Vector3 destPosition_;
	private float speed_;
	private float delta_;
    private float rotY_;
	
    private enum STATE
    {
        NONE_EATABLE = 0,
        EATABLE = 1,
        EATEN = 2
    }
	
	public float rotationSpeed = 1f;

    private STATE state_;
    private int coin_;
	
	// Use this for initialization
	void Start () 
	{
        rotY_ = Random.Range(0f, 360f);
        state_ = STATE.NONE_EATABLE;
	}
	
	// Update is called once per frame
	void Update ()
	{
		UpdatePosition();
		UpdateRotation();
	}
	
	void UpdatePosition()
	{
        if (state_ != STATE.EATEN)
        {
            delta_ += speed_ * Time.deltaTime;
            Vector3 pos = Vector3.Lerp(startPosition_, destPosition_, delta_);
            pos.y = GetY();
            transform.position = pos;
        }
        else
        {
            Vector3 pos = transform.position;
            pos.y += 0.1f;
            transform.position = pos;

            if (pos.y > startPosition_.y + 2.5f)
            {
                Destroy(gameObject);
            }
        }
	}
	
	void UpdateRotation()
	{
        if (state_ != STATE.EATEN)
        {
            // Base spin is one turn per second, doubled once eaten, and rotationSpeed scales the
            // accumulated angle.
            rotY_ += Time.deltaTime * 360f;
        }
        else
        {
            rotY_ += Time.deltaTime * 720f;
        }
		
		if (rotationSpeed > 0f)	// if zero, no rotation
		    transform.rotation = Quaternion.AngleAxis(rotY_ * rotationSpeed, Vector3.up);
	}
	
	float GetY()
	{
		t_ += Time.deltaTime;
		float baseY = state_ == STATE.NONE_EATABLE ? startPosition_.y : destPosition_.y;
		float y = v0_ * t_ - 0.5f * g_ * t_ * t_;
		// Falling below the landing height starts a bounce: the launch speed is scaled by 0.7,
		// time restarts from the landing height, the pickup becomes eatable and BlinkRoutine is
		// started. For example, v0 8 gives a second hop at 5.6.
		if (y + baseY < destPosition_.y) {
			v0_ *= 0.7f;
			baseY = destPosition_.y;
			y = 0f;
			t_ = 0f;

            state_ = STATE.EATABLE;
            StartCoroutine("BlinkRoutine");
		}
		
		return y + baseY;
	}
	
	void SetStartPosition(Vector3 startPosition)
	{
		startPosition_ = startPosition;
	}
	
	void SetDestination(Vector3 destPosition)
	{
		destPosition_ = destPosition;
		v0_ = Random.Range(4f, 10f);
		// t1 is the positive root of start.y + v0*t - g*t²/2 = dest.y, the time of the first
		// landing. speed_ = 1/t1 makes the horizontal Lerp reach the destination exactly then.
		// Example: with equal heights and v0 6.3, t1 = 12.6/12.6 = 1 s.
		float t1 = (v0_ + Mathf.Sqrt(v0_ * v0_ + 2 * g_ * (startPosition_.y - destPosition.y))) / g_;
		speed_ = 1f / t1;
	}

    void SetCoin(int coin)
    {
        coin_ = coin;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject == LevelManager.instance.GetMyPlayer() && state_ == STATE.EATABLE)
        {
            Eat();
        }
    }

    void OnTriggerStay(Collider other)
    {
        // Repeating the enter check each frame lets a player already standing on the spot collect
        // the pickup as soon as it becomes eatable.
        OnTriggerEnter(other);
    }

    void Eat()
    {
        // Setting EATEN first makes later trigger calls fail the EATABLE check, so a pickup is
        // collected only once.
        state_ = STATE.EATEN;
        if (coin_ > 0) 
        {
            if (!FriendManager.instance.CheckPunished(Punish.ZeroProfit))
            {
                LevelManager.instance.GetMyPlayerAI().AddCoin(coin_);
                BattleLogManager.BonusCoin(coin_);
            }
        }
        else
        {
            AddRandomBuff();
        }

        // Blinking may have hidden the renderer, so it is shown again for the rise. The blink
        // routine is stopped so that it cannot destroy the object mid-rise.
        MeshRenderer mr = GetComponentInChildren<MeshRenderer>();
        mr.enabled = true;  // reset

        AudioSource aud = GetComponent<AudioSource>();
        AudioManager.PlaySFX(aud);

        StopCoroutine("BlinkRoutine");
    }

    void AddRandomBuff()
    {
        if (LevelScoreData.instance.firstboxround == 0)
        {
            LevelScoreData.instance.firstboxround = LevelRoundData.instance.GetCurrentRound();
        }
        LevelScoreData.instance.chestOpenCount++;

        int id = 0;
        // Round 1 always gives BloodLust (id 3). Later rounds draw 1 to 5, since the integer
        // Random.Range excludes 6.
        if (LevelRoundData.instance.GetCurrentRound() == 1) {
            id = 3;
        } else {
            id = UnityEngine.Random.Range(1, 6);
        }

        switch(id)
        {
            case 1: { DropBuffManager.Heal(); } break;
            case 2: { DropBuffManager.HumanBomb(); } break;
            case 3: { DropBuffManager.BloodLust(); } break;
            case 4: { DropBuffManager.DoubleScore(); } break;
            case 5: { DropBuffManager.Invincible(); } break;
        }
    }

    IEnumerator BlinkRoutine()
    {
        // Zero-coin pickups wait 10 extra seconds. A coin therefore lasts 5 s after landing (2 s
        // shown, then 3 s blinking) and a zero-coin pickup lasts 15 s.
        if (coin_ == 0)
        {
            yield return new WaitForSeconds(10f);
        }
        yield return new WaitForSeconds(2);

        float timeStamp = Time.time;
        MeshRenderer mr = GetComponentInChildren<MeshRenderer>();
        while (Time.time - timeStamp < 3f)
        {
            // The renderer toggles every 0.1 s: even tenths visible, odd tenths hidden.
            int count = Mathf.FloorToInt((Time.time - timeStamp) / 0.1f);
            if (count % 2 == 0)
            {
                mr.enabled = true;
            }
            else
            {
                mr.enabled = false;
            }
            yield return null;
        }

        Destroy(gameObject);
    }
}
