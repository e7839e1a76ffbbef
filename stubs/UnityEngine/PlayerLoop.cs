// Plain stand-in for the Unity engine (assembly UnityEngine): MonoBehaviour, coroutines, Time, and the frame loop
// that the start and the tests drive (Awake, OnEnable, Start, FixedUpdate, Update, coroutines, LateUpdate, OnDisable,
// OnDestroy, end-of-frame destroys and scene loads).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_Awoken, m_Started;

		public Coroutine StartCoroutine(IEnumerator routine) { return PlayerLoop.Start(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = PlayerLoop.Find(GetType(), methodName, value != null);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			IEnumerator routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new object[] { value } : null);
			return PlayerLoop.Start(this, routine, methodName);
		}
		public void StopCoroutine(string methodName) { PlayerLoop.Stop(this, methodName); }
		public void StopAllCoroutines() { PlayerLoop.Stop(this, null); }
		/// <summary>
		/// Invoke and InvokeRepeating run as coroutines here, so StopAllCoroutines cancels them,
		/// unlike Unity, where they are kept apart from coroutines and stopped by CancelInvoke,
		/// which this stub lacks.
		/// </summary>
		public void Invoke(string methodName, float time) { StartCoroutine(PlayerLoop.coInvoke(this, methodName, time, -1f)); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { StartCoroutine(PlayerLoop.coInvoke(this, methodName, time, repeatRate)); }
		public static void print(object message) { Debug.Log(message); }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_Method;
		internal object m_Wait;
		internal float m_ResumeAt;
		internal int m_Frame;
		internal bool m_Done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		/// <summary>
		/// Progress jumps straight from 0 to 1 here, while Unity reports values in between during a
		/// load.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;
		public static int frameCount { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeSinceLevelLoad { get { return time - PlayerLoop.s_LevelLoadTime; } }
	}

	// The frame loop: the start runs it frame by frame, the tests too.
	public static class PlayerLoop
	{
		// The seconds one frame lasts.
		public static float frameTime = 1f / 60f;
		// Scene builders by scene name: the start puts them here, Application.LoadLevel(AdditiveAsync) runs them.
		public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		// Exceptions thrown by the game's messages and coroutines (the engine logs them and goes on).
		public static List<Exception> exceptions = new List<Exception>();

		static List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static List<MonoBehaviour> s_PendingAwake = new List<MonoBehaviour>();
		static List<Coroutine> s_Coroutines = new List<Coroutine>();
		static List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
		static List<KeyValuePair<string, AsyncOperation>> s_Loads = new List<KeyValuePair<string, AsyncOperation>>();
		static Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
		static int s_Loading;
		static float s_FixedTime;
		internal static float s_LevelLoadTime;

		// Clears every object, coroutine and clock: a new run of the player, which reads the saved values again.
		public static void Reset()
		{
			foreach (GameObject go in GameObject.s_Scene.ToArray())
			{
				go.m_Destroyed = true;
				foreach (Component c in go.m_Components) c.m_Destroyed = true;
			}
			GameObject.s_Scene.Clear();
			s_Behaviours.Clear(); s_PendingAwake.Clear(); s_Coroutines.Clear(); s_Destroys.Clear(); s_Loads.Clear();
			exceptions.Clear();
			TouchScreenKeyboard.typed.Clear();
			PlayerPrefs.Reload();
			s_Loading = 0; s_FixedTime = 0f; s_LevelLoadTime = 0f;
			Time.time = 0f; Time.deltaTime = 0f; Time.frameCount = 0; Time.realtimeSinceStartup = 0f; Time.timeScale = 1f;
		}

		// Builds objects as a scene load does: Awake and OnEnable run once all of them are built and wired.
		public static void Load(Action build)
		{
			s_Loading++;
			try { build(); }
			finally { s_Loading--; }
			if (s_Loading > 0) return;
			MonoBehaviour[] pending = s_PendingAwake.ToArray();
			s_PendingAwake.Clear();
			foreach (MonoBehaviour b in pending) Awake(b);
		}

		// Takes an object and its children out of the scene: a prefab or other asset that Instantiate copies.
		public static GameObject MakeAsset(GameObject go)
		{
			foreach (Transform t in go.GetComponentsInChildren<Transform>())
			{
				t.gameObject.m_IsAsset = true;
				GameObject.s_Scene.Remove(t.gameObject);
				foreach (Component c in t.gameObject.m_Components)
					if (c is MonoBehaviour) { s_Behaviours.Remove((MonoBehaviour)c); s_PendingAwake.Remove((MonoBehaviour)c); }
			}
			return go;
		}

		// The player quitting: every live behaviour gets OnApplicationQuit, then the saved values are written.
		public static void Quit()
		{
			Send("OnApplicationQuit");
			PlayerPrefs.Save();
		}

		public static void Frames(int count) { for (int i = 0; i < count; i++) Frame(); }
		public static void Seconds(float seconds) { for (float t = Time.time + seconds; Time.time < t;) Frame(); }

		public static void Frame()
		{
			Time.frameCount++;
			// realtimeSinceStartup advances by frameTime each frame rather than by the wall clock,
			// unlike Unity.
			Time.realtimeSinceStartup += frameTime;
			float dt = frameTime * Time.timeScale;
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
				if (Live(b) && b.m_Awoken && !b.m_Started) { b.m_Started = true; Call(b, "Start", null); }
			float end = Time.time + dt;
			Time.deltaTime = Time.fixedDeltaTime;
			while (Time.timeScale > 0f && s_FixedTime + Time.fixedDeltaTime <= end)
			{
				s_FixedTime += Time.fixedDeltaTime;
				Time.time = s_FixedTime;
				Send("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
			}
			Time.time = end;
			Time.deltaTime = dt;
			Send("Update");
			foreach (Coroutine c in s_Coroutines.ToArray()) if (!c.m_Done && c.m_Frame != Time.frameCount && Ready(c)) Advance(c);
			s_Coroutines.RemoveAll(c => c.m_Done);
			Send("LateUpdate");
			foreach (KeyValuePair<Object, float> d in s_Destroys.ToArray())
				if (d.Value <= Time.time) { s_Destroys.Remove(d); DestroyNow(d.Key); }
			foreach (KeyValuePair<string, AsyncOperation> load in s_Loads.ToArray())
			{
				s_Loads.Remove(load);
				LoadScene(load.Key);
				load.Value.isDone = true;
			}
		}

		internal static void LoadScene(string name)
		{
			Action build;
			if (!scenes.TryGetValue(name, out build)) { Debug.LogError("Level '" + name + "' couldn't be loaded"); return; }
			Application.loadedLevelName = name;
			s_LevelLoadTime = Time.time;
			Load(build);
		}
		internal static void QueueLoad(string name, AsyncOperation op) { s_Loads.Add(new KeyValuePair<string, AsyncOperation>(name, op)); }

		static bool Live(MonoBehaviour b) { return !b.m_Destroyed && b.m_Enabled && b.gameObject.activeInHierarchy; }
		static void Send(string message)
		{
			foreach (MonoBehaviour b in s_Behaviours.ToArray()) if (Live(b) && b.m_Started) Call(b, message, null);
		}

		internal static void Register(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || c.gameObject.m_IsAsset) return;
			s_Behaviours.Add(b);
			if (s_Loading > 0) s_PendingAwake.Add(b);
			else Awake(b);
		}
		static void Awake(MonoBehaviour b)
		{
			if (b.m_Destroyed || b.m_Awoken) return;
			Call(b, "Awake", null);
			b.m_Awoken = true;
			if (b.m_Enabled && !b.m_Destroyed) Call(b, "OnEnable", null);
		}
		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour m = b as MonoBehaviour;
			if (m == null || !m.m_Awoken || m.m_Destroyed || !m.gameObject.activeInHierarchy) return;
			Call(m, m.m_Enabled ? "OnEnable" : "OnDisable", null);
		}

		internal static MethodInfo Find(Type type, string name, bool withArgument)
		{
			string key = type.FullName + ":" + name + ":" + withArgument;
			MethodInfo found;
			if (s_Methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && (found == null || m.GetParameters().Length == (withArgument ? 1 : 0))) found = m;
			return s_Methods[key] = found;
		}

		// Calls a message on a component as the engine does; false when it has no such method.
		internal static bool Call(Component c, string name, object argument)
		{
			MethodInfo m = Find(c.GetType(), name, argument != null);
			if (m == null) return false;
			try
			{
				object result = m.Invoke(c, m.GetParameters().Length == 1 ? new object[] { argument } : null);
				if (result is IEnumerator && c is MonoBehaviour) Start((MonoBehaviour)c, (IEnumerator)result, null);
			}
			catch (TargetInvocationException e) { Log(e.InnerException); }
			return true;
		}
		static void Log(Exception e)
		{
			exceptions.Add(e);
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
		{
			Coroutine c = new Coroutine { m_Owner = owner, m_Routine = routine, m_Method = method };
			s_Coroutines.Add(c);
			Advance(c);
			return c;
		}
		internal static void Stop(MonoBehaviour owner, string method)
		{
			foreach (Coroutine c in s_Coroutines) if (c.m_Owner == owner && (method == null || c.m_Method == method)) c.m_Done = true;
		}
		static bool Ready(Coroutine c)
		{
			if (c.m_Owner == null || !c.m_Owner.gameObject.activeInHierarchy) { c.m_Done = true; return false; }
			object w = c.m_Wait;
			if (w is WaitForSeconds) return Time.time >= c.m_ResumeAt;
			if (w is Coroutine) return ((Coroutine)w).m_Done;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (w is WWW) return ((WWW)w).isDone;
			// WaitForFixedUpdate and WaitForEndOfFrame fall through to true here, so they resume
			// in the next frame's coroutine pass after Update, not after FixedUpdate or at the end
			// of the frame as in Unity.
			return true;
		}
		static void Advance(Coroutine c)
		{
			c.m_Frame = Time.frameCount;
			try
			{
				if (!c.m_Routine.MoveNext()) { c.m_Done = true; return; }
			}
			catch (Exception e) { c.m_Done = true; Log(e); return; }
			object y = c.m_Routine.Current;
			c.m_Wait = y is IEnumerator ? Start(c.m_Owner, (IEnumerator)y, null) : y;
			if (y is WaitForSeconds) c.m_ResumeAt = Time.time + ((WaitForSeconds)y).m_Seconds;
		}
		internal static IEnumerator coInvoke(MonoBehaviour owner, string method, float time, float repeatRate)
		{
			yield return new WaitForSeconds(time);
			do
			{
				Call(owner, method, null);
				if (repeatRate >= 0f) yield return new WaitForSeconds(repeatRate);
			} while (repeatRate >= 0f);
		}

		internal static void QueueDestroy(Object obj, float time) { s_Destroys.Add(new KeyValuePair<Object, float>(obj, time)); }
		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			GameObject go = obj as GameObject;
			if (go == null)
			{
				Component c = obj as Component;
				if (c != null) Teardown(c);
				obj.m_Destroyed = true;
				if (c != null) c.gameObject.m_Components.Remove(c);
				return;
			}
			foreach (Transform t in go.GetComponentsInChildren<Transform>())
			{
				foreach (Component c in t.gameObject.m_Components.ToArray()) { Teardown(c); c.m_Destroyed = true; }
				t.gameObject.m_Destroyed = true;
				GameObject.s_Scene.Remove(t.gameObject);
			}
			go.transform.SetParent(null);
		}
		static void Teardown(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || !s_Behaviours.Contains(b)) return;
			if (b.m_Awoken && b.m_Enabled) Call(b, "OnDisable", null);
			if (b.m_Awoken) Call(b, "OnDestroy", null);
			s_Behaviours.Remove(b);
		}
	}
}
