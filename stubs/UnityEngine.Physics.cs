// Stand-in of the Unity engine's physics: plain, not a physics engine. Box colliders, ray casts, and
// rigid bodies that slide, slow down on what they rest on, fall off its edge, knock each other along the
// line of their centres, tip over onto their side when struck hard, and sleep once at rest.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force,
		Impulse
	}

	public class Collider : Component
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		public Bounds bounds { get { return Bounds.OfBox(transform, center, size); } }

		// The ray in the box's own space, the box centred at the origin.
		private Ray ToLocal(Vector3 origin, Vector3 direction)
		{
			Quaternion inverse = Quaternion.Inverse(transform.rotation);
			Ray local = new Ray();
			local.origin = inverse * (origin - transform.position) - center;
			local.direction = inverse * direction;
			return local;
		}

		internal bool Contains(Vector3 point)
		{
			Vector3 p = ToLocal(point, Vector3.zero).origin;
			return Math.Abs(p.x) <= size.x * 0.5f && Math.Abs(p.y) <= size.y * 0.5f && Math.Abs(p.z) <= size.z * 0.5f;
		}

		// The distance along the unit direction to where the ray enters the box, by the slab method.
		internal bool Intersect(Vector3 origin, Vector3 direction, out float distance)
		{
			Ray local = ToLocal(origin, direction);
			float[] o = { local.origin.x, local.origin.y, local.origin.z };
			float[] d = { local.direction.x, local.direction.y, local.direction.z };
			float[] e = { size.x * 0.5f, size.y * 0.5f, size.z * 0.5f };
			float near = 0f;
			float far = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-8f)
				{
					if (Math.Abs(o[i]) > e[i])
					{
						distance = 0;
						return false;
					}
					continue;
				}
				float t1 = (-e[i] - o[i]) / d[i];
				float t2 = (e[i] - o[i]) / d[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			distance = near;
			return near <= far;
		}
	}

	public class BoxCollider : Collider
	{
	}

	public class Rigidbody : Component
	{
		public float mass = 1f;
		public Vector3 velocity = Vector3.zero;
		private bool sleeping = true;

		public bool IsSleeping()
		{
			return sleeping;
		}

		public void Sleep()
		{
			velocity = Vector3.zero;
			sleeping = true;
		}

		// Where the force acts does not turn the body in this stand-in.
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
		{
			velocity += mode == ForceMode.Impulse ? force / mass : force * (Time.deltaTime / mass);
			sleeping = false;
		}

		internal void WakeUp()
		{
			sleeping = false;
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		private const float GRAVITY = 9.81f;
		private const float FRICTION = 6f;
		private const float RESTITUTION = 0.8f;
		private const float SLEEP_SPEED = 0.05f;
		private const float TIP_SPEED = 5f;
		private const float MAX_STEP = 0.2f;

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, DefaultRaycastLayers);
		}

		// The nearest hit on an active collider whose layer is in the mask, not counting one that
		// holds the ray's origin.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			hitInfo.distance = maxDistance;
			foreach (Component component in PlayerLoop.components)
			{
				Collider collider = component as Collider;
				float distance;
				if (collider != null && collider.gameObject.activeInHierarchy && (layerMask & (1 << collider.gameObject.layer)) != 0
					&& !collider.Contains(ray.origin) && collider.Intersect(ray.origin, ray.direction, out distance) && distance <= hitInfo.distance)
				{
					hitInfo.distance = distance;
					hitInfo.point = ray.origin + ray.direction * distance;
					hitInfo.collider = collider;
				}
			}
			return hitInfo.collider != null;
		}

		internal static void Simulate(float deltaTime)
		{
			if (deltaTime <= 0)
			{
				return;
			}
			List<Rigidbody> bodies = new List<Rigidbody>();
			List<Collider> ground = new List<Collider>();
			float fastest = 0f;
			foreach (Component component in PlayerLoop.components)
			{
				if (!component.gameObject.activeInHierarchy || component.GetComponent<Collider>() == null)
				{
					continue;
				}
				Rigidbody body = component as Rigidbody;
				if (body != null)
				{
					bodies.Add(body);
					fastest = Math.Max(fastest, body.velocity.magnitude);
				}
				else if (component is Collider && component.GetComponent<Rigidbody>() == null)
				{
					ground.Add((Collider)component);
				}
			}
			// Short enough steps that no body moves through another.
			int steps = Math.Min(50, Math.Max(1, (int)Math.Ceiling(fastest * deltaTime / MAX_STEP)));
			for (int step = 0; step < steps; step++)
			{
				foreach (Rigidbody body in bodies)
				{
					if (!body.IsSleeping())
					{
						Move(body, ground, deltaTime / steps);
					}
				}
				for (int i = 0; i < bodies.Count; i++)
				{
					for (int j = i + 1; j < bodies.Count; j++)
					{
						Collide(bodies[i], bodies[j]);
					}
				}
			}
		}

		// The top of the highest collider under the body's centre that the body is on or above.
		private static float GroundUnder(Bounds bounds, List<Collider> ground)
		{
			float top = float.NegativeInfinity;
			foreach (Collider collider in ground)
			{
				Bounds b = collider.bounds;
				if (Math.Abs(bounds.center.x - b.center.x) <= b.extents.x && Math.Abs(bounds.center.z - b.center.z) <= b.extents.z
					&& b.max.y <= bounds.min.y + 0.1f + bounds.extents.y)
				{
					top = Math.Max(top, b.max.y);
				}
			}
			return top;
		}

		private static void Move(Rigidbody body, List<Collider> ground, float deltaTime)
		{
			Collider collider = body.GetComponent<Collider>();
			float top = GroundUnder(collider.bounds, ground);
			bool resting = collider.bounds.min.y <= top + 0.01f;
			Vector3 v = body.velocity;
			if (resting)
			{
				Vector3 slide = new Vector3(v.x, 0, v.z);
				float speed = slide.magnitude;
				slide = speed > 0 ? slide * (Math.Max(0, speed - FRICTION * deltaTime) / speed) : slide;
				v = new Vector3(slide.x, Math.Max(0, v.y), slide.z);
			}
			else
			{
				v.y -= GRAVITY * deltaTime;
			}
			body.transform.position = body.transform.position + v * deltaTime;
			float below = top - collider.bounds.min.y;
			if (below > 0)
			{
				body.transform.position = body.transform.position + new Vector3(0, below, 0);
				v.y = 0;
			}
			body.velocity = v;
			if (resting && v.magnitude < SLEEP_SPEED)
			{
				body.Sleep();
			}
		}

		// Bodies that overlap and close in push each other along the line of their centres.
		private static void Collide(Rigidbody a, Rigidbody b)
		{
			if (a.IsSleeping() && b.IsSleeping())
			{
				return;
			}
			Bounds ba = a.GetComponent<Collider>().bounds;
			Bounds bb = b.GetComponent<Collider>().bounds;
			Vector3 gap = bb.center - ba.center;
			if (Math.Abs(gap.x) >= ba.extents.x + bb.extents.x || Math.Abs(gap.y) >= ba.extents.y + bb.extents.y || Math.Abs(gap.z) >= ba.extents.z + bb.extents.z)
			{
				return;
			}
			Vector3 n = new Vector3(gap.x, 0, gap.z).normalized;
			float closing = Vector3.Dot(a.velocity - b.velocity, n);
			if (n == Vector3.zero || closing <= 0)
			{
				return;
			}
			float impulse = (1 + RESTITUTION) * closing / (1 / a.mass + 1 / b.mass);
			bool bStruck = Vector3.Dot(a.velocity, n) >= Vector3.Dot(b.velocity, -n);
			a.velocity -= n * (impulse / a.mass);
			b.velocity += n * (impulse / b.mass);
			a.WakeUp();
			b.WakeUp();
			Rigidbody struck = bStruck ? b : a;
			Transform t = struck.transform;
			if (impulse / struck.mass > TIP_SPEED && Vector3.Dot(t.up, Vector3.up) > 0.5f)
			{
				t.rotation = Quaternion.AngleAxis(90, Vector3.Cross(Vector3.up, bStruck ? n : -n)) * t.rotation;
				// Half its speed goes into the fall.
				struck.velocity = struck.velocity * 0.5f;
			}
		}
	}
}
