// Stand-in for the small parts of Unity's API: attributes, Random, KeyCode, LayerMask,
// QualitySettings and the like.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class PropertyAttribute : Attribute { public int order { get; set; } }
	public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
	public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
	public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
	public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
	public sealed class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public sealed class ContextMenu : Attribute { public readonly string menuItem; public ContextMenu(string itemName) { menuItem = itemName; } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

	public static class Random
	{
		/// <summary>
		/// Seeded with 0, so every run draws the same sequence until seed is set, whereas Unity
		/// starts from a seed that varies from run to run.
		/// </summary>
		static System.Random s_random = new System.Random(0);
		public static int seed { set { s_random = new System.Random(value); } }
		public static float value { get { return (float)s_random.NextDouble(); } }
		public static int Range(int min, int max) { return max <= min ? min : s_random.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)s_random.NextDouble() * (max - min); }
		public static Vector2 insideUnitCircle { get { float a = Range(0f, Mathf.PI * 2f), r = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); } }
		public static Vector3 insideUnitSphere { get { Vector3 v; do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f); return v; } }
	}

	public struct LayerMask
	{
		static readonly List<string> s_names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
		public int value;
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
		/// <summary>The layers of the project's settings, each name given the next free layer on first ask.</summary>
		public static int NameToLayer(string layerName)
		{
			int i = s_names.IndexOf(layerName);
			// An unknown name is given the next free layer here, unlike Unity, which returns -1
			// for a layer name that is not defined.
			if (i < 0) { s_names.Add(layerName); i = s_names.Count - 1; }
			return i;
		}
		public static string LayerToName(int layer) { return layer >= 0 && layer < s_names.Count ? s_names[layer] : ""; }
	}

	/// <summary>Unity's immediate-mode GUI: nothing is drawn and no button is ever pressed.</summary>
	public static class GUI
	{
		public static void Label(Rect position, string text) { }
		public static bool Button(Rect position, string text) { return false; }
		public static string TextField(Rect position, string text) { return text; }
	}

	public static class QualitySettings
	{
		public static int level { get; private set; }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
		public static void SetQualityLevel(int index) { level = index; }
	}
	public enum QualityLevel { Fastest, Fast, Simple, Good, Beautiful, Fantastic }

	public static class SystemInfo
	{
		/// <summary>
		/// This property and the next four give fixed values, unlike Unity, which reports the
		/// running device's own.
		/// </summary>
		public static string deviceUniqueIdentifier { get { return "0000000000000000"; } }
		public static string deviceModel { get { return "Android"; } }
		public static string deviceName { get { return "Android"; } }
		public static string operatingSystem { get { return "Android OS"; } }
		public static int systemMemorySize { get { return 2048; } }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		Mouse0 = 323, Mouse1, Mouse2, Menu = 319
	}
}
