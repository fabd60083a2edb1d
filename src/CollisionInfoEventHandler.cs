/// <summary>
/// A collision event of RaycastCollision2D; handlers may change the collision info.
/// </summary>
public delegate void CollisionInfoEventHandler(ref CollisionInfo collisionInfo);
