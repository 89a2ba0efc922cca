// The start: plays the engine's part. It starts the local stand-in of the web servers, loads
// scene 0 and runs frames, reading typed commands from standard input until `quit` or its end.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Program
{
	public static void Main()
	{
		string web = LocalServer.Start();
		System.Console.WriteLine("web stand-in at " + web);
		Scenes.Start();
		string line;
		while ((line = System.Console.ReadLine()) != null)
		{
			string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			if (words[0] == "quit") break;
			try { Run(words); }
			catch (Exception e) { System.Console.WriteLine("command failed: " + e.Message); }
		}
		Engine.Quit();
		LocalServer.Stop();
	}

	static void Run(string[] words)
	{
		switch (words[0])
		{
			case "frames":
				int n = int.Parse(words[1]);
				for (int i = 0; i < n; i++) Engine.Frame();
				break;
			case "send":
				Send(words[1], words[2], words.Length > 3 ? string.Join(" ", words.Skip(3)) : null);
				break;
			case "key":
				KeyCode key = Key(words[1]);
				Input.Press(key);
				Engine.Frame();
				Input.Release(key);
				break;
			case "hold":
				Input.Press(Key(words[1]));
				break;
			case "release":
				Input.Release(Key(words[1]));
				break;
			case "touch":
				Input.SetTouch(new Vector2(float.Parse(words[1]), float.Parse(words[2])),
					words.Length > 3 ? (TouchPhase?)Enum.Parse<TouchPhase>(words[3], true) : null);
				break;
			case "untouch":
				Input.EndTouch();
				break;
			case "drag":
				Drag(words[1], words[2]);
				break;
			case "type":
				if (!TouchScreenKeyboard.Finish(words.Length > 1 ? string.Join(" ", words.Skip(1)) : ""))
					System.Console.WriteLine("no keyboard is open");
				break;
			case "look":
				Look();
				break;
			case "scene":
				System.Console.WriteLine("scene " + Application.loadedLevel + " \"" + Application.loadedLevelName + "\"");
				foreach (GameObject root in Engine.Roots)
					System.Console.WriteLine("  " + root.name + (root.activeSelf ? "" : " (inactive)") + " at " + root.transform.position + ": "
						+ string.Join(", ", root.GetComponents<Component>().Select(c => c.GetType().Name)));
				break;
			case "load":
				Engine.LoadSceneNow(int.Parse(words[1]));
				break;
			case "helper":
				string[] parts = System.Text.RegularExpressions.Regex.Split(string.Join(" ", words.Skip(3)), " (?=[^ =]+=)");
				Helper(words[1], words[2], parts[0], parts.Skip(1).ToArray());
				break;
			default:
				System.Console.WriteLine("commands: frames N | send TYPE METHOD [ARG] | key NAME | hold NAME | release NAME | touch X Y [PHASE] | untouch | drag FROM TO | type TEXT | look | scene | load N | helper TYPE METHOD PATH [FIELD=VALUE...] | quit");
				break;
		}
	}

	static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }

	/// <summary>The native side's answers and the grants that only they reach: only a test's own call plays them.</summary>
	static readonly string[] NativeAnswers = { "BuySuccess", "BuyDiamond", "FirstPayAwardFunction", "TimeLimitAwardFunction", "SDKBuyCallBack", "TimeLimitAwardBuySuccess", "onGiftCallback", "VideoFinished" };

	/// <summary>What a tapped button does (NGUI's UIButtonMessage): the message to the first active
	/// component of the type. A GameObject parameter takes the scene's active object named ARG, the
	/// tapped button; another parameter takes ARG parsed to its type. A method that a scene's
	/// UIButtonMessage sends goes only while such a button is shown with its collider on.</summary>
	public static void Send(string typeName, string method, string arg)
	{
		if (NativeAnswers.Contains(method)) { System.Console.WriteLine(method + " is the native side's answer (billing, CD key, video ad): no tap gives it"); return; }
		if (method.StartsWith("OnCheatCode") && !Debug.isDebugBuild) { System.Console.WriteLine("cheat codes work only in a development build (" + Debug.DebugBuildSetting + "=1)"); return; }
		var buttons = Engine.Objects.SelectMany(o => o.GetComponents<UIButtonMessage>()).Where(b => b.functionName == method).ToList();
		if (buttons.Count > 0 && !buttons.Any(b => b.gameObject.activeInHierarchy && b.gameObject.GetComponents<Collider>().Any(c => c.enabled)))
		{ System.Console.WriteLine("no shown button sends " + method + " (hidden, or its collider is off)"); return; }
		Type type = Engine.FindType(typeName);
		Component target = type == null ? null : Object.FindObjectsOfType(type).Cast<Component>().FirstOrDefault();
		if (target == null) { System.Console.WriteLine("no active " + typeName); return; }
		if (arg == null) { target.SendMessage(method); return; }
		Type param = Engine.FindMethod(type, method)?.GetParameters().FirstOrDefault()?.ParameterType;
		object value = arg;
		if (param == typeof(GameObject))
		{
			value = Named(arg);
			if (value == null) { System.Console.WriteLine("no active object named " + arg); return; }
		}
		else if (param != null && param.IsEnum) value = Enum.Parse(param, arg, true);
		else if (param != null && param != typeof(string) && param != typeof(object)) value = Convert.ChangeType(arg, param, System.Globalization.CultureInfo.InvariantCulture);
		target.SendMessage(method, value);
	}

	/// <summary>The editor's part for its helpers: the component of TYPE on the scene object at PATH, added the first
	/// time (its inspector values as the editor gives them, or as FIELD=VALUE sets them; a component field takes
	/// the one on the scene object at the path VALUE), then the [ContextMenu]
	/// METHOD run, in the editor's development build; prints what the helper keeps in its list fields.</summary>
	public static Component Helper(string typeName, string method, string path, string[] settings)
	{
		Type type = Engine.FindType(typeName);
		GameObject target = At(path);
		if (type == null || target == null) { System.Console.WriteLine(type == null ? "no type " + typeName : "no object at " + path); return null; }
		var menus = type.GetMethods().Where(m => m.IsDefined(typeof(ContextMenu), false)).ToList();
		MethodInfo run = menus.FirstOrDefault(m => m.Name == method);
		if (run == null) { System.Console.WriteLine("context menu of " + typeName + ": " + string.Join(", ", menus.Select(m => m.Name + " (\"" + m.GetCustomAttribute<ContextMenu>().menuItem + "\")"))); return null; }
		Component helper = target.GetComponent(type) ?? target.AddComponent(type);
		var fields = type.GetFields(BindingFlags.Public | BindingFlags.Instance);
		foreach (FieldInfo f in fields.Where(f => f.GetValue(helper) == null))
		{
			if (f.FieldType == typeof(string)) f.SetValue(helper, "");
			else if (f.FieldType.IsArray) f.SetValue(helper, Array.CreateInstance(f.FieldType.GetElementType(), 0));
			else if (typeof(IList).IsAssignableFrom(f.FieldType)) f.SetValue(helper, Activator.CreateInstance(f.FieldType));
		}
		foreach (string[] kv in settings.Select(s => s.Split('=', 2)))
		{
			FieldInfo f = type.GetField(kv[0]);
			f.SetValue(helper, typeof(Component).IsAssignableFrom(f.FieldType) ? At(kv[1]).GetComponent(f.FieldType) : f.FieldType == typeof(string[]) ? kv[1].Split(',', StringSplitOptions.RemoveEmptyEntries) : f.FieldType.IsEnum ? Enum.Parse(f.FieldType, kv[1], true) : Convert.ChangeType(kv[1], f.FieldType, System.Globalization.CultureInfo.InvariantCulture));
		}
		string debugBuild = Environment.GetEnvironmentVariable(Debug.DebugBuildSetting);
		Environment.SetEnvironmentVariable(Debug.DebugBuildSetting, "1");
		try { run.Invoke(helper, null); }
		catch (TargetInvocationException e) { System.Console.WriteLine(typeName + "." + method + " failed: " + e.InnerException.GetType().Name + ": " + e.InnerException.Message); }
		finally { Environment.SetEnvironmentVariable(Debug.DebugBuildSetting, debugBuild); }
		foreach (FieldInfo f in fields.Where(f => f.GetValue(helper) is IList))
		{
			var list = (IList)f.GetValue(helper);
			System.Console.WriteLine(f.Name + ": " + list.Count);
			foreach (object item in list)
				System.Console.WriteLine("  " + (item is Component c ? Path(c.transform) : item is string || item == null ? item : string.Join(", ", item.GetType().GetFields().Select(x => x.Name + " " + x.GetValue(item)))));
		}
		return helper;
	}

	static GameObject At(string path) { return Engine.Objects.FirstOrDefault(o => Path(o.transform) == path); }

	/// <summary>A finger on the scene object FROM that lifts it (a short move up, as a sticker is picked from
	/// its list), carries it across to the object TO and lets go there, a frame per step: the UI camera
	/// turns it into NGUI's press, drag and drop.</summary>
	public static void Drag(string from, string to)
	{
		GameObject a = Named(from), b = Named(to);
		if (a == null || b == null) { System.Console.WriteLine("no object named " + (a == null ? from : to)); return; }
		Camera cam = UICamera.currentCamera;
		Vector2 start = cam.WorldToScreenPoint(a.transform.position), end = cam.WorldToScreenPoint(b.transform.position);
		Input.SetTouch(start);
		Engine.Frame();
		for (int i = 0; i <= 10; i++)
		{
			Input.SetTouch(Vector2.Lerp(start + new Vector2(0f, 20f), end, i / 10f));
			Engine.Frame();
		}
		Input.EndTouch();
		Engine.Frame();
	}

	static GameObject Named(string name) { return Engine.Objects.FirstOrDefault(o => o.activeInHierarchy && o.name == name); }

	static void Look()
	{
		foreach (UILabel label in Object.FindObjectsOfType<UILabel>())
			System.Console.WriteLine(Path(label.transform) + ": " + label.text);
		// a boss's energy bar, which has no text
		foreach (UIComponentBoss boss in Object.FindObjectsOfType<UIComponentBoss>())
			System.Console.WriteLine(Path(boss.m_hitPointsBar.transform) + ": " + boss.hitPoints + "/" + boss.maxHitPoints + " (fill " + boss.m_hitPointsBar.fillAmount.ToString("0.##") + ")");
	}

	static string Path(Transform t) { return t.parent == null ? t.name : Path(t.parent) + "/" + t.name; }
}
