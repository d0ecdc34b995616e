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
		TestHost.UnitPrefabs("m", "_AI", "");
		friend = Unit("Player", Vector3.zero, friendHp);
		friend.partyIndex = (int)PartyIndex.SummonFriend;
		mob = Unit("Monster", new Vector3(1.5f, 0f, 0f), 1000);
		EngineHost.Step(0.02f);
		mob.GotoTargetedState(friend.GetRootGameObject());
	}

	// A character made from its prefabs as the loader makes it, with a nav agent.
	static AI Unit(string tag, Vector3 position, int hp)
	{
		AI ai = TestHost.Unit("m", "_AI", tag);
		GameObject root = ai.GetRootGameObject();
		root.transform.position = position;
		root.AddComponent<NavMeshAgent>();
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
