/*
 * Forwards damage to a SimpleRigidbody2D after the base damage handling. When none is assigned in
 * the inspector, it uses the one on the same object.
 */
using UnityEngine;

public class InteractiveObject : ObjectInGameEntity
{
    [SerializeField] 
    SimpleRigidbody2D rigidbody;
    void Start()
    {
        if (rigidbody == null)
        {
            rigidbody = GetComponent<SimpleRigidbody2D>();
        }
    }

    protected override void OnDamaged(DamageInfo damageInfo)
    {
        base.OnDamaged(damageInfo);
        
        Debug.Log($"InteractiveObject OnDamaged");
        
        rigidbody.OnDamaged(damageInfo);
    }
    
}
