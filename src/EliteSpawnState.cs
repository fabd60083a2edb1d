using System.Collections;
using VelvaBex.Elite;
using VelvaBex.Elite.Animation;
using UnityEngine;

/// <summary>
/// Plays Idle, then creates a copy of the spawner and starts spawning minions.
/// </summary>
public class EliteSpawnState : BossStateNode
{
    [SerializeField]
    private SpawnManager monsterSpawner;

    protected override void OnStart()
    {
    }

    protected override void OnStop()
    {
    }

    protected override void OnSuccess()
    {
    }

    protected override IEnumerator OnUpdate()
    {
        boss.ChangeAnimation(GetAnimationParameter.Idle);
        yield return CheckAnimationEnd();
        SpawnManager spawner = Instantiate(monsterSpawner);
        // The copy's enemies join the scene's list, as a repeating spawner's do, so that the culling shows them
        // once their wave spawns them.
        foreach (Enemy.StateMachine.EnemyStateMachine enemy in spawner.GetComponentsInChildren<Enemy.StateMachine.EnemyStateMachine>(true))
        {
            Singleton<GameManager>.Instance.CurrentGameSequenceManager.EnemyStateMachines.Add(enemy.Entity);
        }
        // The copy's Start runs first, so it does not hide the wave that StartSpawn shows.
        yield return MyWaitForUpdate.Get();
        spawner.StartSpawn();
        Success();
    }
}
