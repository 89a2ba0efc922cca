// Stand-in for the Facebook SDK's FBResult: the answer that a Facebook call hands its callback,
// its text (JSON) and its error. No Facebook service is reached here, so nothing makes one but a
// caller or a test.
public class FBResult
{
	string m_text;
	string m_error;

	public FBResult(string text) : this(text, null) { }

	public FBResult(string text, string error)
	{
		m_text = text;
		m_error = error;
	}

	public string Text { get { return m_text; } }
	public string Error { get { return m_error; } }
}
