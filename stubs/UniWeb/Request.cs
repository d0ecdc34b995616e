// Stand-in for UniWeb's HTTP.Request, sending with .NET's HttpClient.
using System;
using System.Net.Http;
using System.Threading;
using UnityEngine;

namespace HTTP
{
	public class Request
	{
		static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

		readonly string method;
		readonly string uri;
		readonly WWWForm form;

		public float timeout;
		public Exception exception;
		public Response response;

		public Request(string method, string uri)
		{
			this.method = method;
			this.uri = uri;
		}

		// A form is posted.
		public Request(string uri, WWWForm form) : this("POST", uri)
		{
			this.form = form;
		}

		// Sends and waits for the answer (up to timeout seconds), so the caller's coroutine finds response or exception set when it resumes.
		public object Send()
		{
			try
			{
				HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), uri);
				if (form != null)
				{
					message.Content = new ByteArrayContent(form.data);
					message.Content.Headers.TryAddWithoutValidation("Content-Type", (string)form.headers["Content-Type"]);
				}
				using (CancellationTokenSource cts = new CancellationTokenSource())
				{
					if (timeout > 0)
						cts.CancelAfter(TimeSpan.FromSeconds(timeout));
					using (HttpResponseMessage reply = client.SendAsync(message, cts.Token).GetAwaiter().GetResult())
						response = new Response(reply.Content.ReadAsStringAsync(cts.Token).GetAwaiter().GetResult());
				}
			}
			catch (Exception e)
			{
				exception = e;
			}
			return null;
		}
	}
}
