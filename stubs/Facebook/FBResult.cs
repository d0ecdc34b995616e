// Stand-in for the Facebook SDK for Unity's FBResult: the text and error of a request's answer.
using System;

public class FBResult : IDisposable
{
	public string Text { get; private set; }
	public string Error { get; private set; }

	public FBResult(string text, string error = null)
	{
		Text = text;
		Error = error;
	}

	public void Dispose()
	{
	}
}
