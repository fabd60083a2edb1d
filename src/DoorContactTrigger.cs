/*
 * On player contact, notifies its subscribed door so the door toggles, and removes the player's
 * thrown shurikens whose IsInRoom is false. With isOnce set, the first contact disables the box
 * collider and saves isActivated, so LoadData keeps it disabled.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DoorContactTrigger : Trigger
{
    [SerializeField] private Door door;
    
    [SerializeField] private bool isOnce;
    
    [SerializeField] private BoxCollider2D collider;

    private bool isActivated;
    
    void Start()
    {
        // Subscribing in Start ties this trigger's Default notifications to the door's OnNotify.
        door.Subscribe(this);
    }

    protected override void OnPlayerEnter(PlayerStateMachine player)
    {
        base.OnPlayerEnter(player);
        TriggerOn(player);
    }
    

    public void TriggerOn(PlayerStateMachine _player)
    {
        NotifyObservers(ObserverType.Default);

        if (isOnce)
        {
            IsDataChanged = true;
            collider.enabled = false;
            isActivated = true;
        }
        
        // 플레이어가 소지한 수리검의 InRoom 체크
        if(_player.ThrowingShurikens.Count <= 0) return;
        
        // A copy is iterated because entries are removed from the player's list inside the loop.
        foreach (var shuriken in _player.ThrowingShurikens.ToList())
        {
            if (!shuriken.IsInRoom)
            {
                shuriken.TryDestroyShuriken(ShurikenObject.ShurikenDisappearType.HardWall);
                _player.ThrowingShurikens.Remove(shuriken);
            }
        }
    }
    
    public override void LoadData(Dictionary<string, object> data)
    {
        if (data.TryGetValue(SaveKey("isActivated"), out var isActivatedObj) && isActivatedObj is bool)
        {
            this.isActivated = (bool)isActivatedObj;
        }
        else
        {
            this.isActivated = false;
        }

        // A restored true disables the collider; false leaves it as serialized.
        if (isActivated)
        {
            collider.enabled = false;
        }
    }

    public override Dictionary<string, object> SaveData()
    {
        if (IsDataChanged)
        {
            IsDataChanged = false;
            var result = new Dictionary<string, object>();
            result.Add(SaveKey("isActivated"), isActivated);
            return result;
        }

        return null;
    }

    private string SaveKey(string key) { return ID + "_" + key; }
}
