// The start's scene building: each scene's objects as blank placeholders, made by path with the components the
// game fetches; no art.
using System;
using UnityEngine;

public static class Scene
{
	// The object at a path ("a/b/c") under parent (or a root object), made with its parents when absent,
	// with the components given added when it has none of that type.
	public static GameObject Make(Transform parent, string path, params Type[] components)
	{
		Transform t = parent;
		foreach (string part in path.Split('/'))
		{
			Transform next = t == null ? Root(part) : t.Find(part);
			if (next == null)
			{
				next = new GameObject(part).transform;
				next.SetParentLocal(t);
			}
			t = next;
		}
		foreach (Type type in components)
			if (t.gameObject.GetComponent(type) == null) t.gameObject.AddComponent(type);
		return t.gameObject;
	}
	public static GameObject Make(string path, params Type[] components) { return Make(null, path, components); }
	public static T Add<T>(Transform parent, string path) where T : Component { return Make(parent, path, typeof(T)).GetComponent<T>(); }
	public static T Add<T>(string path) where T : Component { return Add<T>(null, path); }

	static Transform Root(string name)
	{
		GameObject go = GameObject.Find("/" + name);
		return go == null ? null : go.transform;
	}

	// A prefab: built like a scene object, then taken out of the scene for Instantiate to copy.
	public static GameObject Prefab(string name, Action<GameObject> build)
	{
		GameObject go = new GameObject(name);
		if (build != null) build(go);
		return PlayerLoop.MakeAsset(go);
	}

	static void SetParentLocal(this Transform child, Transform parent)
	{
		if (parent != null) child.parent = parent;
		child.localPosition = Vector3.zero;
	}
}
