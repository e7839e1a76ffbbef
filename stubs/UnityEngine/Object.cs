// Plain stand-in for the Unity engine (assembly UnityEngine): objects, components, the transform hierarchy,
// Instantiate as a deep copy and Destroy with Unity's null semantics. No rendering, no physics simulation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)] public class RequireComponent : Attribute { public Type m_Type; public RequireComponent(Type t) { m_Type = t; } }
	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }
	/// <summary>
	/// The min and max arguments are dropped here, unlike Unity's RangeAttribute, which keeps them
	/// as fields.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum Space { World, Self }

	public class Object
	{
		[NonSerialized] internal bool m_Destroyed;
		[NonSerialized] string m_Name;
		public virtual string name { get { return m_Name; } set { m_Name = value; } }

		public static bool operator ==(Object a, Object b)
		{
			bool an = ReferenceEquals(a, null) || a.m_Destroyed, bn = ReferenceEquals(b, null) || b.m_Destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && this == null; }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		/// <summary>
		/// Built on RuntimeHelpers.GetHashCode, which does not promise distinct values for distinct
		/// objects, unlike Unity's instance IDs.
		/// </summary>
		public int GetInstanceID() { return GetHashCode(); }

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, null); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (obj == null) return;
			PlayerLoop.QueueDestroy(obj, Time.time + t);
		}
		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
		public static void DestroyImmediate(Object obj) { if (obj != null) PlayerLoop.DestroyNow(obj); }
		/// <summary>
		/// Empty in this stub, so Application.LoadLevel still destroys the object along with the
		/// other root objects, unlike Unity, where an object passed here survives level loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object obj) { }

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			// Only components are searched, so asking for GameObject gives an empty array here,
			// where Unity returns the scene's game objects.
			foreach (GameObject go in GameObject.s_Scene.ToArray())
				foreach (Component c in go.m_Components)
					if (type.IsInstanceOfType(c) && !c.m_Destroyed) found.Add(c);
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
			return (Object[])result;
		}
	}

	public sealed class GameObject : Object
	{
		// The objects of the loaded scenes (prefabs and other assets are not among them).
		internal static List<GameObject> s_Scene = new List<GameObject>();
		internal List<Component> m_Components = new List<Component>();
		internal bool m_IsAsset;
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			m_Components.Add(new Transform { m_GameObject = this });
			s_Scene.Add(this);
		}
		internal GameObject(string name, bool bare) { this.name = name; }

		public Transform transform { get { return (Transform)m_Components[0]; } }
		public GameObject gameObject { get { return this; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		/// <summary>
		/// Only a destroyed object or an asset counts as inactive; this stub has no SetActive, so
		/// the active state of the object and its parents plays no part as it does in Unity.
		/// </summary>
		public bool activeInHierarchy { get { return !m_Destroyed && !m_IsAsset; } }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type) == null) AddComponent(r.m_Type);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			PlayerLoop.Register(c);
			return c;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components) if (c.GetType().Name == type && !c.m_Destroyed) return c;
			return null;
		}
		public T[] GetComponents<T>() { return GetComponentsIn<T>(false, true); }
		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsIn<T>(true, false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsIn<T>(true, includeInactive); }
		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			Collect(transform, type, true, found);
			return found.ToArray();
		}
		/// <summary>
		/// includeInactive is ignored and only destroyed components are skipped, unlike Unity,
		/// which leaves out components on inactive objects unless includeInactive is true.
		/// </summary>
		T[] GetComponentsIn<T>(bool children, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			Collect(transform, typeof(T), children, found);
			T[] result = new T[found.Count];
			for (int i = 0; i < result.Length; i++) result[i] = (T)(object)found[i];
			return result;
		}
		static void Collect(Transform t, Type type, bool children, List<Component> found)
		{
			foreach (Component c in t.gameObject.m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) found.Add(c);
			if (children) foreach (Transform child in t.m_Children) Collect(child, type, true, found);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in m_Components.ToArray())
				if (c is MonoBehaviour && !c.m_Destroyed) received |= PlayerLoop.Call(c, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public static GameObject Find(string name)
		{
			string[] path = name.TrimStart('/').Split('/');
			foreach (GameObject go in s_Scene)
			{
				if (go.m_Destroyed || go.name != path[0]) continue;
				if (name.StartsWith("/") && go.transform.parent != null) continue;
				if (path.Length == 1) return go;
				Transform t = go.transform.Find(string.Join("/", path, 1, path.Length - 1));
				if (t != null) return t.gameObject;
			}
			return null;
		}
		/// <summary>
		/// Here and in FindGameObjectsWithTag any string is accepted as a tag and an unmatched one
		/// gives null or an empty array, unlike Unity, which throws for a tag that is not defined.
		/// </summary>
		public static GameObject FindWithTag(string tag)
		{
			foreach (GameObject go in s_Scene) if (!go.m_Destroyed && go.tag == tag) return go;
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag) { return s_Scene.FindAll(go => !go.m_Destroyed && go.tag == tag).ToArray(); }
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject m_GameObject;
		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }
		public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public Component GetComponent(string type) { return m_GameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type type) { return m_GameObject.GetComponentsInChildren(type); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return m_GameObject.GetComponentsInChildren(type, includeInactive); }
		public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, null, options); }
		public bool CompareTag(string tag) { return m_GameObject.tag == tag; }
	}

	public class Behaviour : Component
	{
		[NonSerialized] internal bool m_Enabled = true;
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				PlayerLoop.EnabledChanged(this);
			}
		}
	}

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform m_Parent;
		[NonSerialized] internal List<Transform> m_Children = new List<Transform>();
		Vector3 m_LocalPosition, m_LocalEuler, m_LocalScale = Vector3.one;
		Quaternion m_LocalRotation = Quaternion.identity;

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
		public Vector3 localEulerAngles
		{
			get { return m_LocalEuler; }
			set { m_LocalEuler = value; m_LocalRotation = Quaternion.Euler(value); }
		}
		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; m_LocalEuler = value.eulerAngles; }
		}
		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { localRotation = m_Parent == null ? value : m_Parent.rotation.inverse * value; }
		}
		public Vector3 eulerAngles
		{
			get { return m_Parent == null ? m_LocalEuler : rotation.eulerAngles; }
			set { if (m_Parent == null) localEulerAngles = value; else rotation = Quaternion.Euler(value); }
		}
		public Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }
		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale, l = rotation.inverse * (p - position);
			return new Vector3(s.x == 0 ? 0 : l.x / s.x, s.y == 0 ? 0 : l.y / s.y, s.z == 0 ? 0 : l.z / s.z);
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public void Translate(Vector3 v) { Translate(v, Space.Self); }
		public void Translate(Vector3 v, Space relativeTo) { position += relativeTo == Space.Self ? TransformDirection(v) : v; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 euler) { Rotate(euler, Space.Self); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 euler, Space relativeTo)
		{
			if (relativeTo == Space.Self && m_LocalEuler.x == 0 && m_LocalEuler.y == 0 && euler.x == 0 && euler.y == 0)
				localEulerAngles = new Vector3(0, 0, Mathf.Repeat(m_LocalEuler.z + euler.z, 360f));
			else if (relativeTo == Space.Self) localRotation = m_LocalRotation * Quaternion.Euler(euler);
			else rotation = Quaternion.Euler(euler) * rotation;
		}

		public Transform parent
		{
			get { return m_Parent; }
			set
			{
				Vector3 pos = position, scale = lossyScale;
				Quaternion rot = rotation;
				SetParent(value);
				position = pos;
				rotation = rot;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				m_LocalScale = new Vector3(ps.x == 0 ? scale.x : scale.x / ps.x, ps.y == 0 ? scale.y : scale.y / ps.y, ps.z == 0 ? scale.z : scale.z / ps.z);
			}
		}
		internal void SetParent(Transform value)
		{
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			m_Parent = value;
			if (value != null) value.m_Children.Add(this);
		}
		public Transform root { get { return m_Parent == null ? this : m_Parent.root; } }
		public int childCount { get { return m_Children.Count; } }
		public int GetChildCount() { return m_Children.Count; }
		public Transform GetChild(int index) { return m_Children[index]; }
		public Transform FindChild(string name) { return Find(name); }
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in t.m_Children) if (child.name == part && !child.m_Destroyed) { next = child; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.m_Parent) if (t == p) return true; return false; }
		public void DetachChildren() { foreach (Transform c in m_Children.ToArray()) c.parent = null; }
		public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

		internal void CopyLocal(Transform from)
		{
			m_LocalPosition = from.m_LocalPosition; m_LocalEuler = from.m_LocalEuler;
			m_LocalRotation = from.m_LocalRotation; m_LocalScale = from.m_LocalScale;
		}
	}

	// Instantiate: a deep copy of an object, its children and components, with inspector field values copied
	// and references inside the copied hierarchy pointed at the copies, as the engine does.
	static class Cloner
	{
		public static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			// Only a GameObject or a Component can be copied, since any other Object fails this
			// cast with an InvalidCastException, unlike Unity, which also clones assets such as
			// materials.
			GameObject source = original is Component ? ((Component)original).gameObject : (GameObject)original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> made = new List<Component>();
			GameObject copy = CopyTree(source.transform, null, map, made);
			copy.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			foreach (Component c in made) PlayerLoop.Register(c);
			return map[original];
		}

		static GameObject CopyTree(Transform t, Transform parent, Dictionary<Object, Object> map, List<Component> made)
		{
			GameObject src = t.gameObject, go = new GameObject(src.name);
			go.tag = src.tag; go.layer = src.layer;
			map[src] = go; map[t] = go.transform;
			go.transform.CopyLocal(t);
			go.transform.SetParent(parent);
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.m_GameObject = go;
				go.m_Components.Add(n);
				map[c] = n;
				made.Add(n);
			}
			foreach (Transform child in t.m_Children) if (!child.m_Destroyed) CopyTree(child, go.transform, map, made);
			return go;
		}

		static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			for (Type type = from.GetType(); type != typeof(Component) && type != null; type = type.BaseType)
			{
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					if (!IsEngineType(type) && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
			}
			if (from is Behaviour) ((Behaviour)to).m_Enabled = ((Behaviour)from).m_Enabled;
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			if (value is Object)
			{
				Object mapped;
				return map.TryGetValue((Object)value, out mapped) ? mapped : value;
			}
			if (value is Array)
			{
				Array a = (Array)((Array)value).Clone();
				for (int i = 0; i < a.Length; i++) a.SetValue(CopyValue(a.GetValue(i), map), i);
				return a;
			}
			if (value is IList && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in (IList)value) list.Add(CopyValue(item, map));
				return list;
			}
			// Values of other types, such as instances of serializable classes and dictionaries,
			// are shared by reference with the original here, whereas Unity deep-copies
			// serializable classes and does not copy types it cannot serialize.
			return value;
		}
	}
}
