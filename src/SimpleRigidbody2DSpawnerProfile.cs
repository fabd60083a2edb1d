/*
 * Asset mapping string keys to SimpleRigidbody2DSpawner references.
 */
using VelvaBex.SerializableDictionary;
using UnityEngine;

public class SimpleRigidbody2DSpawnerProfile : ScriptableObject
{
    public SerializableDictionary<string, SimpleRigidbody2DSpawner> Dic_Spawner;
    
}
