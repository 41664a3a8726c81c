// Plain stand-in for Unity's physics: rigidbodies that move by velocity, gravity and forces each
// physics step, colliders reduced to their world bounds (axis-aligned boxes), raycasts and overlap
// tests against those boxes, trigger and collision messages. No real contact solver.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public float mass = 1, drag, angularDrag = 0.05f, maxAngularVelocity = 7;
		public bool useGravity = true, isKinematic, freezeRotation, detectCollisions = true, useConeFriction;
		internal Vector3 acc, dv, tacc, tdv;
		internal Vector3? movePos;
		internal Quaternion? moveRot;
		internal int rest;
		/// <summary>
		/// A body counts as sleeping here after three steps in a row in which its squared speed and
		/// squared angular speed both stay under 0.02, and any force, torque or position set wakes
		/// it; Unity instead compares mass-normalized kinetic energy with sleepThreshold.
		/// </summary>
		internal override void Awakened() { Physics.Hook(); }
		public Vector3 position { get { return transform.position; } set { transform.position = value; rest = 0; } }
		public void MovePosition(Vector3 p) { movePos = p; }
		public void MoveRotation(Quaternion q) { moveRot = q; }
		public bool IsSleeping() { return rest >= 3; }
		static void Add(ref Vector3 perSecond, ref Vector3 now, Vector3 f, ForceMode mode, float m)
		{
			if (mode == ForceMode.Force) perSecond += f / m;
			else if (mode == ForceMode.Acceleration) perSecond += f;
			else now += mode == ForceMode.Impulse ? f / m : f;
		}
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { Add(ref acc, ref dv, force, mode, mass); rest = 0; }
		public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(force), mode); }
		public void AddRelativeForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddRelativeForce(new Vector3(x, y, z), mode); }
		/// <summary>
		/// Torque is divided by mass here, not by the inertia tensor as in Unity, so a body's shape
		/// and size do not change how fast it spins up.
		/// </summary>
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { Add(ref tacc, ref tdv, torque, mode, mass); rest = 0; }
		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { AddTorque(transform.TransformDirection(torque), mode); }
		public void AddRelativeTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddRelativeTorque(new Vector3(x, y, z), mode); }
	}

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		internal override void Awakened() { Physics.Hook(); }
		public Rigidbody attachedRigidbody
		{
			get { for (var t = transform; t != null; t = t.parent) { var r = t.GetComponent<Rigidbody>(); if (r != null) return r; } return null; }
		}
		public Bounds bounds
		{
			get { if (!enabled || !go.activeInHierarchy) return default(Bounds); World(out var lo, out var hi); return new Bounds((lo + hi) * 0.5f, hi - lo); }
		}
		// The local box (center, size) that the world box is made from; a sphere's stays round.
		internal virtual void Local(out Vector3 c, out Vector3 size) { c = size = Vector3.zero; }
		internal virtual bool Round { get { return false; } }
		// The last world box and what it was made from: the local box and each transform's local pose up the chain.
		Vector3 lc, ls, wlo, whi;
		Transform[] chain = new Transform[0];
		Vector3[] cp = new Vector3[0], cs = new Vector3[0];
		Quaternion[] cr = new Quaternion[0];
		static bool Same(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
		bool Current(Vector3 c, Vector3 size)
		{
			if (!Same(c, lc) || !Same(size, ls)) return false;
			int i = 0;
			for (var t = transform; t != null; t = t.parent, i++)
				if (i >= chain.Length || (object)chain[i] != t || !Same(t.localPos, cp[i]) || !Same(t.localScl, cs[i])
					|| t.localRot.x != cr[i].x || t.localRot.y != cr[i].y || t.localRot.z != cr[i].z || t.localRot.w != cr[i].w) return false;
			return i == chain.Length;
		}
		// The axis-aligned world box around the local box carried through the transform.
		internal void World(out Vector3 lo, out Vector3 hi)
		{
			Local(out var c, out var size);
			if (!Current(c, size))
			{
				var m = transform.localToWorldMatrix; var p = m.MultiplyPoint3x4(c);
				var e = new Vector3(Math.Abs(m.m00) * size.x + Math.Abs(m.m01) * size.y + Math.Abs(m.m02) * size.z,
					Math.Abs(m.m10) * size.x + Math.Abs(m.m11) * size.y + Math.Abs(m.m12) * size.z,
					Math.Abs(m.m20) * size.x + Math.Abs(m.m21) * size.y + Math.Abs(m.m22) * size.z) * 0.5f;
				if (Round)
				{
					float r = size.x * 0.5f * (float)Math.Sqrt(Math.Max(m.m00 * m.m00 + m.m10 * m.m10 + m.m20 * m.m20,
						Math.Max(m.m01 * m.m01 + m.m11 * m.m11 + m.m21 * m.m21, m.m02 * m.m02 + m.m12 * m.m12 + m.m22 * m.m22)));
					e = new Vector3(r, r, r);
				}
				wlo = p - e; whi = p + e; lc = c; ls = size;
				var ts = new List<Transform>();
				for (var t = transform; t != null; t = t.parent) ts.Add(t);
				chain = ts.ToArray();
				cp = ts.Select(t => t.localPos).ToArray(); cs = ts.Select(t => t.localScl).ToArray(); cr = ts.Select(t => t.localRot).ToArray();
			}
			lo = wlo; hi = whi;
		}
	}
	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		internal override void Local(out Vector3 c, out Vector3 s) { c = center; s = size; }
	}
	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override bool Round { get { return true; } }
		internal override void Local(out Vector3 c, out Vector3 s) { c = center; s = Vector3.one * (2 * radius); }
	}
	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f, height = 2;
		public int direction = 1;
		internal override void Local(out Vector3 c, out Vector3 s)
		{
			float d = 2 * radius, h = Math.Max(height, d);
			c = center; s = new Vector3(direction == 0 ? h : d, direction == 1 ? h : d, direction == 2 ? h : d);
		}
	}
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		internal override void Local(out Vector3 c, out Vector3 s)
		{
			var m = sharedMesh ? sharedMesh : GetComponent<MeshFilter>()?.sharedMesh;
			if (m) { c = m.bounds.center; s = m.bounds.size; } else base.Local(out c, out s);
		}
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		internal Collider c;
		public Collider collider { get { return c; } }
		public Rigidbody rigidbody { get { return c != null ? c.attachedRigidbody : null; } }
		public Transform transform { get { var r = rigidbody; return r != null ? r.transform : c?.transform; } }
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
		public Collider thisCollider, otherCollider;
	}

	public class Collision
	{
		public Collider collider;
		public ContactPoint[] contacts;
	}

	public static class Physics
	{
		public const int AllLayers = -1, DefaultRaycastLayers = -5;
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		const float Eps = 1e-3f, Skin = 1e-2f, Friction = 0.6f;
		static bool hooked;
		static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>(), triggers = new HashSet<(Collider, Collider)>();

		// An enabled collider of an active object, with its attached body and world box for this step.
		class Shape { public Collider c; public Rigidbody rb; public Vector3 lo, hi; public void Refresh() { c.World(out lo, out hi); } }

		internal static void Hook() { if (!hooked) { hooked = true; Engine.PhysicsStep += Step; } }

		static IEnumerable<Collider> Colliders(int mask)
		{
			foreach (var go in Engine.SceneObjects())
				if (((1 << go.layer) & mask) != 0 && go.activeInHierarchy)
					foreach (var c in go.components) if (c is Collider k && !k.destroyed && k.enabled) yield return k;
		}

		static float G(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }
		static Vector3 Axis(int i, float s) { return new Vector3(i == 0 ? s : 0, i == 1 ? s : 0, i == 2 ? s : 0); }
		static Vector3 Zero(Vector3 v, int i) { return v - Axis(i, G(v, i)); }
		// True when the boxes overlap by more than pad on every axis but skip (negative pad: when they come within -pad).
		static bool Overlap(Shape a, Shape b, float pad, int skip = -1)
		{
			for (int i = 0; i < 3; i++)
				if (i != skip && (G(a.lo, i) >= G(b.hi, i) - pad || G(a.hi, i) <= G(b.lo, i) + pad)) return false;
			return true;
		}
		static (Collider, Collider) Key(Collider a, Collider b) { return a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a); }
		static GameObject Owner(Collider c) { var r = c.attachedRigidbody; return r != null ? r.gameObject : c.gameObject; }
		static void Send(Collider to, string msg, Collider other)
		{
			var r = to.attachedRigidbody;
			if (!to.gameObject.destroyed) to.gameObject.SendMessage(msg, other, SendMessageOptions.DontRequireReceiver);
			if (r != null && r.gameObject != to.gameObject) r.gameObject.SendMessage(msg, other, SendMessageOptions.DontRequireReceiver);
		}

		// One physics step, after FixedUpdate: bodies move, then collision and trigger messages go out.
		static void Step()
		{
			float dt = Time.fixedDeltaTime;
			var shapes = Colliders(AllLayers).Select(c => new Shape { c = c, rb = c.attachedRigidbody }).ToList();
			foreach (var s in shapes) s.Refresh();
			var bodies = Engine.SceneObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Rigidbody>()).Where(r => r != null).ToList();
			var now = new HashSet<(Collider, Collider)>();
			var hits = new List<ContactPoint>();
			var byBody = shapes.Where(s => s.rb != null).ToLookup(s => s.rb);
			var solids = shapes.Where(s => !s.c.isTrigger && (s.rb == null || s.rb.detectCollisions)).ToList();
			foreach (var rb in bodies) Move(rb, dt, byBody[rb].ToList(), solids, now, hits);
			contacts = now;
			// Only OnCollisionEnter goes out in this stub, once for each new contact pair and with
			// a single contact point; Unity also sends OnCollisionStay and OnCollisionExit.
			foreach (var c in hits)
			{
				Owner(c.thisCollider).SendMessage("OnCollisionEnter", new Collision { collider = c.otherCollider, contacts = new[] { c } }, SendMessageOptions.DontRequireReceiver);
				Owner(c.otherCollider).SendMessage("OnCollisionEnter", new Collision { collider = c.thisCollider,
					contacts = new[] { new ContactPoint { point = c.point, normal = -c.normal, thisCollider = c.otherCollider, otherCollider = c.thisCollider } } }, SendMessageOptions.DontRequireReceiver);
			}
			// Triggers: a pair counts when one is a trigger, one has a body, both detect collisions.
			foreach (var s in shapes) if (s.rb != null) s.Refresh();
			var inside = new HashSet<(Collider, Collider)>();
			var zones = shapes.Where(s => s.c.isTrigger).ToList();
			foreach (var a in shapes)
				if (a.rb != null && a.rb.detectCollisions)
					foreach (var b in a.c.isTrigger ? shapes : zones)
						if ((object)b.rb != a.rb && (b.rb == null || b.rb.detectCollisions) && Overlap(a, b, 0)) inside.Add(Key(a.c, b.c));
			var before = triggers; triggers = inside;
			// Triggers get only OnTriggerEnter and OnTriggerExit here; Unity also sends
			// OnTriggerStay on each step while a pair overlaps.
			foreach (var p in inside) if (!before.Contains(p)) { Send(p.Item1, "OnTriggerEnter", p.Item2); Send(p.Item2, "OnTriggerEnter", p.Item1); }
			foreach (var p in before)
				if (!inside.Contains(p) && !p.Item1.destroyed && !p.Item2.destroyed) { Send(p.Item1, "OnTriggerExit", p.Item2); Send(p.Item2, "OnTriggerExit", p.Item1); }
		}

		static void Move(Rigidbody rb, float dt, List<Shape> mine, List<Shape> solids, HashSet<(Collider, Collider)> now, List<ContactPoint> hits)
		{
			var t = rb.transform;
			// Nothing here pushes what a kinematic body moves into; a dynamic body it ends up
			// overlapping skips that pair in its sweep until they separate, whereas Unity would
			// push that body out.
			if (rb.isKinematic)
			{
				// Kinematic: only MovePosition/MoveRotation move it; its velocity is that motion.
				rb.velocity = rb.angularVelocity = rb.acc = rb.dv = rb.tacc = rb.tdv = Vector3.zero; rb.rest = 0;
				if (rb.movePos is Vector3 p) { rb.velocity = (p - t.position) / dt; t.position = p; }
				if (rb.moveRot is Quaternion q) { rb.angularVelocity = Spin(q * Quaternion.Inverse(t.rotation), dt); t.rotation = q; }
				rb.movePos = null; rb.moveRot = null;
				foreach (var s in mine) s.Refresh();
				return;
			}
			var v = rb.velocity + ((rb.useGravity ? gravity : Vector3.zero) + rb.acc) * dt + rb.dv;
			var w = rb.angularVelocity + rb.tacc * dt + rb.tdv;
			rb.acc = rb.dv = rb.tacc = rb.tdv = Vector3.zero;
			v *= Math.Max(0, 1 - rb.drag * dt);
			w *= Math.Max(0, 1 - rb.angularDrag * dt);
			if (w.magnitude > rb.maxAngularVelocity) w = w.normalized * rb.maxAngularVelocity;
			if (rb.freezeRotation) w = Vector3.zero;
			else if (w != Vector3.zero) t.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * t.rotation;
			if (rb.moveRot is Quaternion mr) t.rotation = mr;
			if (rb.movePos is Vector3 mp) t.position = mp;
			rb.movePos = null; rb.moveRot = null;
			foreach (var s in mine) s.Refresh();
			// Sweep the box along each axis in turn: a solid it would newly cross stops it at the touching face.
			var solid = rb.detectCollisions ? mine.Where(s => !s.c.isTrigger).ToList() : new List<Shape>();
			Vector3 d = v * dt, moved = Vector3.zero; float pressed = 0;
			var reach = new Bounds(solid.Count > 0 ? solid[0].lo : Vector3.zero, Vector3.zero);
			foreach (var a in solid) { reach.Encapsulate(a.lo); reach.Encapsulate(a.hi); reach.Encapsulate(a.lo + d); reach.Encapsulate(a.hi + d); }
			var sweep = new Shape { lo = reach.min, hi = reach.max };
			var near = new List<(Shape a, Shape o)>();
			// The other solid only blocks: a body that sweeps into another moving body stops at
			// its face and never pushes it, whereas Unity's solver exchanges momentum between
			// them.
			foreach (var o in solids) if ((object)o.rb != rb && Overlap(o, sweep, -Skin)) foreach (var a in solid) near.Add((a, o));
			var pairs = near.Where(p => !Overlap(p.a, p.o, Eps)).ToList();
			for (int i = 0; i < 3; i++)
			{
				float di = G(d, i), best = Math.Abs(di);
				if (di == 0) continue;
				var stops = new List<(Shape a, Shape o)>();
				foreach (var (a, o) in pairs)
				{
					if (!Overlap(a, o, Eps, i)) continue;
					float gap = di > 0 ? G(o.lo, i) - G(a.hi, i) : G(a.lo, i) - G(o.hi, i);
					if (gap < -Eps || (gap = Math.Max(0, gap)) >= Math.Abs(di) || gap > best) continue;
					if (gap < best) { best = gap; stops.Clear(); }
					stops.Add((a, o));
				}
				var step = Axis(i, Math.Sign(di) * best);
				foreach (var s in mine) { s.lo += step; s.hi += step; }
				moved += step;
				if (stops.Count == 0) continue;
				pressed += Math.Abs(G(v, i));
				v = Zero(v, i);
				foreach (var (a, o) in stops)
				{
					var key = Key(a.c, o.c);
					if (!now.Add(key) || contacts.Contains(key)) continue;
					var point = new Vector3((Math.Max(a.lo.x, o.lo.x) + Math.Min(a.hi.x, o.hi.x)) / 2, (Math.Max(a.lo.y, o.lo.y) + Math.Min(a.hi.y, o.hi.y)) / 2, (Math.Max(a.lo.z, o.lo.z) + Math.Min(a.hi.z, o.hi.z)) / 2);
					hits.Add(new ContactPoint { point = point, normal = Axis(i, -Math.Sign(di)), thisCollider = a.c, otherCollider = o.c });
				}
			}
			// Sliding on what stopped it loses speed to friction, in proportion to how hard it pressed.
			if (pressed > 0 && v != Vector3.zero) v *= Math.Max(0, 1 - Friction * pressed / v.magnitude);
			t.position += moved;
			foreach (var (a, o) in near) if (contacts.Contains(Key(a.c, o.c)) && Overlap(a, o, -Skin)) now.Add(Key(a.c, o.c));
			rb.velocity = v; rb.angularVelocity = w;
			rb.rest = v.sqrMagnitude < 0.02f && w.sqrMagnitude < 0.02f ? rb.rest + 1 : 0;
		}

		static Vector3 Spin(Quaternion q, float dt)
		{
			float k = q.w < 0 ? -1 : 1, s = (float)Math.Sqrt(Math.Max(0, 1 - q.w * q.w));
			if (s < 1e-6f) return Vector3.zero;
			return new Vector3(q.x, q.y, q.z) * (k * 2 * (float)Math.Acos(Math.Min(1, k * q.w)) / s / dt);
		}

		// The nearest enabled collider box the ray enters within maxDistance; a box holding the origin is not hit.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default(RaycastHit);
			var dir = direction.normalized; bool any = false;
			foreach (var c in Colliders(layerMask))
			{
				c.World(out var lo, out var hi);
				float near = float.NegativeInfinity, far = float.PositiveInfinity; int axis = -1;
				for (int i = 0; i < 3 && near <= far; i++)
				{
					float o = G(origin, i), di = G(dir, i);
					if (Math.Abs(di) < 1e-9f) { if (o < G(lo, i) || o > G(hi, i)) far = -1; continue; }
					float a = (G(lo, i) - o) / di, b = (G(hi, i) - o) / di;
					if (a > b) (a, b) = (b, a);
					if (a > near) { near = a; axis = i; }
					far = Math.Min(far, b);
				}
				if (axis < 0 || near < 0 || near > far || near > maxDistance) continue;
				maxDistance = near; any = true;
				hitInfo = new RaycastHit { point = origin + dir * near, normal = Axis(axis, -Math.Sign(G(dir, axis))), distance = near, c = c };
			}
			return any;
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
		}
		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
		{
			return end != start && Raycast(start, end - start, out _, (end - start).magnitude, layerMask);
		}
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			return Colliders(layerMask).Where(c => (c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius).ToArray();
		}
	}
}
