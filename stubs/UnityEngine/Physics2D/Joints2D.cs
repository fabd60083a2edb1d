// Stand-in for UnityEngine.Joint2D and HingeJoint2D: they hold their settings; no constraint is solved.
namespace UnityEngine
{
    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
        public float breakForce = float.PositiveInfinity;
        public float breakTorque = float.PositiveInfinity;
    }

    public class HingeJoint2D : Joint2D
    {
    }
}
