using UnityEngine;
using Xunit;

public class BattleTests
{
	[Fact]
	public void AttackerInRangeHitsItsTargetThroughChaseAttack()
	{
		AI friend, mob;
		Battle(1000, out friend, out mob);

		Assert.True(TestHost.RunUntil(() => friend.status.hp < 1000));
		Assert.True(friend.IsHitState());
		Assert.True(TestHost.RunUntil(() => mob.status.hp < 1000));
		Assert.True(mob.IsHitState());
	}

	[Fact]
	public void UnitWhoseHPReachesZeroGoesToDie()
	{
		AI friend, mob;
		Battle(1, out friend, out mob);

		Assert.True(TestHost.RunUntil(() => friend.IsDead()));
		Assert.True(State(friend, "Die").enabled);
		Assert.False(State(friend, "Hit").enabled || State(friend, "Targeted").enabled);
		Assert.False(friend.GetRootGameObject().GetComponent<NavMeshAgent>().enabled);
		Assert.True(TestHost.RunUntil(() => mob._targetObject == null));
	}

	// A level's LevelManager and its round data (its Start, which loads the scene, left out), the summoned
	// friend and a monster 1.5 apart, basic attacks reaching 2; then the monster goes for the friend.
	static void Battle(int friendHp, out AI friend, out AI mob)
	{
		TestHost.Reset();
		SharedData.stageIndex = 10102;
		TestHost.WriteResource("text/level/10102.txt", "[{\"level\":\"L\",\"detail\":[{\"round\":[]}]}]");
		new GameObject("Level").AddComponent<LevelManager>().enabled = false;
		LevelRoundData.instance.CreateCache();
		friend = Unit("Player", Vector3.zero, friendHp);
		friend.partyIndex = (int)PartyIndex.SummonFriend;
		mob = Unit("Monster", new Vector3(1.5f, 0f, 0f), 1000);
		EngineHost.Step(0.02f);
		mob.GotoTargetedState(friend.GetRootGameObject());
	}

	// A character (model with clips and skills) with its AI under it, as the loader puts them together;
	// the AI prefab's serialized arrays are empty, not null.
	static AI Unit(string tag, Vector3 position, int hp)
	{
		GameObject root = new GameObject(tag);
		root.tag = tag;
		root.transform.position = position;
		root.AddComponent<NavMeshAgent>();
		GameObject model = TestHost.Child(root, "model");
		Animation animation = model.AddComponent<Animation>();
		foreach (string clip in new[] { "wait", "walk", "attack01", "hit", "die" })
			animation.AddClip(new AnimationClip { length = 0.3f }, clip);
		model.AddComponent<AnimationController>();
		model.AddComponent<SkillManager>().skillList = new[] { new SkillData { aniName = "attack01", range = 2f, normalHit = new HitData { hitType = HitType.Weak } } };
		AI ai = TestHost.Child(root, "AI").AddComponent<AI>();
		ai.data = new AIData { idleScript = "", targetedScript = "ChaseAttack", skillUseRate = new int[0] };
		ai.linkedObjects = new GameObject[0];
		ai._immuneList = new BuffType[0];
		ai.status.maxhp = ai.status.hp = hp;
		ai.status.atk = 100;
		ai.status.atk_delay = 1f;
		return ai;
	}

	static State State(AI ai, string name)
	{
		return ai.transform.FindChild(name).GetComponent<State>();
	}
}
