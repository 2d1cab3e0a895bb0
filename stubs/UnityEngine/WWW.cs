// Engine stand-in: WWW requests (HTTP GET/POST and file:// reads, completing in the background, read on the main thread)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		static readonly List<Task> inFlight = new List<Task>();

		readonly Task task;
		volatile bool done;
		byte[] data = new byte[0];
		string err;
		readonly Dictionary<string, string> received = new Dictionary<string, string>();

		public string url { get; private set; }

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			task = Task.Run(() => Fetch(postData, headers));
			lock (inFlight) { inFlight.RemoveAll(t => t.IsCompleted); inFlight.Add(task); }
		}

		async Task Fetch(byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				var uri = new Uri(url);
				if (uri.IsFile) { data = File.ReadAllBytes(uri.LocalPath); return; }
				var req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri);
				if (postData != null) req.Content = new ByteArrayContent(postData);
				var all = new Dictionary<string, string>();
				if (postData != null) all["Content-Type"] = "application/x-www-form-urlencoded";
				if (headers != null) foreach (var h in headers) all[h.Key] = h.Value;
				foreach (var h in all)
					if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
					{
						req.Content.Headers.Remove(h.Key);
						req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				using (var resp = await client.SendAsync(req))
				{
					data = await resp.Content.ReadAsByteArrayAsync();
					received["STATUS"] = "HTTP/" + resp.Version + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
					foreach (var h in resp.Headers.Concat(resp.Content.Headers)) received[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
			}
			catch (Exception e) { err = e.InnerException != null ? e.InnerException.Message : e.Message; }
			finally { done = true; }
		}

		public bool isDone { get { return done; } }
		/// <summary>
		/// Progress is only ever 0 or 1 in this stub, while Unity's WWW reports fractional download
		/// progress.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }
		public string error { get { return done ? err : null; } }
		public byte[] bytes { get { return done && data != null ? data : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public Texture2D texture
		{
			get
			{
				var t = new Texture2D(2, 2);
				t.LoadImage(bytes);
				return t;
			}
		}
		public override bool keepWaiting { get { return !done; } }
		/// <summary>
		/// Dispose does nothing in this stub, whereas Unity's WWW aborts an unfinished request and
		/// releases it.
		/// </summary>
		public void Dispose() { }


		internal static bool WaitAll(int timeoutMs)
		{
			Task[] tasks;
			lock (inFlight) tasks = inFlight.ToArray();
			return Task.WaitAll(tasks, timeoutMs);
		}
	}
}
