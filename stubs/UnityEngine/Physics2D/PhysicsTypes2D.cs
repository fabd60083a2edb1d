// Stand-in for Physics2D's result and filter types: RaycastHit2D, ContactFilter2D, ContactPoint2D, Collision2D.
using System;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public Vector2 centroid { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
        public Collider2D collider { get; internal set; }

        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;

        // As in Unity: the body's transform when the collider is attached to one, else the collider's.
        public Transform transform
        {
            get
            {
                Rigidbody2D body = rigidbody;
                if (body != null) return body.transform;
                return collider != null ? collider.transform : null;
            }
        }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.collider != null;
        }
    }

    public struct ContactFilter2D
    {
        public bool useTriggers;
        public bool useLayerMask;
        public bool useDepth;
        public bool useOutsideDepth;
        public LayerMask layerMask;
        public float minDepth;
        public float maxDepth;

        public ContactFilter2D NoFilter()
        {
            useTriggers = true;
            useLayerMask = false;
            useDepth = false;
            useOutsideDepth = false;
            layerMask = Physics2D.AllLayers;
            minDepth = float.NegativeInfinity;
            maxDepth = float.PositiveInfinity;
            return this;
        }

        public void SetLayerMask(LayerMask layerMask)
        {
            this.layerMask = layerMask;
            useLayerMask = true;
        }

        public void ClearLayerMask()
        {
            useLayerMask = false;
        }

        public void SetDepth(float minDepth, float maxDepth)
        {
            this.minDepth = minDepth;
            this.maxDepth = maxDepth;
            useDepth = true;
        }

        public void ClearDepth()
        {
            useDepth = false;
        }

        public bool IsFilteringTrigger(Collider2D collider) => !useTriggers && collider.isTrigger;
        public bool IsFilteringLayerMask(GameObject obj) => useLayerMask && (layerMask.value & (1 << obj.layer)) == 0;

        public bool IsFilteringDepth(GameObject obj)
        {
            if (!useDepth) return false;
            float z = obj.transform.position.z;
            bool inside = z >= Math.Min(minDepth, maxDepth) && z <= Math.Max(minDepth, maxDepth);
            return useOutsideDepth ? inside : !inside;
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float separation { get; internal set; }
        public Vector2 relativeVelocity { get; internal set; }
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody { get; internal set; }
        public Rigidbody2D otherRigidbody { get; internal set; }
    }

    // What a script's OnCollisionEnter2D/Stay2D/Exit2D receives: collider is the other one, otherCollider its own.
    public class Collision2D
    {
        internal ContactPoint2D[] contactList = new ContactPoint2D[0];

        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody { get; internal set; }
        public Rigidbody2D otherRigidbody { get; internal set; }
        public Vector2 relativeVelocity { get; internal set; }

        public Transform transform => rigidbody != null ? rigidbody.transform : collider != null ? collider.transform : null;
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider != null ? collider.gameObject : null;
        public int contactCount => contactList.Length;
        public ContactPoint2D[] contacts => (ContactPoint2D[])contactList.Clone();

        public ContactPoint2D GetContact(int index)
        {
            return contactList[index];
        }

        public int GetContacts(ContactPoint2D[] contacts)
        {
            int count = Math.Min(contacts.Length, contactList.Length);
            Array.Copy(contactList, contacts, count);
            return count;
        }
    }
}
