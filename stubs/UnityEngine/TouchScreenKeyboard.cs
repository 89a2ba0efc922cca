// Stand-in for Unity's TouchScreenKeyboard: there is no device keyboard here; the keyboard that
// the code opened last keeps the text it was given until the host's `type` finishes it.
namespace UnityEngine
{
	public class TouchScreenKeyboard
	{
		static TouchScreenKeyboard s_open;

		public string text { get; set; }
		public bool done { get; private set; }

		TouchScreenKeyboard(string text)
		{
			this.text = text;
		}

		public static TouchScreenKeyboard Open(string text)
		{
			return s_open = new TouchScreenKeyboard(text ?? string.Empty);
		}

		/// <summary>The user types TEXT on the open keyboard and closes it; false when none is open.</summary>
		public static bool Finish(string text)
		{
			if (s_open == null) return false;
			s_open.text = text;
			s_open.done = true;
			s_open = null;
			return true;
		}
	}
}
