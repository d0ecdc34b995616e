/*
 * Holds one ranking entry, keeping rank, score and character in CSecureVar<int> behind plain int
 * properties, and maps a rank and percentage to a localized grade name.
 */
using UnityEngine;
using LitJson;
using NMSGSV;

public class UserRankData {
	NMSGSV.CSecureVar<int> rank_ = new CSecureVar<int> ();
    public int rank {
        get { return rank_.Get(); }
        set { rank_.Set(value); }
    }
    public string nick;
    public string rankSlotNick;
    public string userid;

    NMSGSV.CSecureVar<int> score_ = new CSecureVar<int>();
    public int score {
        get { return score_.Get(); }
        set { score_.Set(value); }
    }

    NMSGSV.CSecureVar<int> character_ = new CSecureVar<int>();
    public int character {
        get { return character_.Get(); }
        set { character_.Set(value); }
    }

    public string rank_grade_name;
    public string img_url;
    public bool block_info = false;
}

public class PVPRankGrade
{
	private static readonly float[] listRate_ = {
		1,
		5,
		10,
		20,
		30,
		40,
		50,
		60,
		70,
		80,
		90,
		100
	};
	private static readonly float[] listNewbieRate_ = {
		1,
		5,
		10,
		20,
		30,
		40,
		50,
		60,
		70,
		80,
		90,
		100
	};
	
	private static string GetGradeName(int rank, float rankRate, float[] list, string label)
	{
		// Rank 1 gets grade 1, ranks 2 to 10 grade 2, and 11 to 50 grade 3. Other ranks use the
		// index of the first table entry not below rankRate, plus 4, so a rate of 15 matches 20 at
		// index 3 and gives grade 7.
		int grade = 0;
		if(rank == 1)
		{
			grade = 1;
		}
		else if(rank >= 2 && rank <= 10)												//2~10
		{
			grade = 2;
		}
		else if(rank >= 11 && rank <= 50)												//11~50
		{
			grade = 3;
		}
		else
		{
			for (; grade < list.Length; ++grade)
			{
				if (rankRate <= list[grade])
				{
					break;
				}
			}
			grade += 4;
		}
		// The grade number is appended to label to form the localization key.
		return Localization.instance.Get(label + grade);
	}
}
