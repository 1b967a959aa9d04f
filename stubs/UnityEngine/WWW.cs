// Stand-in for the Unity engine (WWW over http(s) and file://, WWWForm, Caching, AssetBundle, Ping): a plain host that lets the scripts run.
// A download runs on a task; the first frame that asks whether it is done waits for it, so runs stay repeatable.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		internal List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { m_fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	public sealed class AssetBundle : Object
	{
		internal byte[] m_bytes;
		/// <summary>
		/// This stub always gives null, unlike Unity, whose AssetBundle.Load returns the named
		/// asset stored in the bundle.
		/// </summary>
		public Object Load(string name) { return null; }
		public void Unload(bool unloadAllLoadedObjects) { m_destroyed = true; }
	}

	public sealed class WWW : IDisposable, IAsyncDone
	{
		static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		Task<KeyValuePair<byte[], string>> m_task;
		byte[] m_bytes;
		string m_error;
		bool m_done;
		AssetBundle m_bundle;
		string m_cacheFile;

		public string url { get; private set; }

		public WWW(string url) : this(url, (WWWForm)null) { }
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			m_task = Task.Run(() => Fetch(url, form));
		}
		WWW(string url, string cacheFile)
		{
			this.url = url;
			m_cacheFile = cacheFile;
			if (File.Exists(cacheFile)) m_task = Task.FromResult(new KeyValuePair<byte[], string>(File.ReadAllBytes(cacheFile), null));
			else m_task = Task.Run(() => Fetch(url, null));
		}

		static KeyValuePair<byte[], string> Fetch(string url, WWWForm form)
		{
			try
			{
				if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					string path = Uri.UnescapeDataString(url.Substring(7));
					if (path.StartsWith("/") == false && Path.DirectorySeparatorChar == '/') path = "/" + path;
					if (!File.Exists(path)) return new KeyValuePair<byte[], string>(null, "Couldn't open file " + path);
					return new KeyValuePair<byte[], string>(File.ReadAllBytes(path), null);
				}
				HttpResponseMessage r = form == null ? s_client.GetAsync(url).Result : s_client.PostAsync(url, new FormUrlEncodedContent(form.m_fields)).Result;
				byte[] body = r.Content.ReadAsByteArrayAsync().Result;
				if (!r.IsSuccessStatusCode) return new KeyValuePair<byte[], string>(body, (int)r.StatusCode + " " + r.ReasonPhrase);
				return new KeyValuePair<byte[], string>(body, null);
			}
			catch (Exception e)
			{
				Exception inner = e is AggregateException && e.InnerException != null ? e.InnerException : e;
				return new KeyValuePair<byte[], string>(null, inner.Message);
			}
		}

		void Complete()
		{
			if (m_done) return;
			m_task.Wait();
			m_bytes = m_task.Result.Key ?? new byte[0];
			m_error = m_task.Result.Value;
			m_done = true;
			if (m_error == null && m_cacheFile != null && !File.Exists(m_cacheFile))
			{
				Directory.CreateDirectory(Path.GetDirectoryName(m_cacheFile));
				File.WriteAllBytes(m_cacheFile, m_bytes);
			}
		}

		public bool isDone { get { Complete(); return true; } }
		bool IAsyncDone.IsDone { get { return isDone; } }
		/// <summary>
		/// The value is 0 until some getter has waited for the download and 1 after that, with
		/// nothing in between, unlike Unity, where progress rises while the data arrives.
		/// </summary>
		public float progress { get { return m_done ? 1f : 0f; } }
		public string error { get { Complete(); return m_error; } }
		public byte[] bytes { get { Complete(); return m_bytes; } }
		public string text
		{
			get
			{
				Complete();
				string s = Encoding.UTF8.GetString(m_bytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}
		public AssetBundle assetBundle
		{
			get
			{
				Complete();
				if (m_error != null) return null;
				if (m_bundle == null) m_bundle = new AssetBundle { m_bytes = m_bytes, name = Path.GetFileName(url) };
				return m_bundle;
			}
		}
		public void Dispose() { }

		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url, Caching.FileFor(url, version)); }
	}

	public sealed class Caching
	{
		internal static string FileFor(string url, int version)
		{
			string hash = BitConverter.ToString(SHA1.HashData(Encoding.UTF8.GetBytes(url))).Replace("-", "");
			return Path.Combine(Application.persistentDataPath, "Cache", hash + "_" + version);
		}
		public static bool IsVersionCached(string url, int version) { return File.Exists(FileFor(url, version)); }
	}

	public sealed class Ping
	{
		Task<long> m_task;
		public Ping(string address)
		{
			m_task = Task.Run(() =>
			{
				try
				{
					var reply = new System.Net.NetworkInformation.Ping().Send(address, 1000);
					return reply.Status == System.Net.NetworkInformation.IPStatus.Success ? reply.RoundtripTime : -1L;
				}
				catch (Exception) { return -1L; }
			});
		}
		public bool isDone { get { m_task.Wait(2000); return m_task.IsCompleted && m_task.Result >= 0; } }
	}
}
