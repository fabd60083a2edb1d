using System;
using UnityEngine;

/// <summary>
/// Takes the shuriken stuck in an entity: keeps it on the entity, adds a weak-point stack where
/// shuriken hits are allowed, and tells the player where a shuriken dash to it lands.
/// </summary>
[Serializable]
public class ShurikenComponent
{
    /// <summary>
    /// Where a shuriken dash to the stuck shuriken lands, and whether it is stuck in a character.
    /// </summary>
    public struct ShurikenInfo
    {
        public Vector3 teleportPos;
        public bool isEntityHit;
    }

    /// <summary>
    /// False for entities a shuriken cannot open up, such as metal doors.
    /// </summary>
    public bool canShurikenHit = true;

    public ShurikenObject ShurikenObject { get; private set; }

    private InGameEntity owner;

    public ShurikenComponent()
    {
    }

    protected ShurikenComponent(ShurikenComponent source)
    {
        if (source != null)
        {
            canShurikenHit = source.canShurikenHit;
            ShurikenObject = source.ShurikenObject;
            owner = source.owner;
        }
    }

    /// <summary>
    /// A shuriken hit owner: it replaces any shuriken already stuck there and rides along with the
    /// entity.
    /// </summary>
    public void RequestShuriken(InGameEntity entity, ShurikenObject shuriken, PlayerStateMachine player)
    {
        owner = entity;
        if (ShurikenObject != null && ShurikenObject != shuriken)
        {
            ShurikenObject.TryDestroyShuriken(ShurikenObject.ShurikenDisappearType.FadeOut);
        }

        ShurikenObject = shuriken;
        shuriken.coll.enabled = false;
        shuriken.transform.SetParent(entity.transform);

        if (!CanOpenWeakPoint(entity))
        {
            return;
        }

        var weakPointInfo = new WeakPointInfo
        {
            Angle = shuriken.transform.eulerAngles.z,
            Source = player != null ? player.Entity : null
        };

        if (entity is CharacterInGameEntity character)
        {
            character.EnemyWeakPointComponent.AddStick(weakPointInfo);
        }
        else if (entity is ObjectInGameEntity stageObject)
        {
            stageObject.WeakPointComponent.AddStick(weakPointInfo);
        }
    }

    public ShurikenInfo GetShurikenInfo()
    {
        Vector3 position = ShurikenObject != null ? ShurikenObject.transform.position
            : owner != null ? owner.transform.position : Vector3.zero;

        return new ShurikenInfo
        {
            teleportPos = position,
            isEntityHit = owner is CharacterInGameEntity
        };
    }

    public void RemoveShuriken()
    {
        ShurikenObject = null;
    }

    private bool CanOpenWeakPoint(InGameEntity entity)
    {
        if (!canShurikenHit)
        {
            return false;
        }

        return !(entity is CharacterInGameEntity character) || character.BuffInfo.CanShurikenHit;
    }
}
