// Stand-in for Unity's TouchScreenKeyboard: there is no device keyboard here, so an opened
// keyboard keeps the text it was given and is never done.
namespace UnityEngine
{
	public class TouchScreenKeyboard
	{
		public string text { get; set; }
		public bool done { get { return false; } }

		TouchScreenKeyboard(string text)
		{
			this.text = text;
		}

		public static TouchScreenKeyboard Open(string text)
		{
			return new TouchScreenKeyboard(text ?? string.Empty);
		}
	}
}
