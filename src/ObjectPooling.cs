/*
 * Keyed pool over Unity's ObjectPool. Subclasses fill objectDictionary with prefabs, and
 * Initialize then builds one pool per key. Instances are created on demand and given an
 * ObjectPoolCallBack that pushes them back under their key when disabled or when their particles
 * stop. Pop activates an instance, reparents it and records it as active along with its key. Push
 * and ReleaseAll use that record so each instance is released only once.
 */
using System;
using System.Collections.Generic;
using VelvaBex.RunTime;
using UnityEngine;
using UnityEngine.Pool;

public abstract class ObjectPooling<T> where T : Component
{
    protected Dictionary<string, ObjectPool<T>> objectPools = new Dictionary<string, ObjectPool<T>>();
    
    protected Dictionary<string, GameObject> objectDictionary = new Dictionary<string, GameObject>();
    
    /// <summary>
    /// Maps each popped instance to the key of its pool, so ReleaseAll can find the right pool.
    /// </summary>
    protected Dictionary<T, string> poolObjectsMapping = new Dictionary<T, string>();

    protected HashSet<T> activeObjects = new HashSet<T>();

    protected Transform parent;

    public virtual void Initialize(Transform transform)
    {
        parent = transform;
        CreateObjectPool();
    }

    void CreateObjectPool()
    {
        // Replaces any earlier pools, so calling Initialize again drops the old ones.
        objectPools = new Dictionary<string, ObjectPool<T>>();
        
        foreach (var pair in objectDictionary)
        {
            //프팹들을 만들고 컴포넌트를 가져옴
            ObjectPool<T> pool = new ObjectPool<T>(createFunc: () => InstantiatePool(pair), 
                actionOnGet: obj => obj.gameObject.SetActive(true), 
                actionOnRelease: obj => obj.gameObject.SetActive(false), 
                actionOnDestroy: null, 
                collectionCheck: true, 
                defaultCapacity: 10, 
                maxSize: 10000);
            
            objectPools.Add(pair.Key, pool);
        }
    }

    T InstantiatePool(KeyValuePair<string, GameObject> pair)
    {
        GameObject instance = GameObject.Instantiate(objectDictionary[pair.Key]);
        var callBack = instance.AddComponent<ObjectPoolCallBack>();
        T component = instance.GetComponent<T>();

        callBack.CallBackComponent = component;
        // The lambda captures this pool's key, so a returning instance goes back to the pool that
        // created it.
        callBack.ReturnAction = (value) => Push(pair.Key, value.CallBackComponent as T);

        return component;
    }

    public virtual T Pop(string key)
    {
        if (objectPools.ContainsKey(key))
        {
            T obj = objectPools[key].Get();
            // Passing true keeps the instance's world position while it moves under parent.
            obj.transform.SetParent(parent,true);
            activeObjects.Add(obj);
    
            // An instance is mapped only while it is popped, because Push and ReleaseAll remove
            // the mapping and the active entry together.
            poolObjectsMapping.Add(obj, key);
            
            return obj;
        }
        
        Debug.LogError("존재 하지 않는 이펙트 키 호출" + key);

        return null;
    }
    
    protected virtual void Push(string key, T obj)
    {
        if(!objectPools.ContainsKey(key))
            return;
        
        // Only active instances are released, so a second return of the same object is ignored
        // instead of reaching Release, which collectionCheck would reject as a double release.
        if(activeObjects.Contains(obj))
        {
            activeObjects.Remove(obj);
            poolObjectsMapping.Remove(obj);
            objectPools[key].Release(obj);

            if (obj.transform.parent != parent)
            {
                // Reparenting is deferred one frame through CoroutinUtil here, while ReleaseAll
                // reparents immediately.
                CoroutinUtil.ChangeParentWaitOneFrame(obj.transform, parent.transform);
            }
        }
    }

    public virtual void OnTimeScaleChanged(float timeScale)
    {
        
    }

    public virtual void ReleaseAll()
    {
        // The loop walks a copy because releasing an instance disables it, and its callback then
        // calls Push, which removes entries from activeObjects.
        foreach (var activeObject in new List<T>(activeObjects))
        {
            // Destroyed instances compare equal to null under Unity's overloaded operator and are
            // skipped.
            if (activeObject != null && poolObjectsMapping.TryGetValue(activeObject, out string key))
            {
                if (!objectPools.ContainsKey(key))
                    return;

                if (activeObjects.Contains(activeObject))
                {
                    activeObjects.Remove(activeObject);
                    poolObjectsMapping.Remove(activeObject);
                    objectPools[key].Release(activeObject);

                    if (activeObject.transform.parent != parent)
                    {
                        activeObject.transform.SetParent(parent);
                    }
                }
            }
        }
    }
}
