// Stand-in for UnityEngine.Joint2D and HingeJoint2D. A hinge holds its dynamic body at the distance from the
// connected body it had when first stepped (a rod at the hinge, free to swing): each physics step puts the body
// back on that circle and takes the velocity along the rod away. When the force that takes passes breakForce,
// the joint breaks and is destroyed, as Unity does.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
        public float breakForce = float.PositiveInfinity;
        public float breakTorque = float.PositiveInfinity;

        [NonSerialized] private float length = -1f;

        internal static void Solve(float dt)
        {
            foreach (Joint2D joint in World.ActiveComponents<Joint2D>())
            {
                Rigidbody2D body = joint.GetComponent<Rigidbody2D>();
                Rigidbody2D other = joint.connectedBody;
                if (body == null || !body.Active || body.bodyType != RigidbodyType2D.Dynamic || other == null || !other.Active)
                {
                    continue;
                }
                Vector2 offset = body.position - other.position;
                float distance = offset.magnitude;
                if (joint.length < 0f)
                {
                    joint.length = distance;
                }
                if (distance == 0f)
                {
                    continue;
                }
                Vector2 along = offset / distance;
                float pull = Vector2.Dot(body.velocity - other.velocity, along) + (distance - joint.length) / dt;
                if (body.mass * Math.Abs(pull) / dt > joint.breakForce)
                {
                    Object.Destroy(joint);
                    continue;
                }
                body.position = other.position + along * joint.length;
                body.velocity -= along * Vector2.Dot(body.velocity - other.velocity, along);
            }
        }
    }

    public class HingeJoint2D : Joint2D
    {
    }
}
