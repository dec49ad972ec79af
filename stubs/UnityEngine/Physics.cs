// Stand-in for the engine's 2D/3D physics, particles' collision messages and renderer visibility, plain: bodies keep
// their state in their transforms; circles and turned boxes collide and trigger, spheres report 3D contacts, a particle
// system's radius hits bodies inside it, and renderers inside the orthographic main camera's view count as visible.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	public class Rigidbody2D : Component {
		public Vector2 velocity;
		public float angularVelocity, drag, angularDrag = 0.05f, mass = 1f;
		public bool isKinematic;
		internal Vector2 force;

		public Vector2 position {
			get { return transform.position; }
			set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
		}
		public float rotation {
			get { return transform.eulerAngles.z; }
			set { transform.rotation = Quaternion.Euler(0f, 0f, value); }
		}

		public void AddForce(Vector2 f) { force += f; }
		// The force is given in the body's own frame.
		public void AddRelativeForce(Vector2 f) { AddForce(transform.TransformDirection(f)); }
		public void MoveRotation(float angle) { rotation = angle; }
	}

	public class Rigidbody : Component {
		public bool isKinematic;
	}

	public class Collider : Component { }

	public class SphereCollider : Collider {
		public float radius = 0.5f;
	}

	public abstract class Collider2D : Behaviour {
		public bool isTrigger;
		public Vector2 offset;
		// The nearest body at or above the collider; none means a static collider.
		public Rigidbody2D attachedRigidbody { get { return PhysicsWorld.Above<Rigidbody2D>(transform); } }
		internal abstract PhysicsWorld.Shape Shape();
	}

	public class CircleCollider2D : Collider2D {
		public float radius = 0.5f;
		internal override PhysicsWorld.Shape Shape() {
			Vector3 s = transform.lossyScale;
			float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
			return new PhysicsWorld.Shape { c = transform.TransformPoint(offset), r = r, bound = r };
		}
	}

	public class BoxCollider2D : Collider2D {
		public Vector2 size = new Vector2(1f, 1f);
		internal override PhysicsWorld.Shape Shape() {
			Vector3 s = transform.lossyScale;
			float hx = size.x * Mathf.Abs(s.x) / 2f, hy = size.y * Mathf.Abs(s.y) / 2f;
			return new PhysicsWorld.Shape {
				box = true, c = transform.TransformPoint(offset), hx = hx, hy = hy, bound = Mathf.Sqrt(hx * hx + hy * hy),
				u = ((Vector2)transform.right).normalized, v = ((Vector2)transform.up).normalized
			};
		}
	}

	public struct ContactPoint2D {
		public Collider2D otherCollider { get; internal set; }  // the receiver's own collider
	}

	public class Collision2D {
		public Collider2D collider { get; internal set; }
		public Vector2 relativeVelocity { get; internal set; }
		public ContactPoint2D[] contacts { get; internal set; }
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public class Collision {
		public Vector3 relativeVelocity { get; internal set; }
	}

	public struct RaycastHit2D {
		public Collider2D collider { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public static class Physics2D {
		// The layer collision matrix: bit b of ignored[a] set means layers a and b never touch.
		internal static readonly int[] ignored = new int[32];

		public static void IgnoreLayerCollision(int a, int b) { ignored[a] |= 1 << b; ignored[b] |= 1 << a; }

		// Nearest solid collider on the mask along the ray; a ray starting inside a collider hits it at distance 0.
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) {
			var hit = new RaycastHit2D();
			if (direction.sqrMagnitude < 1e-12f) return hit;
			Vector2 d = direction.normalized;
			foreach (var c in Engine.Live<Collider2D>()) {
				if (!c.enabled || c.isTrigger || (layerMask & 1 << c.gameObject.layer) == 0) continue;
				if (PhysicsWorld.Ray(c.Shape(), origin, d, out float t) && t <= distance && (hit.collider == null || t < hit.distance))
					hit = new RaycastHit2D { collider = c, distance = t };
			}
			return hit;
		}
	}

	internal static class PhysicsWorld {
		internal struct Shape { public bool box; public Vector2 c, u, v; public float r, hx, hy, bound; }

		sealed class Pair { public GameObject a, ab, b, bb; public Component ca, cb; public bool trigger; public int seen; }

		sealed class PairEq : IEqualityComparer<(Component, Component)> {
			public bool Equals((Component, Component) x, (Component, Component) y) { return ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2); }
			public int GetHashCode((Component, Component) p) { return RuntimeHelpers.GetHashCode(p.Item1) * 31 + RuntimeHelpers.GetHashCode(p.Item2); }
		}

		// A solid contact already made lasts while the bodies are within this gap, so a resting body stays in contact.
		const float Skin = 0.01f;
		static readonly Dictionary<(Component, Component), Pair> pairs2 = new Dictionary<(Component, Component), Pair>(new PairEq());
		static readonly Dictionary<(Component, Component), Pair> pairs3 = new Dictionary<(Component, Component), Pair>(new PairEq());
		static readonly List<(GameObject, string, object)> outbox = new List<(GameObject, string, object)>();
		static HashSet<Renderer> shown = new HashSet<Renderer>(ReferenceEqualityComparer.Instance);
		static int stamp;

		internal static T Above<T>(Transform t) where T : Component {
			for (; t != null; t = t.parent) {
				T b = t.GetComponent<T>();
				if (b != null) return b;
			}
			return null;
		}

		static GameObject Go(Component c) { return c != null ? c.gameObject : null; }

		// A message goes to the collider's object and, when the body sits on another object, to the body's too.
		static void Post(GameObject go, GameObject bodyGo, string msg, object arg) {
			outbox.Add((go, msg, arg));
			if (bodyGo != null && !ReferenceEquals(bodyGo, go)) outbox.Add((bodyGo, msg, arg));
		}

		// Called by the core once per fixed step, right after every script's FixedUpdate.
		internal static void Step(float dt) {
			stamp++;
			var bodies = Engine.Live<Rigidbody2D>();
			foreach (var rb in bodies) {
				if (!rb.isKinematic) {
					rb.velocity += rb.force / rb.mass * dt;
					rb.velocity *= 1f / (1f + rb.drag * dt);
					rb.angularVelocity *= 1f / (1f + rb.angularDrag * dt);
					rb.position += rb.velocity * dt;
					if (rb.angularVelocity != 0f) rb.rotation += rb.angularVelocity * dt;
				}
				rb.force = Vector2.zero;
			}
			Contacts2D();
			Contacts3D();
			var systems = Engine.Live<ParticleSystem>();
			foreach (var ps in systems)
				foreach (var rb in bodies)
					if (rb != null && ((Vector2)(rb.transform.position - ps.transform.position)).magnitude <= ps.radius)
						outbox.Add((rb.gameObject, "OnParticleCollision", ps.gameObject));
			var box = outbox.ToArray();
			outbox.Clear();
			foreach (var (go, msg, arg) in box)
				if (go != null && go.activeInHierarchy) Engine.Send(go, msg, arg);
		}

		static void Contacts2D() {
			var cols = Engine.Live<Collider2D>().FindAll(c => c.enabled);
			int n = cols.Count;
			var shapes = new Shape[n];
			var body = new Rigidbody2D[n];
			for (int i = 0; i < n; i++) { shapes[i] = cols[i].Shape(); body[i] = cols[i].attachedRigidbody; }
			for (int i = 0; i < n; i++) {
				for (int j = i + 1; j < n; j++) {
					Collider2D A = cols[i], B = cols[j];
					Rigidbody2D ba = body[i], bb = body[j];
					if (ba == bb) continue; // one body, or both static
					bool da = ba != null && !ba.isKinematic, db = bb != null && !bb.isKinematic;
					if (!da && !db) continue; // as in the engine, a contact needs a moving body
					if ((Physics2D.ignored[A.gameObject.layer] >> B.gameObject.layer & 1) != 0) continue;
					if ((shapes[j].c - shapes[i].c).magnitude > shapes[i].bound + shapes[j].bound + Skin) continue;
					bool trig = A.isTrigger || B.isTrigger;
					pairs2.TryGetValue((A, B), out Pair p);
					float depth = Overlap(shapes[i], shapes[j], out Vector2 nrm);
					if (depth <= (p != null && !trig ? -Skin : 0f)) continue;
					bool enter = p == null;
					if (enter) pairs2[(A, B)] = p = new Pair { a = A.gameObject, ab = Go(ba), b = B.gameObject, bb = Go(bb), ca = A, cb = B, trigger = trig };
					p.seen = stamp;
					if (trig) {
						string msg = enter ? "OnTriggerEnter2D" : "OnTriggerStay2D";
						Post(p.a, p.ab, msg, B);
						Post(p.b, p.bb, msg, A);
						continue;
					}
					Vector2 va = ba != null ? ba.velocity : Vector2.zero, vb = bb != null ? bb.velocity : Vector2.zero;
					if (enter) {
						Post(p.a, p.ab, "OnCollisionEnter2D", new Collision2D { collider = B, relativeVelocity = vb - va,
							contacts = new[] { new ContactPoint2D { otherCollider = A } } });
						Post(p.b, p.bb, "OnCollisionEnter2D", new Collision2D { collider = A, relativeVelocity = va - vb,
							contacts = new[] { new ContactPoint2D { otherCollider = B } } });
					}
					if (depth <= 0f) continue;
					// Push the moving side(s) apart along the normal and take away the velocity into the contact.
					float wa = da ? (db ? 0.5f : 1f) : 0f;
					if (da) {
						ba.position -= nrm * depth * wa;
						float vn = Vector2.Dot(ba.velocity, nrm);
						if (vn > 0f) ba.velocity -= nrm * vn;
					}
					if (db) {
						bb.position += nrm * depth * (1f - wa);
						float vn = Vector2.Dot(bb.velocity, nrm);
						if (vn < 0f) bb.velocity -= nrm * vn;
					}
					for (int k = 0; k < n; k++)
						if ((da && body[k] == ba) || (db && body[k] == bb)) shapes[k] = cols[k].Shape();
				}
			}
			// Contacts not seen this step have ended: the collider separated, was disabled, deactivated or destroyed.
			foreach (var key in new List<(Component, Component)>(pairs2.Keys)) {
				Pair p = pairs2[key];
				if (p.seen == stamp) continue;
				pairs2.Remove(key);
				if (!p.trigger) continue;
				Post(p.a, p.ab, "OnTriggerExit2D", p.cb);
				Post(p.b, p.bb, "OnTriggerExit2D", p.ca);
			}
		}

		// Spheres report OnCollisionEnter once per contact to both sides; nothing is pushed.
		static void Contacts3D() {
			var sph = Engine.Live<SphereCollider>();
			int n = sph.Count;
			var c = new Vector3[n];
			var r = new float[n];
			var vel = new Vector3[n];
			var body = new Component[n];
			var moving = new bool[n];
			for (int i = 0; i < n; i++) {
				Transform t = sph[i].transform;
				Vector3 s = t.lossyScale;
				c[i] = t.position;
				r[i] = sph[i].radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
				Rigidbody rb3 = Above<Rigidbody>(t);
				if (rb3 != null) { body[i] = rb3; moving[i] = !rb3.isKinematic; continue; }
				Rigidbody2D rb2 = Above<Rigidbody2D>(t);
				if (rb2 != null) { body[i] = rb2; vel[i] = rb2.velocity; moving[i] = !rb2.isKinematic; }
			}
			for (int i = 0; i < n; i++) {
				for (int j = i + 1; j < n; j++) {
					if (body[i] == body[j] || (!moving[i] && !moving[j])) continue;
					if ((c[j] - c[i]).magnitude >= r[i] + r[j]) continue;
					var key = ((Component)sph[i], (Component)sph[j]);
					if (pairs3.TryGetValue(key, out Pair p)) { p.seen = stamp; continue; }
					pairs3[key] = p = new Pair { a = sph[i].gameObject, ab = Go(body[i]), b = sph[j].gameObject, bb = Go(body[j]), seen = stamp };
					Post(p.a, p.ab, "OnCollisionEnter", new Collision { relativeVelocity = vel[j] - vel[i] });
					Post(p.b, p.bb, "OnCollisionEnter", new Collision { relativeVelocity = vel[i] - vel[j] });
				}
			}
			foreach (var key in new List<(Component, Component)>(pairs3.Keys))
				if (pairs3[key].seen != stamp) pairs3.Remove(key);
		}

		// Signed overlap depth of two shapes (negative when apart); the normal points from a to b.
		static float Overlap(in Shape a, in Shape b, out Vector2 n) {
			if (!a.box && !b.box) {
				Vector2 d = b.c - a.c;
				float dist = d.magnitude;
				n = dist > 1e-6f ? d / dist : Vector2.up;
				return a.r + b.r - dist;
			}
			if (a.box && b.box) {
				// Separating axes: the box axes with the least overlap give the normal.
				float best = float.MaxValue;
				Vector2 d = b.c - a.c;
				n = Vector2.up;
				foreach (Vector2 ax in new[] { a.u, a.v, b.u, b.v }) {
					float s = Vector2.Dot(d, ax), o = Extent(a, ax) + Extent(b, ax) - Mathf.Abs(s);
					if (o < best) { best = o; n = ax * Mathf.Sign(s); }
				}
				return best;
			}
			float depth = a.box ? CircleBox(b, a, out n) : CircleBox(a, b, out n);
			if (a.box) n = -n;
			return depth;
		}

		static float Extent(in Shape s, Vector2 ax) { return s.hx * Mathf.Abs(Vector2.Dot(s.u, ax)) + s.hy * Mathf.Abs(Vector2.Dot(s.v, ax)); }

		// Circle c against turned box b; the normal points from the circle to the box.
		static float CircleBox(in Shape c, in Shape b, out Vector2 n) {
			Vector2 d = c.c - b.c;
			float lx = Vector2.Dot(d, b.u), ly = Vector2.Dot(d, b.v);
			if (Mathf.Abs(lx) <= b.hx && Mathf.Abs(ly) <= b.hy) {
				// The centre is inside: leave by the nearest side.
				float px = b.hx - Mathf.Abs(lx), py = b.hy - Mathf.Abs(ly);
				Vector2 side = px < py ? b.u * Mathf.Sign(lx) : b.v * Mathf.Sign(ly);
				float m = Mathf.Min(px, py);
				n = -side;
				return m + c.r;
			}
			Vector2 q = b.c + b.u * Mathf.Clamp(lx, -b.hx, b.hx) + b.v * Mathf.Clamp(ly, -b.hy, b.hy);
			Vector2 e = q - c.c;
			float dist = e.magnitude;
			n = e / dist;
			return c.r - dist;
		}

		// Ray (unit direction d) against a shape: distance t along it; inside gives t = 0.
		internal static bool Ray(in Shape s, Vector2 o, Vector2 d, out float t) {
			t = 0f;
			if (!s.box) {
				Vector2 m = o - s.c;
				float b = Vector2.Dot(m, d), c = m.sqrMagnitude - s.r * s.r;
				if (c <= 0f) return true;
				float disc = b * b - c;
				if (b > 0f || disc < 0f) return false;
				t = -b - Mathf.Sqrt(disc);
				return true;
			}
			Vector2 rel = o - s.c;
			float t1 = float.PositiveInfinity;
			for (int k = 0; k < 2; k++) {
				Vector2 ax = k == 0 ? s.u : s.v;
				float p = Vector2.Dot(rel, ax), q = Vector2.Dot(d, ax), h = k == 0 ? s.hx : s.hy;
				if (Mathf.Abs(q) < 1e-9f) {
					if (Mathf.Abs(p) > h) return false;
					continue;
				}
				float near = (-h - p) / q, far = (h - p) / q;
				if (near > far) { float x = near; near = far; far = x; }
				if (near > t) t = near;
				t1 = Mathf.Min(t1, far);
				if (t > t1) return false;
			}
			return true;
		}

		// Called by the core once per frame after LateUpdate: renderers inside the orthographic main camera's view are
		// visible (a mesh counts while its box overlaps the view); a change sends OnBecameVisible/OnBecameInvisible.
		// Perspective views leave visibility as it is.
		internal static void Visibility() {
			Camera cam = Camera.main;
			if (cam == null || !cam.orthographic) return;
			Vector3 cp = cam.transform.position;
			float hh = cam.orthographicSize, hw = hh * Screen.width / (float)Screen.height;
			var now = new HashSet<Renderer>(ReferenceEqualityComparer.Instance);
			foreach (var r in Engine.Live<Renderer>()) {
				Vector3 p = r.transform.position, e = r is MeshRenderer m ? Vector3.Scale(m.size, r.transform.lossyScale) * 0.5f : Vector3.zero;
				bool vis = r.enabled && Mathf.Abs(p.x - cp.x) <= hw + Mathf.Abs(e.x) && Mathf.Abs(p.y - cp.y) <= hh + Mathf.Abs(e.y);
				if (vis) now.Add(r);
				if (vis == r.visible) continue;
				r.visible = vis;
				Engine.Send(r.gameObject, vis ? "OnBecameVisible" : "OnBecameInvisible", null);
			}
			// Renderers that left the live set (deactivated or destroyed) are reset quietly, to be seen again later.
			foreach (var r in shown)
				if (!now.Contains(r)) r.visible = false;
			shown = now;
		}
	}
}
