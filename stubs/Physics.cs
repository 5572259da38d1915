// Part of the plain game-engine stand-in: box colliders, a ray test and contact messages. There
// are no forces: bodies move only where scripts put them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		public Collider() { Physics.colliders.Add(this); }

		internal bool live { get { return enabled && !removed && gameObject.live; } }

		/// <summary>The world-space box that contains the collider; false when it has none.</summary>
		internal virtual bool Bounds(out Vector3 min, out Vector3 max)
		{
			min = max = Vector3.zero;
			return false;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override bool Bounds(out Vector3 min, out Vector3 max)
		{
			min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			max = -min;
			Vector3 position = transform.position, scale = transform.lossyScale;
			Quaternion rotation = transform.rotation;
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = center + Vector3.Scale(size, new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f));
				Vector3 p = position + rotation * Vector3.Scale(scale, corner);
				min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
				max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
			}
			return true;
		}
	}

	/// <summary>Only the type a field holds; it has no shape here.</summary>
	public class MeshCollider : Collider { }

	public class Rigidbody : Component
	{
		public bool isKinematic;
		public Vector3 velocity;
		public Vector3 angularVelocity;
	}

	public struct RaycastHit
	{
		public Collider collider;
		public float distance;
		public Vector3 point;
	}

	public struct ContactPoint
	{
		public Vector3 point;
	}

	public class Collision
	{
		public Collider collider;
		public ContactPoint[] contacts;
	}

	public static class Physics
	{
		internal static readonly List<Collider> colliders = new List<Collider>();
		internal static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		/// <summary>Every live collider the ray enters within maxDistance (not those it starts in).</summary>
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
		{
			Vector3 d = direction.normalized;
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in colliders)
			{
				if (!c.live || !c.Bounds(out Vector3 min, out Vector3 max)) continue;
				float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
				if (!Slab(origin.x, d.x, min.x, max.x, ref enter, ref exit) ||
					!Slab(origin.y, d.y, min.y, max.y, ref enter, ref exit) ||
					!Slab(origin.z, d.z, min.z, max.z, ref enter, ref exit)) continue;
				if (enter < 0f || enter > maxDistance || enter > exit) continue;
				hits.Add(new RaycastHit { collider = c, distance = enter, point = origin + d * enter });
			}
			return hits.ToArray();
		}

		static bool Slab(float o, float d, float min, float max, ref float enter, ref float exit)
		{
			if (Math.Abs(d) < 1e-8f) return o >= min && o <= max;
			float t1 = (min - o) / d, t2 = (max - o) / d;
			enter = Math.Max(enter, Math.Min(t1, t2));
			exit = Math.Min(exit, Math.Max(t1, t2));
			return true;
		}

		/// <summary>
		/// One fixed step of contacts: a collider on an object with a Rigidbody that starts to
		/// overlap another sends OnTriggerEnter (either is a trigger) or, while the body is not
		/// kinematic, OnCollisionEnter, to both objects; once per overlap.
		/// </summary>
		internal static void Step()
		{
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			Collider[] all = colliders.ToArray();
			foreach (Collider a in all)
			{
				Rigidbody body = a.live ? a.GetComponent<Rigidbody>() : null;
				if (body == null || !a.Bounds(out Vector3 amin, out Vector3 amax)) continue;
				foreach (Collider b in all)
				{
					if (b.gameObject == a.gameObject || !b.live || !b.Bounds(out Vector3 bmin, out Vector3 bmax)) continue;
					if (amin.x >= bmax.x || bmin.x >= amax.x || amin.y >= bmax.y || bmin.y >= amax.y || amin.z >= bmax.z || bmin.z >= amax.z) continue;
					var pair = (a, b);
					bool trigger = a.isTrigger || b.isTrigger;
					if (touching.Contains(pair))
					{
						now.Add(pair);
						continue;
					}
					if (!trigger && body.isKinematic) continue;
					now.Add(pair);
					if (trigger)
					{
						Engine.SendMessage(a.gameObject, "OnTriggerEnter", b);
						Engine.SendMessage(b.gameObject, "OnTriggerEnter", a);
					}
					else
					{
						Vector3 point = (Max(amin, bmin) + Min(amax, bmax)) * 0.5f;
						ContactPoint[] contacts = { new ContactPoint { point = point } };
						Engine.SendMessage(a.gameObject, "OnCollisionEnter", new Collision { collider = b, contacts = contacts });
						Engine.SendMessage(b.gameObject, "OnCollisionEnter", new Collision { collider = a, contacts = contacts });
					}
				}
			}
			touching = now;
		}

		static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z)); }
		static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z)); }
	}
}
