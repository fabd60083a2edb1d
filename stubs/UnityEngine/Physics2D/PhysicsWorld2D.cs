// Stand-in for the 2D physics world under Unity's Physics2D: the live colliders and bodies, the queries
// (casts and overlaps), the fixed step (bodies moved, overlaps pushed apart) and the trigger and collision
// callbacks worked out from what touches after each step.
using System;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
    internal static class PhysicsWorld2D
    {
        private const float ContactOffset = 0.01f;

        private sealed class Contact
        {
            public Collider2D A;
            public Collider2D B;
            public bool Trigger;
            public Vector2 RelativeVelocity;
        }

        // The colliders taking part in the step under way, and the body each is attached to.
        private static List<Collider2D> stepColliders = new List<Collider2D>();
        private static readonly Dictionary<Collider2D, Rigidbody2D> bodyOf = new Dictionary<Collider2D, Rigidbody2D>();
        private static Dictionary<(int, int, bool), Contact> contacts = new Dictionary<(int, int, bool), Contact>();
        private static readonly Dictionary<Rigidbody2D, Vector2> stepVelocities = new Dictionary<Rigidbody2D, Vector2>();

        [LoopHook(LoopPhase.Reset)]
        private static void ResetWorld()
        {
            stepColliders = new List<Collider2D>();
            bodyOf.Clear();
            contacts = new Dictionary<(int, int, bool), Contact>();
            stepVelocities.Clear();
        }

        [LoopHook(LoopPhase.FixedUpdate)]
        private static void FixedStep()
        {
            if (Physics2D.simulationMode == SimulationMode2D.FixedUpdate)
            {
                Step(Time.fixedDeltaTime);
            }
        }

        [LoopHook(LoopPhase.EarlyUpdate)]
        private static void FrameStep()
        {
            if (Physics2D.simulationMode == SimulationMode2D.Update)
            {
                Step(Time.deltaTime);
            }
        }

        private static List<Collider2D> Colliders => World.ActiveComponents<Collider2D>();

        private static (int, int) PairKey(Collider2D a, Collider2D b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x, y) : (y, x);
        }

        // ---- Queries ----

        private static bool Accept(Collider2D c, int mask, float minDepth, float maxDepth, bool includeTriggers)
        {
            if ((mask & (1 << c.gameObject.layer)) == 0 || (!includeTriggers && c.isTrigger))
            {
                return false;
            }
            if (float.IsNegativeInfinity(minDepth) && float.IsPositiveInfinity(maxDepth))
            {
                return true;
            }
            float z = c.transform.position.z;
            return z >= minDepth && z <= maxDepth;
        }

        private static float MinSeparation(Piece2D shape, Collider2D c, float margin, out Vector2 normal)
        {
            float best = float.PositiveInfinity;
            normal = Vector2.up;
            foreach (Piece2D p in c.Pieces)
            {
                if (!p.BoundsOverlap(shape.Min, shape.Max, margin)) continue;
                float sep = Geometry2D.Separation(shape, p, out Vector2 n);
                if (sep < best)
                {
                    best = sep;
                    normal = n;
                }
            }
            return best;
        }

        internal static bool Overlaps(Collider2D c, Piece2D shape)
        {
            return MinSeparation(shape, c, Geometry2D.Touch, out _) < Geometry2D.Touch;
        }

        internal static void Overlap(Piece2D shape, int mask, float minDepth, float maxDepth, List<Collider2D> results)
        {
            bool triggers = Physics2D.queriesHitTriggers;
            foreach (Collider2D c in Colliders)
            {
                if (Accept(c, mask, minDepth, maxDepth, triggers) && Overlaps(c, shape))
                {
                    results.Add(c);
                }
            }
        }

        internal static void OverlapCollider(Collider2D self, ContactFilter2D filter, List<Collider2D> results)
        {
            if (!self.Active)
            {
                return;
            }
            Rigidbody2D body = self.attachedRigidbody;
            List<Piece2D> mine = self.Pieces;
            foreach (Collider2D c in Colliders)
            {
                if (c == self || (body != null && c.attachedRigidbody == body)) continue;
                if (filter.IsFilteringTrigger(c) || filter.IsFilteringLayerMask(c.gameObject) || filter.IsFilteringDepth(c.gameObject)) continue;
                foreach (Piece2D p in mine)
                {
                    if (Overlaps(c, p))
                    {
                        results.Add(c);
                        break;
                    }
                }
            }
        }

        // Sweeps shape (a point for rays) from where it is along direction; one hit per collider, nearest first.
        internal static void Cast(Piece2D shape, Vector2 origin, Vector2 direction, float distance, int mask, float minDepth, float maxDepth, List<RaycastHit2D> hits)
        {
            Vector2 dir = direction.normalized;
            distance = Math.Max(0f, distance);
            bool finite = !float.IsInfinity(distance);
            Vector2 sweepMin = shape.Min, sweepMax = shape.Max;
            if (finite)
            {
                sweepMin = Vector2.Min(sweepMin, shape.Min + dir * distance);
                sweepMax = Vector2.Max(sweepMax, shape.Max + dir * distance);
            }
            bool triggers = Physics2D.queriesHitTriggers;
            bool startInside = Physics2D.queriesStartInColliders;
            bool isPoint = shape.Verts.Length == 1 && shape.Radius <= 0f;
            List<(float, int)> order = new List<(float, int)>();
            List<RaycastHit2D> found = new List<RaycastHit2D>();
            foreach (Collider2D c in Colliders)
            {
                if (!Accept(c, mask, minDepth, maxDepth, triggers)) continue;
                CastResult2D best = new CastResult2D();
                bool skip = false;
                foreach (Piece2D p in c.Pieces)
                {
                    if (finite && !p.BoundsOverlap(sweepMin, sweepMax, 1e-4f)) continue;
                    CastResult2D r = Geometry2D.Cast(shape, dir, distance, p);
                    if (!r.Hit) continue;
                    if (r.StartedInside && !startInside)
                    {
                        skip = true;
                        break;
                    }
                    if (!best.Hit || r.Distance < best.Distance || (r.StartedInside && !best.StartedInside))
                    {
                        best = r;
                    }
                }
                if (skip || !best.Hit) continue;
                RaycastHit2D hit = new RaycastHit2D();
                hit.collider = c;
                if (best.StartedInside)
                {
                    hit.point = origin;
                    hit.centroid = origin;
                    hit.normal = dir.sqrMagnitude > 0f ? -dir : best.Normal;
                    hit.distance = 0f;
                    hit.fraction = 0f;
                }
                else
                {
                    Vector2 centroid = origin + dir * best.Distance;
                    hit.centroid = centroid;
                    hit.point = isPoint ? centroid : Geometry2D.Support(shape, -best.Normal) + dir * best.Distance;
                    hit.normal = best.Normal;
                    hit.distance = best.Distance;
                    hit.fraction = finite && distance > 0f ? best.Distance / distance : 0f;
                }
                order.Add((hit.distance, found.Count));
                found.Add(hit);
            }
            order.Sort();
            foreach ((float, int) o in order)
            {
                hits.Add(found[o.Item2]);
            }
        }

        internal static bool IsTouching(Collider2D self, Func<Collider2D, bool> other)
        {
            foreach (Contact c in contacts.Values)
            {
                if (ReferenceEquals(c.A, self) && Object.IsAlive(c.B) && other(c.B)) return true;
                if (ReferenceEquals(c.B, self) && Object.IsAlive(c.A) && other(c.A)) return true;
            }
            return false;
        }

        // ---- Simulation ----

        internal static void Step(float dt)
        {
            stepColliders = new List<Collider2D>();
            bodyOf.Clear();
            foreach (Collider2D c in Colliders)
            {
                Rigidbody2D body = c.attachedRigidbody;
                if (body != null && !body.Active)
                {
                    // A collider on a body that is not simulated takes no part in the step.
                    if (!body.simulated) continue;
                    body = null;
                }
                stepColliders.Add(c);
                bodyOf[c] = body;
            }
            List<Rigidbody2D> live = new List<Rigidbody2D>();
            stepVelocities.Clear();
            foreach (Rigidbody2D b in World.ActiveComponents<Rigidbody2D>())
            {
                if (b.Active)
                {
                    live.Add(b);
                    stepVelocities[b] = b.velocity;
                }
            }
            foreach (Rigidbody2D b in live)
            {
                Integrate(b, dt);
            }
            Joint2D.Solve(dt);
            UpdateContacts();
        }

        /// <summary>
        /// Bodies never sleep here: each active body is integrated on every step, while Unity puts
        /// resting bodies to sleep.
        /// </summary>
        private static void Integrate(Rigidbody2D body, float dt)
        {
            if (body.bodyType != RigidbodyType2D.Static && body.angularVelocity != 0f && !body.freezeRotation)
            {
                body.rotation += body.angularVelocity * dt;
            }

            if (body.bodyType != RigidbodyType2D.Dynamic)
            {
                if (body.bodyType == RigidbodyType2D.Kinematic && body.velocity != Vector2.zero)
                {
                    body.position += body.velocity * dt;
                }
                return;
            }

            Vector2 v = body.velocity + (Physics2D.gravity * body.gravityScale + body.force / body.mass) * dt;
            body.force = Vector2.zero;
            v *= 1f / (1f + body.drag * dt);
            body.angularVelocity *= 1f / (1f + body.angularDrag * dt);
            body.velocity = Constrain(body, v);
            if (body.freezeRotation)
            {
                body.angularVelocity = 0f;
            }

            List<Collider2D> solid = new List<Collider2D>();
            float smallest = float.PositiveInfinity;
            foreach (Collider2D c in stepColliders)
            {
                if (!c.isTrigger && bodyOf[c] == body)
                {
                    solid.Add(c);
                    Vector3 size = c.bounds.size;
                    smallest = Math.Min(smallest, Math.Min(size.x, size.y));
                }
            }
            float travel = body.velocity.magnitude * dt;
            if (solid.Count == 0)
            {
                body.position += body.velocity * dt;
                return;
            }
            // Small steps, each followed by pushing out of what it went into, so fast bodies do not pass through.
            float maxStep = Math.Max(0.02f, smallest * 0.4f);
            // Every dynamic body with solid colliders is substepped this way. Unity's default
            // discrete detection instead moves a body in one step, so a fast body can pass through
            // thin colliders there. For example, travel 1 with a smallest collider size of 0.5
            // gives maxStep 0.2 and 5 substeps here.
            int steps = Math.Min(32, Math.Max(1, (int)Math.Ceiling(travel / maxStep)));
            for (int i = 0; i < steps; i++)
            {
                body.position += body.velocity * (dt / steps);
                Resolve(body, solid);
            }
        }

        private static Vector2 Constrain(Rigidbody2D body, Vector2 v)
        {
            if ((body.constraints & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0f;
            if ((body.constraints & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0f;
            return v;
        }

        private static PhysicsMaterial2D MaterialOf(Collider2D c)
        {
            if (c.sharedMaterial != null) return c.sharedMaterial;
            Rigidbody2D b = bodyOf.TryGetValue(c, out Rigidbody2D body) ? body : null;
            return b != null ? b.sharedMaterial : null;
        }

        // Pushes the body's solid colliders out of the solid colliders they overlap, along the least penetration,
        // and takes the velocity going into the surface away (with bounce and friction from the materials).
        private static void Resolve(Rigidbody2D body, List<Collider2D> solid)
        {
            for (int iteration = 0; iteration < 4; iteration++)
            {
                bool moved = false;
                foreach (Collider2D a in solid)
                {
                    foreach (Collider2D b in stepColliders)
                    {
                        if (b == a || b.isTrigger || bodyOf[b] == body || Physics2D.IgnoresLayers(a.gameObject.layer, b.gameObject.layer)) continue;
                        float sep = float.PositiveInfinity;
                        Vector2 n = Vector2.up;
                        foreach (Piece2D pa in a.Pieces)
                        {
                            float s = MinSeparation(pa, b, 0f, out Vector2 pn);
                            if (s < sep)
                            {
                                sep = s;
                                n = pn;
                            }
                        }
                        if (sep >= -1e-6f) continue;
                        Push(body, a, b, n, -sep);
                        moved = true;
                    }
                }
                if (!moved) break;
            }
        }

        /// <summary>
        /// Only position and linear velocity change here: contacts give no angular response. In
        /// Unity, a contact away from a dynamic body's centre also makes it spin.
        /// </summary>
        private static void Push(Rigidbody2D body, Collider2D own, Collider2D against, Vector2 n, float depth)
        {
            Rigidbody2D other = bodyOf[against];
            Vector2 v = body.velocity;
            float vn = Vector2.Dot(v, n);
            if (other != null && other.bodyType == RigidbodyType2D.Dynamic)
            {
                float total = body.mass + other.mass;
                // Between two dynamic bodies, materials are ignored: there is no bounce or
                // friction, and the velocities along n become their mass-weighted average. Unity
                // instead applies the pair's bounciness and friction.
                body.position -= n * (depth * other.mass / total);
                other.position += n * (depth * body.mass / total);
                float on = Vector2.Dot(other.velocity, n);
                if (vn - on > 0f)
                {
                    float common = (body.mass * vn + other.mass * on) / total;
                    body.velocity = Constrain(body, v + n * (common - vn));
                    other.velocity = Constrain(other, other.velocity + n * (common - on));
                }
                return;
            }
            // The push moves position along n even on an axis frozen by constraints, since
            // Constrain only clears velocity. In Unity, a frozen axis keeps its position.
            body.position -= n * depth;
            if (vn <= 0f)
            {
                return;
            }
            PhysicsMaterial2D ma = MaterialOf(own), mb = MaterialOf(against);
            float bounce = Math.Max(ma != null ? ma.bounciness : 0f, mb != null ? mb.bounciness : 0f);
            float friction = (float)Math.Sqrt((ma != null ? ma.friction : 0.4f) * (mb != null ? mb.friction : 0.4f));
            Vector2 tangent = v - n * vn;
            float slow = friction * vn * (1f + bounce);
            float speed = tangent.magnitude;
            tangent = speed > slow ? tangent * ((speed - slow) / speed) : Vector2.zero;
            body.velocity = Constrain(body, tangent - n * (vn * bounce));
        }

        // ---- Contacts and callbacks ----

        private static void UpdateContacts()
        {
            List<Collider2D> all = stepColliders;
            Dictionary<(int, int, bool), Contact> now = new Dictionary<(int, int, bool), Contact>();
            List<Contact> order = new List<Contact>();
            foreach (Collider2D a in all)
            {
                Rigidbody2D bodyA = bodyOf[a];
                if (bodyA == null) continue;
                foreach (Collider2D b in all)
                {
                    if (b == a) continue;
                    Rigidbody2D bodyB = bodyOf[b];
                    if (bodyB == bodyA) continue;
                    if (bodyB != null && b.GetInstanceID() < a.GetInstanceID()) continue;
                    if (Physics2D.IgnoresLayers(a.gameObject.layer, b.gameObject.layer)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    RigidbodyType2D typeB = bodyB != null ? bodyB.bodyType : RigidbodyType2D.Static;
                    if (trigger ? bodyA.bodyType == RigidbodyType2D.Static && typeB == RigidbodyType2D.Static
                                : bodyA.bodyType != RigidbodyType2D.Dynamic && typeB != RigidbodyType2D.Dynamic)
                    {
                        continue;
                    }
                    float threshold = trigger ? Geometry2D.Touch : ContactOffset;
                    float sep = float.PositiveInfinity;
                    foreach (Piece2D pa in a.Pieces)
                    {
                        float s = MinSeparation(pa, b, threshold, out _);
                        if (s < sep)
                        {
                            sep = s;
                        }
                    }
                    if (sep >= threshold) continue;
                    Contact c = new Contact { Trigger = trigger };
                    Vector2 va = stepVelocities.TryGetValue(bodyA, out Vector2 x) ? x : bodyA.velocity;
                    Vector2 vb = bodyB == null ? Vector2.zero : stepVelocities.TryGetValue(bodyB, out Vector2 y) ? y : bodyB.velocity;
                    bool swap = a.GetInstanceID() > b.GetInstanceID();
                    c.A = swap ? b : a;
                    c.B = swap ? a : b;
                    c.RelativeVelocity = swap ? va - vb : vb - va;
                    (int, int) key = PairKey(a, b);
                    now[(key.Item1, key.Item2, trigger)] = c;
                    order.Add(c);
                }
            }
            Dictionary<(int, int, bool), Contact> before = contacts;
            contacts = now;
            List<(Contact, string)> events = new List<(Contact, string)>();
            foreach (Contact c in order)
            {
                (int, int) key = PairKey(c.A, c.B);
                events.Add((c, before.ContainsKey((key.Item1, key.Item2, c.Trigger)) ? "Stay" : "Enter"));
            }
            foreach (KeyValuePair<(int, int, bool), Contact> old in before)
            {
                if (!now.ContainsKey(old.Key))
                {
                    events.Add((old.Value, "Exit"));
                }
            }
            foreach ((Contact c, string phase) in events)
            {
                string message = (c.Trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
                SendSide(c.A, c.B, c, false, message);
                SendSide(c.B, c.A, c, true, message);
            }
        }

        private static void SendSide(Collider2D self, Collider2D other, Contact c, bool isB, string message)
        {
            if (!Object.IsAlive(self) || !Object.IsAlive(self.gameObject) || !self.gameObject.activeInHierarchy)
            {
                return;
            }
            object arg = other;
            if (!c.Trigger)
            {
                Collision2D collision = new Collision2D();
                collision.collider = other;
                collision.otherCollider = self;
                collision.rigidbody = Object.IsAlive(other) ? other.attachedRigidbody : null;
                collision.otherRigidbody = self.attachedRigidbody;
                collision.relativeVelocity = isB ? -c.RelativeVelocity : c.RelativeVelocity;
                arg = collision;
            }
            GameObject go = self.gameObject;
            MagicMethods.Send(go, message, arg, true);
            Rigidbody2D body = self.attachedRigidbody;
            if (body != null && body.gameObject != go && body.gameObject.activeInHierarchy)
            {
                MagicMethods.Send(body.gameObject, message, arg, true);
            }
        }
    }
}
