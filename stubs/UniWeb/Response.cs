// Stand-in for UniWeb's HTTP.Response: the text of an answer.
namespace HTTP
{
	public class Response
	{
		public string Text { get; private set; }

		public Response(string text)
		{
			Text = text;
		}
	}
}
