// Stand-in for UnityEngine.Rigidbody2D and its enums: a body that the physics step moves (dynamic: gravity,
// forces, drag and contacts; kinematic: velocity; static: never), read and written through its transform.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezeRotation = 4,
        FreezePosition = 3,
        FreezeAll = 7
    }

    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    public sealed class Rigidbody2D : Component
    {
        private RigidbodyType2D type = RigidbodyType2D.Dynamic;
        private Vector2 linear;
        private float bodyMass = 1f;
        public float angularVelocity;
        public float gravityScale = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool simulated = true;
        public RigidbodyConstraints2D constraints;
        public PhysicsMaterial2D sharedMaterial;

        [NonSerialized] internal Vector2 force;

        public RigidbodyType2D bodyType
        {
            get => type;
            set
            {
                type = value;
                if (value == RigidbodyType2D.Static)
                {
                    linear = Vector2.zero;
                    angularVelocity = 0f;
                }
            }
        }

        public bool isKinematic
        {
            get => type == RigidbodyType2D.Kinematic;
            set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
        }

        public Vector2 velocity
        {
            get => linear;
            set => linear = type == RigidbodyType2D.Static ? Vector2.zero : value;
        }

        public float mass
        {
            get => bodyMass;
            set => bodyMass = Math.Max(value, 0.0001f);
        }

        public bool freezeRotation
        {
            get => (constraints & RigidbodyConstraints2D.FreezeRotation) != 0;
            set => constraints = value ? constraints | RigidbodyConstraints2D.FreezeRotation : constraints & ~RigidbodyConstraints2D.FreezeRotation;
        }

        public Vector2 position
        {
            get => transform.position;
            // Writes the transform at once. Unity's Rigidbody2D.position moves the body and
            // updates the transform only after the next simulation step.
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        public float rotation
        {
            get => transform.eulerAngles.z;
            set
            {
                Vector3 e = transform.eulerAngles;
                transform.eulerAngles = new Vector3(e.x, e.y, value);
            }
        }

        internal bool Active => !isDestroyed && simulated && gameObject != null && gameObject.activeInHierarchy;

        // True when a collider attached to this body touches one on the given layers.
        public bool IsTouchingLayers(int layerMask = Physics2D.AllLayers)
        {
            foreach (Collider2D c in GetComponentsInChildren<Collider2D>())
            {
                if (c.attachedRigidbody == this && c.IsTouchingLayers(layerMask)) return true;
            }
            return false;
        }

        /// <summary>
        /// Unity's AddTorque, AddForceAtPosition and MovePosition have no counterpart in this stub.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (type != RigidbodyType2D.Dynamic)
            {
                return;
            }
            if (mode == ForceMode2D.Impulse)
            {
                linear += force / bodyMass;
            }
            else
            {
                this.force += force;
            }
        }
    }
}
