// Stands in for NGUI's NGUITools: activation of whole branches, child creation from a prefab, lookups up the tree and destroy.
using System.Reflection;
using UnityEngine;

public static class NGUITools
{
	/// <summary>Switches the object; switched on, its children come on too where none of them is on
	/// (a panel shown again keeps the children that the code switched off inside it).</summary>
	public static void SetActive(GameObject go, bool state)
	{
		if (go == null) return;
		if (state) Activate(go.transform);
		else go.SetActive(false);
	}

	static void Activate(Transform t)
	{
		t.gameObject.SetActive(true);
		foreach (Transform child in t) if (child.gameObject.activeSelf) return;
		foreach (Transform child in t) Activate(child);
	}

	public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }

	/// <summary>A copy of the prefab under the parent, at the parent's origin with unit scale, on the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		var go = (GameObject)Object.Instantiate(prefab);
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.SetParent(parent.transform, false);
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>The first T on the object or above it; a blank placeholder object gets one when none is found.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		T found = FindExisting<T>(go);
		return found != null ? found : go.GetComponent<T>();
	}

	/// <summary>Takes the object out of its parent at once and destroys it at the end of the frame.</summary>
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		if (obj is GameObject go) go.transform.parent = null;
		Object.Destroy(obj);
	}

	/// <summary>The first existing T on the object (and, with parents, above it), never adding one to a placeholder.</summary>
	internal static T FindExisting<T>(GameObject go, bool parents = true) where T : class
	{
		for (Transform t = go == null ? null : go.transform; t != null; t = parents ? t.parent : null)
			foreach (T c in t.gameObject.GetComponents<T>()) return c;
		return null;
	}

	/// <summary>SendMessage by name that also reaches receivers written without the parameter.</summary>
	internal static void Notify(GameObject go, string method, object arg)
	{
		if (go == null || string.IsNullOrEmpty(method)) return;
		bool found = false, takesArg = false;
		foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
		{
			MethodInfo m = Engine.FindMethod(mb.GetType(), method);
			if (m == null) continue;
			found = true;
			if (m.GetParameters().Length == 1) takesArg = true;
		}
		if (!found) return;
		if (takesArg) go.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
		else go.SendMessage(method, SendMessageOptions.DontRequireReceiver);
	}
}
