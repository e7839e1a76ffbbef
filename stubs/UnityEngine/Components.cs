// Plain stand-in for the Unity engine (assembly UnityEngine): the built-in components the game fetches, keeping
// the values set on them. Rigidbodies move by their velocity and forces; colliders overlap as boxes to send the
// trigger and collision messages and to answer Physics.Raycast. No rendering, no physics simulation beyond that.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;
		public Shader shader;
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { color = source.color; shader = source.shader; }
		public Material(string shaderSource) { shader = new Shader { name = shaderSource }; }
	}
	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new Shader carrying that name in this stub, unlike Unity, which returns
		/// null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}
	public class TextAsset : Object
	{
		public string text;
		public TextAsset() { }
		public TextAsset(string text) { this.text = text; }
	}
	public class AudioClip : Object
	{
		public float length;
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Color[] colors = new Color[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		public Bounds bounds;
		public int vertexCount { get { return vertices.Length; } }
		public void Clear() { vertices = new Vector3[0]; colors = new Color[0]; uv = new Vector2[0]; triangles = new int[0]; }
		public void RecalculateBounds()
		{
			bounds = new Bounds(vertices.Length > 0 ? vertices[0] : Vector3.zero, Vector3.zero);
			foreach (Vector3 v in vertices) bounds.Encapsulate(v);
		}
		/// <summary>
		/// Does nothing in this stub, and the mesh keeps no normals; Unity computes them from the
		/// triangles.
		/// </summary>
		public void RecalculateNormals() { }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh { get { if (sharedMesh == null) sharedMesh = new Mesh(); return sharedMesh; } set { sharedMesh = value; } }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		public Material material
		{
			// Returns the shared material itself in this stub, so a change reaches every renderer
			// sharing it; Unity's getter gives this renderer its own copy.
			get { if (sharedMaterial == null) sharedMaterial = new Material((Shader)null); return sharedMaterial; }
			set { sharedMaterial = value; }
		}
		public Material[] sharedMaterials { get { return new Material[] { sharedMaterial }; } set { sharedMaterial = value.Length > 0 ? value[0] : null; } }
		/// <summary>
		/// Only mirrors enabled in this stub; Unity reports whether some camera sees the renderer.
		/// </summary>
		public bool isVisible { get { return enabled; } }
		/// <summary>
		/// A box at the position sized by the world scale in this stub, not the mesh's world bounds
		/// as in Unity.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}
	public class MeshRenderer : Renderer { }
	public class TrailRenderer : Renderer
	{
		public float time, startWidth, endWidth;
	}

	public class ParticleEmitter : Component
	{
		public bool emit;
		public int particleCount { get; private set; }
		public void Emit() { particleCount++; }
		public void Emit(int count) { particleCount += count; }
		public void ClearParticles() { particleCount = 0; }
	}
	public class ParticleAnimator : Component
	{
		public bool autodestruct;
		public Color[] colorAnimation = new Color[5];
	}

	public class Animation : Behaviour
	{
		public bool isPlaying { get; private set; }
		public bool Play() { isPlaying = true; return true; }
		public void Stop() { isPlaying = false; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop, mute, playOnAwake = true;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		/// <summary>
		/// Both overloads do nothing in this stub and leave isPlaying as it was, unlike Unity,
		/// which plays the clip.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f, depth, fieldOfView = 60f;
		public int cullingMask = -1;
		public bool orthographic = true;
		public Rect rect = new Rect(0, 0, 1, 1);
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = Color.black;
		public float aspect { get { return Screen.width * rect.width / (Screen.height * rect.height); } }
		public static Camera main { get { return mainCamera; } }
		public static Camera mainCamera
		{
			get
			{
				// Falls back to any camera in this stub when none is tagged MainCamera, where
				// Unity returns null.
				GameObject go = GameObject.FindWithTag("MainCamera");
				if (go != null && go.camera != null) return go.camera;
				Camera[] all = (Camera[])FindObjectsOfType(typeof(Camera));
				return all.Length > 0 ? all[0] : null;
			}
		}
		/// <summary>
		/// Treats the view as orthographic in this stub whatever orthographic says, and ignores the
		/// camera's rotation; z is the plain offset along world z.
		/// </summary>
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 local = p - transform.position;
			return new Vector3(0.5f + local.x / (2f * orthographicSize * aspect), 0.5f + local.y / (2f * orthographicSize), local.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			return transform.position + new Vector3((v.x - 0.5f) * 2f * orthographicSize * aspect, (v.y - 0.5f) * 2f * orthographicSize, v.z);
		}
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
		FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public float mass = 1f, drag, angularDrag = 0.05f;
		public bool isKinematic, useGravity = true;
		public RigidbodyConstraints constraints;
		Vector3 m_Force;
		public void AddForce(Vector3 force) { m_Force += force; }
		public void AddForce(Vector3 force, ForceMode mode) { AddForceMode(force, mode); }
		public void AddRelativeForce(Vector3 force) { m_Force += transform.TransformDirection(force); }
		public void AddRelativeForce(Vector3 force, ForceMode mode) { AddForceMode(transform.TransformDirection(force), mode); }
		void AddForceMode(Vector3 force, ForceMode mode)
		{
			if (mode == ForceMode.Impulse) velocity += force / mass;
			else if (mode == ForceMode.VelocityChange) velocity += force;
			else m_Force += mode == ForceMode.Acceleration ? force * mass : force;
		}
		public void Sleep() { velocity = Vector3.zero; angularVelocity = Vector3.zero; }

		// Moves the body by its velocity: forces change the velocity, drag slows it, constraints hold axes.
		internal void Step(float dt)
		{
			// useGravity and angularDrag are never read in this stub, so a body does not fall as
			// it would in Unity, and only the z spin turns it.
			if (isKinematic) { m_Force = Vector3.zero; return; }
			velocity += m_Force / mass * dt;
			m_Force = Vector3.zero;
			velocity *= Mathf.Clamp01(1f - drag * dt);
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) velocity.x = 0;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) velocity.z = 0;
			transform.position += velocity * dt;
			if ((constraints & RigidbodyConstraints.FreezeRotationZ) == 0 && angularVelocity.z != 0)
				transform.Rotate(new Vector3(0, 0, angularVelocity.z * Mathf.Rad2Deg * dt), Space.World);
		}
	}

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public Rigidbody attachedRigidbody
		{
			get { for (Transform t = transform; t != null; t = t.parent) if (t.rigidbody != null) return t.rigidbody; return null; }
		}
		public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}
	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		public override Bounds bounds
		{
			get
			{
				Vector3 s = Vector3.Scale(transform.lossyScale, size);
				Vector3 a = transform.rotation * new Vector3(s.x, 0, 0), b = transform.rotation * new Vector3(0, s.y, 0), c = transform.rotation * new Vector3(0, 0, s.z);
				Vector3 extent = new Vector3(Math.Abs(a.x) + Math.Abs(b.x) + Math.Abs(c.x), Math.Abs(a.y) + Math.Abs(b.y) + Math.Abs(c.y), Math.Abs(a.z) + Math.Abs(b.z) + Math.Abs(c.z));
				return new Bounds(transform.TransformPoint(center), extent);
			}
		}
	}
	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		/// <summary>
		/// Sized by the x scale alone in this stub, while Unity scales the radius by the largest
		/// scale axis.
		/// </summary>
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.one * radius * 2f * transform.lossyScale.x); } }
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
	}
	public class Collision
	{
		public Collider collider;
		public ContactPoint[] contacts;
		public Vector3 relativeVelocity;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
	}
	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
	}

	public static class Physics
	{
		static Dictionary<string, KeyValuePair<Collider, Collider>> s_Touching = new Dictionary<string, KeyValuePair<Collider, Collider>>();

		static List<Collider> Colliders()
		{
			List<Collider> all = new List<Collider>();
			foreach (GameObject go in GameObject.s_Scene)
				foreach (Component c in go.m_Components)
					if (c is Collider && ((Collider)c).enabled && !c.m_Destroyed) all.Add((Collider)c);
			return all;
		}

		// The first collider box a ray meets; as in Unity, a box that holds the ray's origin is not met.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			float best = distance;
			foreach (Collider c in Colliders())
			{
				Bounds b = c.bounds;
				if (b.Contains(origin)) continue;
				float enter = 0f, exit = distance;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++)
				{
					if (Math.Abs(direction[i]) < 1e-6f) { miss = origin[i] < b.min[i] || origin[i] > b.max[i]; continue; }
					float t1 = (b.min[i] - origin[i]) / direction[i], t2 = (b.max[i] - origin[i]) / direction[i];
					enter = Math.Max(enter, Math.Min(t1, t2));
					exit = Math.Min(exit, Math.Max(t1, t2));
					miss = enter > exit;
				}
				if (miss || enter > best || (hitInfo.collider != null && enter == best)) continue;
				best = enter;
				hitInfo = new RaycastHit { collider = c, distance = enter, point = origin + direction * enter };
			}
			return hitInfo.collider != null;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance)
		{
			RaycastHit hit;
			return Raycast(origin, direction, out hit, distance);
		}

		// One fixed step: bodies move, then overlapping boxes with a body among them get their messages
		// (OnTriggerEnter/Stay/Exit with the other collider, OnCollisionEnter/Exit with a Collision). Boxes are
		// compared in x and y: the game is flat, and its layers lie at different depths.
		internal static void Step(float dt)
		{
			foreach (GameObject go in GameObject.s_Scene.ToArray())
				if (go.rigidbody != null && !go.m_Destroyed) go.rigidbody.Step(dt);
			List<Collider> all = Colliders();
			Dictionary<string, KeyValuePair<Collider, Collider>> now = new Dictionary<string, KeyValuePair<Collider, Collider>>();
			List<KeyValuePair<Collider, Collider>> entered = new List<KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if ((ra == null && rb == null) || ra == rb) continue;
					Bounds ba = a.bounds, bb = b.bounds;
					if (ba.min.x > bb.max.x || ba.max.x < bb.min.x || ba.min.y > bb.max.y || ba.max.y < bb.min.y) continue;
					string key = a.GetInstanceID() + ":" + b.GetInstanceID();
					now[key] = new KeyValuePair<Collider, Collider>(a, b);
					if (!s_Touching.ContainsKey(key)) entered.Add(new KeyValuePair<Collider, Collider>(a, b));
					else if (a.isTrigger || b.isTrigger) { Message(a, b, "OnTriggerStay", null); }
				}
			// Pairs that stopped overlapping get their exit (not when a collider was switched off or destroyed).
			HashSet<Collider> live = new HashSet<Collider>(all);
			List<KeyValuePair<Collider, Collider>> exited = new List<KeyValuePair<Collider, Collider>>();
			foreach (KeyValuePair<string, KeyValuePair<Collider, Collider>> old in s_Touching)
				if (!now.ContainsKey(old.Key) && live.Contains(old.Value.Key) && live.Contains(old.Value.Value)) exited.Add(old.Value);
			s_Touching = now;
			foreach (KeyValuePair<Collider, Collider> pair in entered)
			{
				if (pair.Key.isTrigger || pair.Value.isTrigger) Message(pair.Key, pair.Value, "OnTriggerEnter", null);
				else Message(pair.Key, pair.Value, "OnCollisionEnter", "Collision");
			}
			foreach (KeyValuePair<Collider, Collider> pair in exited)
			{
				if (pair.Key.isTrigger || pair.Value.isTrigger) Message(pair.Key, pair.Value, "OnTriggerExit", null);
				else Message(pair.Key, pair.Value, "OnCollisionExit", "Collision");
			}
		}
		static void Message(Collider a, Collider b, string message, string collision)
		{
			if (a.m_Destroyed || b.m_Destroyed) return;
			Send(a, b, message, collision != null);
			Send(b, a, message, collision != null);
		}
		static void Send(Collider to, Collider other, string message, bool collision)
		{
			object argument = other;
			if (collision)
			{
				// The contact is the midpoint of the two box centres in this stub, not a point on
				// the touching surfaces as in Unity.
				Vector3 point = (to.bounds.center + other.bounds.center) * 0.5f;
				Vector3 rv = (other.attachedRigidbody != null ? other.attachedRigidbody.velocity : Vector3.zero) - (to.attachedRigidbody != null ? to.attachedRigidbody.velocity : Vector3.zero);
				argument = new Collision { collider = other, relativeVelocity = rv, contacts = new ContactPoint[] { new ContactPoint { point = point, normal = (to.bounds.center - other.bounds.center).normalized } } };
			}
			Transform body = to.attachedRigidbody != null ? to.attachedRigidbody.transform : to.transform;
			foreach (Component c in to.gameObject.m_Components.ToArray()) if (c is MonoBehaviour && ((MonoBehaviour)c).enabled) PlayerLoop.Call(c, message, argument);
			if (body != to.transform)
				foreach (Component c in body.gameObject.m_Components.ToArray()) if (c is MonoBehaviour && ((MonoBehaviour)c).enabled) PlayerLoop.Call(c, message, argument);
		}
	}
}

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}
