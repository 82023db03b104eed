// Stand-in for the Unity engine (not rebuilt): WWW requests over HttpClient (http_proxy is honoured), waits, and a sign-in stand-in.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {

	/// <summary>
	/// Imitates Unity's WWW, forms, waits and sign-in; a WWW runs its request on a background task,
	/// and reading bytes, text or size blocks until that task ends.
	/// </summary>
	public class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds (float seconds) {
			this.seconds = seconds;
		}
	}

	public class WWWForm {
		internal string field, fileName, mimeType;
		internal byte[] data;

		/// <summary>
		/// Each call replaces the single stored field, unlike Unity, whose form keeps every field
		/// added.
		/// </summary>
		public void AddBinaryData (string fieldName, byte[] contents, string fileName, string mimeType) {
			field = fieldName;
			data = contents;
			this.fileName = fileName;
			this.mimeType = mimeType;
		}
	}

	public class WWW {
		byte[] data = new byte[0];
		Task task;
		public string error { get; private set; }

		public WWW (string url, WWWForm form = null) {
			if (url.StartsWith ("file://")) {
				try {
					data = File.ReadAllBytes (url.Substring (7));
				} catch (Exception e) {
					error = e.Message;
				}
				return;
			}
			task = Task.Run (() => Request (url, form));
		}

		async Task Request (string url, WWWForm form) {
			string proxy = Environment.GetEnvironmentVariable ("http_proxy");
			HttpClientHandler handler = new HttpClientHandler { UseProxy = !string.IsNullOrEmpty (proxy), Proxy = string.IsNullOrEmpty (proxy) ? null : new WebProxy (proxy) };
			try {
				using (HttpClient client = new HttpClient (handler) { Timeout = TimeSpan.FromSeconds (10) }) {
					HttpResponseMessage response;
					if (form == null) {
						response = await client.GetAsync (url);
					} else {
						string boundary = "----" + Guid.NewGuid ().ToString ("N");
						MemoryStream body = new MemoryStream ();
						byte[] head = Encoding.UTF8.GetBytes ("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + form.field + "\"; filename=\"" + form.fileName + "\"\r\nContent-Type: " + form.mimeType + "\r\n\r\n");
						byte[] tail = Encoding.UTF8.GetBytes ("\r\n--" + boundary + "--\r\n");
						body.Write (head, 0, head.Length);
						body.Write (form.data, 0, form.data.Length);
						body.Write (tail, 0, tail.Length);
						ByteArrayContent content = new ByteArrayContent (body.ToArray ());
						content.Headers.TryAddWithoutValidation ("Content-Type", "multipart/form-data; boundary=" + boundary);
						response = await client.PostAsync (url, content);
					}
					if (response.IsSuccessStatusCode) {
						data = await response.Content.ReadAsByteArrayAsync ();
					} else {
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			} catch (Exception e) {
				error = e.Message;
			}
		}

		public bool isDone { get { return task == null || task.IsCompleted; } }

		internal void Wait () {
			if (task != null) {
				task.Wait ();
			}
		}

		public byte[] bytes { get { Wait (); return data; } }
		public string text { get { return Encoding.UTF8.GetString (bytes); } }
		public int size { get { return bytes.Length; } }
	}

	public static class Social {
		public static SocialPlatforms.LocalUser localUser = new SocialPlatforms.LocalUser ();
	}
}

namespace UnityEngine.SocialPlatforms {

	/// <summary>Sign-in stand-in: Authenticate signs in this machine's user.</summary>
	public class LocalUser {
		public bool authenticated { get; private set; }
		public string id { get; private set; }
		public string userName { get; private set; }

		/// <summary>
		/// Always succeeds at once with this machine's user name, unlike Unity, where the
		/// platform's social service decides the result.
		/// </summary>
		public void Authenticate (Action<bool> callback) {
			authenticated = true;
			id = userName = Environment.UserName;
			callback (true);
		}
	}
}
