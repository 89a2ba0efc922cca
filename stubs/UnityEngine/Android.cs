// Stand-in for Unity's Java bridge (AndroidJavaClass, AndroidJavaObject). No Java side exists
// here: every call is logged on one line and answers the empty value of its type ("" for a
// string, 0, false, an empty object for an object); calls without an answer do nothing. So the
// activity's `pay` never reports a purchase: the billing stand-in leaves every item unpaid.
// `checkNetwork` answers 1, the network is there: every web request reaches the local server.
// UnityException, the error a failed Java call throws in Unity, is here too (ExternalSDKTools
// catches it); nothing here throws it.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		readonly string m_className;

		public AndroidJavaObject(string className, params object[] args)
		{
			m_className = className;
		}

		public void Call(string methodName, params object[] args)
		{
			Log(methodName, args);
		}

		public T Call<T>(string methodName, params object[] args)
		{
			Log(methodName, args);
			if (methodName == "checkNetwork" && typeof(T) == typeof(int)) return (T)(object)1;
			return Empty<T>(m_className + "." + methodName);
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Log(methodName, args);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			Log(methodName, args);
			return Empty<T>(m_className + "." + methodName);
		}

		public T GetStatic<T>(string fieldName)
		{
			return Empty<T>(m_className + "." + fieldName);
		}

		public void Dispose() { }

		void Log(string methodName, object[] args)
		{
			Debug.Log("Android: " + m_className + "." + methodName + "(" + string.Join(", ", Array.ConvertAll(args ?? new object[0], a => a == null ? "null" : a.ToString())) + ")");
		}

		static T Empty<T>(string name)
		{
			if (typeof(T) == typeof(string)) return (T)(object)string.Empty;
			if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T))) return (T)(object)new AndroidJavaObject(name);
			return default(T);
		}
	}

	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
