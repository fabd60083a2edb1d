/*
 * Object pool for charge points. Initialize stores the parent and starts an asynchronous
 * Addressables load of "ShurikenChargedPoint". Only when that load succeeds is the prefab
 * registered under "ShurikenChargePoint" and the base pool initialized with the stored parent.
 * SpawnShurikenChargePoint pops the given number of points and spreads them over the upper half
 * circle around a position.
 */
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Random = UnityEngine.Random;

[Serializable]
public class ShurikenChargePointSpawner : ObjectPooling<ShurikenChargePoint>
{
    private GameObject ChargedObj;

    public float spawnDistance;
    public float randomRange;

    public override void Initialize(Transform transform)
    {
        parent = transform;
        Addressables.LoadAssetAsync<GameObject>("ShurikenChargedPoint").Completed += OnObjectLoaded;
    }

    private void OnObjectLoaded(AsyncOperationHandle<GameObject> handle)
    {
        if (handle.Status == AsyncOperationStatus.Succeeded)
        {
            ChargedObj = handle.Result;
            objectDictionary.Add("ShurikenChargePoint", ChargedObj);
            // Base initialization waits for the load; before it finishes, the pool has not been
            // set up.
            base.Initialize(parent);
        }
        else
        {
            Debug.LogError("Failed to load EffectProfil from Addressables: " + handle.DebugName);
        }
    }
    
    public void SpawnShurikenChargePoint(Vector3 position, int chargedPointIndex)
    {
        // 각도 간격 계산
        float angleStep = 180f / chargedPointIndex * Mathf.Deg2Rad;
        
        // 캐싱
        Vector2 dir = new Vector2(1, 1);
        Singleton<GameManager>.Instance.PlayerStateMachine.PlayerRunTimeData.AddMoney(0);
        for (int i = 1; i <= chargedPointIndex; i++)
        {
            float angleOffset = Random.Range(-15f, 15f) * Mathf.Deg2Rad;
            float angle = (i * angleStep) + angleOffset;

            dir.Set(Mathf.Cos(angle), Mathf.Sin(angle));

            // 자원 포인트 방향 벡터 및 속도 랜덤 초기화
            Vector2 velocityVec = dir.normalized * spawnDistance * Random.Range(0.7f, 1f);
            // The two-argument constructor leaves z at 0, so the scatter stays in the plane.
            Vector3 randomOffset = new Vector3(Random.Range(-randomRange, randomRange), Random.Range(-randomRange, randomRange));

            // 객체 생성
            ShurikenChargePoint chargedPoint = Pop("ShurikenChargePoint");
            chargedPoint.transform.position = position + randomOffset;
            // This is assigned after Pop; the charge point reads it only after its one-frame wait
            // in Move.
            chargedPoint.startVelocity = velocityVec;
        }
    }
}
