// Part of the stand-in for the Unity engine: plain physics (rigidbodies moved by their velocity, resting on terrain; trigger messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool useGravity = true;
		public float mass = 1f;
	}

	public class Collider : Component
	{
		bool m_Enabled = true;
		public bool isTrigger;
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		internal Rigidbody attachedRigidbody
		{
			get { for (Transform t = transform; t != null; t = t.parentT) { Rigidbody rb = t.go.GetComponent<Rigidbody>(); if (rb != null) return rb; } return null; }
		}

		// Bounding sphere radius in world units.
		internal virtual float Radius { get { return 0f; } }
		internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		internal float MaxScale { get { Vector3 s = transform.lossyScale; return Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override float Radius { get { return Vector3.Scale(size, transform.lossyScale).magnitude * 0.5f; } }
	}

	public sealed class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override float Radius { get { return radius * MaxScale; } }
	}

	public sealed class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override float Radius { get { return Math.Max(radius, height * 0.5f) * MaxScale; } }
	}

	public sealed class MeshCollider : Collider
	{
		public Mesh sharedMesh;
	}

	public static class Physics
	{
		static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);

		static HashSet<Pair> touching = new HashSet<Pair>();

		struct Pair : IEquatable<Pair>
		{
			public Collider a, b;
			public bool Equals(Pair o) { return ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b); }
			public override int GetHashCode() { return a.id * 31 + b.id; }
		}

		static bool Live(Collider c) { return !c.destroyed && c.enabled && c.gameObject.activeInHierarchy; }
		static bool Solid(Collider c) { return !(c is TerrainCollider) && !(c is MeshCollider); }

		internal static void Step(float dt)
		{
			List<Collider> terrains = EngineHost.colliders.FindAll(c => c is TerrainCollider && ((TerrainCollider)c).terrainData != null && Live(c));
			foreach (Rigidbody rb in EngineHost.bodies.ToArray())
			{
				if (rb.destroyed || !rb.gameObject.activeInHierarchy) continue;
				if (rb.useGravity) rb.velocity += gravity * dt;
				rb.transform.position += rb.velocity * dt;
				Ground(rb, terrains);
			}

			HashSet<Pair> now = new HashSet<Pair>();
			List<Collider> triggers = EngineHost.colliders.FindAll(c => c.isTrigger && Solid(c) && Live(c));
			foreach (Rigidbody rb in EngineHost.bodies)
			{
				if (rb.destroyed || !rb.gameObject.activeInHierarchy) continue;
				foreach (Collider a in rb.gameObject.GetComponentsInChildren<Collider>())
				{
					if (!Solid(a) || !a.enabled) continue;
					foreach (Collider b in triggers)
					{
						if (b == a || b.attachedRigidbody == rb || !Overlap(a, b)) continue;
						now.Add(a.id < b.id ? new Pair { a = a, b = b } : new Pair { a = b, b = a });
					}
				}
			}
			// This stub sends only OnTriggerEnter and OnTriggerExit, while Unity also sends
			// OnTriggerStay for each step that a pair keeps overlapping.
			foreach (Pair p in now) if (!touching.Contains(p)) Send(p, "OnTriggerEnter");
			foreach (Pair p in touching) if (!now.Contains(p) && Live(p.a) && Live(p.b)) Send(p, "OnTriggerExit");
			touching = now;
		}

		/// <summary>
		/// Tests bounding spheres by the distance between centres against the sum of the Radius
		/// values, unlike Unity, which tests the actual collider shapes; a box of size 1 counts as
		/// a sphere of radius about 0.87.
		/// </summary>
		static bool Overlap(Collider a, Collider b)
		{
			float r = a.Radius + b.Radius;
			return (a.transform.TransformPoint(a.LocalCenter) - b.transform.TransformPoint(b.LocalCenter)).sqrMagnitude <= r * r;
		}

		// Each side hears of the other's collider: the GameObject holding the collider, and its rigidbody's GameObject.
		static void Send(Pair p, string message)
		{
			Notify(p.a, p.b, message);
			if (p.a && p.b) Notify(p.b, p.a, message);
		}

		static void Notify(Collider self, Collider other, string message)
		{
			if (!self || !other) return;
			EngineHost.SendMessageTo(self.gameObject, message, other);
			Rigidbody rb = self.attachedRigidbody;
			if (rb != null && rb.gameObject != self.gameObject) EngineHost.SendMessageTo(rb.gameObject, message, other);
		}

		// A rigidbody rests on the highest terrain under it.
		static void Ground(Rigidbody rb, List<Collider> terrains)
		{
			Vector3 p = rb.transform.position;
			float h = float.NegativeInfinity;
			foreach (Collider c in terrains)
			{
				TerrainCollider tc = (TerrainCollider)c;
				Vector3 o = tc.transform.position, s = tc.terrainData.size;
				if (p.x < o.x || p.z < o.z || p.x > o.x + s.x || p.z > o.z + s.z) continue;
				h = Math.Max(h, o.y + tc.terrainData.GetInterpolatedHeight((p.x - o.x) / s.x, (p.z - o.z) / s.z));
			}
			// Terrain is the only thing that stops a body here; unlike in Unity, other colliders
			// never block or push it.
			if (p.y >= h) return;
			rb.transform.position = new Vector3(p.x, h, p.z);
			if (rb.velocity.y < 0) rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z);
		}
	}
}
