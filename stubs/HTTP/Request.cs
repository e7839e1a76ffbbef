// Small working replacement, on .NET's HttpClient, for the HTTP library the game's API calls use (HTTP.Request).
// Send() runs the request on a task; the game polls isDone from its coroutines. User info in the URL
// (http://user:pass@host/...) goes out as a Basic Authorization header unless the caller set one. When the server cannot
// be reached, isDone turns true with response null and the error in exception.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace HTTP
{
	public class Request
	{
		static readonly HttpClient s_Client = new HttpClient() { Timeout = TimeSpan.FromSeconds(30) };

		public Response response;
		public Exception exception;

		string m_Method;
		Uri m_Uri;
		byte[] m_Bytes;
		volatile bool m_IsDone;
		List<KeyValuePair<string, string>> m_Headers = new List<KeyValuePair<string, string>>();

		public Request(string method, string uri)
		{
			m_Method = method;
			m_Uri = new Uri(uri);
		}

		public Request(string method, string uri, byte[] bytes) : this(method, uri)
		{
			m_Bytes = bytes;
		}

		public bool isDone
		{
			get { return m_IsDone; }
		}

		// Adds a value to a header, keeping values already there.
		public void AddHeader(string name, string value)
		{
			m_Headers.Add(new KeyValuePair<string, string>(name, value));
		}

		// Sets a header, replacing values already there.
		public void SetHeader(string name, string value)
		{
			m_Headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
			AddHeader(name, value);
		}

		public void Send()
		{
			m_IsDone = false;
			response = null;
			exception = null;
			Task.Run(SendAndWait);
		}

		async Task SendAndWait()
		{
			try
			{
				using (HttpRequestMessage message = Build())
				using (HttpResponseMessage answer = await s_Client.SendAsync(message).ConfigureAwait(false))
				{
					byte[] body = await answer.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					response = new Response((int)answer.StatusCode, body);
				}
			}
			catch (Exception e)
			{
				exception = e;
			}
			m_IsDone = true;
		}

		HttpRequestMessage Build()
		{
			// The user info leaves the URL and goes in the Authorization header.
			UriBuilder target = new UriBuilder(m_Uri) { UserName = string.Empty, Password = string.Empty };
			HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(m_Method), target.Uri);
			if (m_Bytes != null)
			{
				message.Content = new ByteArrayContent(m_Bytes);
			}
			bool hasAuthorization = false;
			foreach (KeyValuePair<string, string> header in m_Headers)
			{
				if (string.Equals(header.Key, "Authorization", StringComparison.OrdinalIgnoreCase))
				{
					if (hasAuthorization) continue;
					hasAuthorization = true;
				}
				if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
				{
					message.Content.Headers.Remove(header.Key);
					message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
			}
			if (!hasAuthorization && m_Uri.UserInfo.Length > 0)
			{
				string userInfo = Uri.UnescapeDataString(m_Uri.UserInfo);
				message.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(userInfo)));
			}
			return message;
		}
	}

	public class Response
	{
		public int status;

		byte[] m_Bytes;

		public Response(int status, byte[] bytes)
		{
			this.status = status;
			m_Bytes = bytes;
		}

		public string Text
		{
			get { return Encoding.UTF8.GetString(m_Bytes); }
		}
	}
}
