/*
 * Pools oil-splatter sprites from an addressable OilProfile and places a random one of the
 * requested kind at a hit point. Initialize only stores the parent and starts the load.
 * OnProfileLoaded registers each profile entry under a generated key, records those keys per
 * OilType in oilKeys, and then runs the base pool setup. SpreadOil pops a sprite by one of those
 * keys and shows it at full alpha. After disappearTime it fades the sprite over alphaTime and
 * pushes it back under the same key.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.AddressableAssets;
using VelvaBex.LayerMask;
using System.Collections.Generic;

[System.Serializable]
public class OilPaintPoolingManager : ObjectPooling<SpriteRenderer>
{
    private OilProfile oilProfile;
    private Dictionary<OilType, List<string>> oilKeys = new Dictionary<OilType, List<string>>();

    
    public override void Initialize(Transform transform)
    {
        this.parent = transform;
        // OilProfile 비동기 로딩
        Addressables.LoadAssetAsync<OilProfile>("OilProfile").Completed += OnProfileLoaded;
    }

    private void OnProfileLoaded(UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<OilProfile> handle)
    {
        if (handle.Status == UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded)
        {
            oilProfile = handle.Result;
            oilKeys[OilType.Dead] = new List<string>();
            oilKeys[OilType.Hit] = new List<string>();
            oilKeys[OilType.Shuriken] = new List<string>();

            for (int i = 0; i < oilProfile.deadOilObjects.Count; i++)
            {
                // Keys are a prefix plus the list index, so the third dead entry becomes Dead_2;
                // SpreadOil later pops and pushes with exactly this string.
                string key = $"Dead_{i}";
                objectDictionary.Add(key, oilProfile.deadOilObjects[i]);
                oilKeys[OilType.Dead].Add(key);
            }

            for (int i = 0; i < oilProfile.hitOilObjects.Count; i++)
            {
                string key = $"Hit_{i}";
                objectDictionary.Add(key, oilProfile.hitOilObjects[i]);
                oilKeys[OilType.Hit].Add(key);
            }

            for (int i = 0; i < oilProfile.shurikenDashOilObjects.Count; i++)
            {
                string key = $"Shuriken_{i}";
                objectDictionary.Add(key, oilProfile.shurikenDashOilObjects[i]);
                oilKeys[OilType.Shuriken].Add(key);
            }
            // The base setup runs only here, after every key is registered; if the load fails it
            // is never called.
            base.Initialize(this.parent);
        }
        else
        {
            Debug.LogError("Failed to load OilProfile from Addressables: " + handle.DebugName);
        }
    }

    public void SpreadOil(OilType oilType, Vector3 point, Enemy.StateMachine.EnemyStateMachine enemy)
    {
        if (enemy is Enemy.EnemyRifleMan)
            return;

        // Until the profile has loaded, oilProfile is null and oilKeys is empty, so a call made
        // before then, or for a type with no entries, spawns nothing.
        if (oilProfile == null || !oilKeys.ContainsKey(oilType) || oilKeys[oilType].Count == 0)
            return;

        int randomIndex = Random.Range(0, oilKeys[oilType].Count);
        string oilKeyType = oilKeys[oilType][randomIndex];

        SpriteRenderer oilSprite = Pop(oilKeyType);

        if (oilSprite != null)
        {
            // The splat is shifted one unit further along z than the hit point.
            oilSprite.transform.position = point + new Vector3(0f, 0f, 1f);
            oilSprite.transform.rotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360));
            // A reused sprite comes back at zero alpha from its previous fade, so alpha is reset
            // to 1 while its tint is kept.
            oilSprite.color = new Color(oilSprite.color.r, oilSprite.color.g, oilSprite.color.b, 1f);

            // The final true makes the delay ignore time scale; the fade tween itself is created
            // with default settings.
            DOVirtual.DelayedCall(oilProfile.disappearTime, () =>
            {
                if (oilSprite != null)
                    oilSprite.DOFade(0f, oilProfile.alphaTime).OnComplete(() =>
                    {
                        ReturnToPool(oilKeyType, oilSprite);
                    });
            }, true);
        }
    }

    private void ReturnToPool(string key, SpriteRenderer obj)
    {
        Push(key, obj);
    }
}
