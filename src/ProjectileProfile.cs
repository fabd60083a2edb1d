/*
 * Asset mapping string keys to Projectile references.
 */
using VelvaBex.SerializableDictionary;
using UnityEngine;

public class ProjectileProfile : ScriptableObject
{
    public SerializableDictionary<string, Projectile> Dic_Projecttile;
    
}
