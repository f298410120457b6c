using System;
using System.IO;
using System.Net.Http;
using System.Threading;

/// <summary>
/// Downloads a file:// or http(s):// URL off the main thread and saves it to mSavePath. Back on the
/// main thread (through MainThreadHandler) it calls taskCompleteAction(responseCode, error):
/// 200 and null on success; else the HTTP status (404 for a missing file, 0 for a network failure)
/// and the error text, with nothing written.
/// </summary>
public class DownloadTask
{
	private static readonly HttpClient sHttpClient = new HttpClient();

	protected string mUrl;
	protected string mSavePath;
	protected Action<float> mProgressAction;

	public Action<int, string> taskCompleteAction;

	public DownloadTask(string url, string savePath, Action<float> progressAction, Action<int, string> completeAction)
	{
		mUrl = url;
		mSavePath = savePath;
		mProgressAction = progressAction;
		taskCompleteAction = completeAction;
	}

	public void Start()
	{
		MainThreadHandler handler = MainThreadHandler.Instance;
		ThreadPool.QueueUserWorkItem(delegate
		{
			int responseCode;
			string error = null;
			try
			{
				byte[] data = null;
				responseCode = Fetch(out data, out error);
				if (responseCode == 200)
				{
					Directory.CreateDirectory(Path.GetDirectoryName(mSavePath));
					File.WriteAllBytes(mSavePath, data);
				}
			}
			catch (Exception e)
			{
				responseCode = 0;
				error = e.Message;
			}
			handler.Enqueue(() => OnComplete(responseCode, error));
		});
	}

	private int Fetch(out byte[] data, out string error)
	{
		data = null;
		error = null;
		Uri uri = new Uri(mUrl);
		if (uri.IsFile)
		{
			if (!File.Exists(uri.LocalPath))
			{
				error = "File not found: " + uri.LocalPath;
				return 404;
			}
			data = File.ReadAllBytes(uri.LocalPath);
			return 200;
		}
		using (HttpResponseMessage response = sHttpClient.GetAsync(uri).GetAwaiter().GetResult())
		{
			int code = (int)response.StatusCode;
			if (code != 200)
			{
				error = code + " " + response.ReasonPhrase;
				return code;
			}
			data = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
			return 200;
		}
	}

	private void OnComplete(int responseCode, string error)
	{
		if (responseCode == 200 && mProgressAction != null)
		{
			mProgressAction(1f);
		}
		if (taskCompleteAction != null)
		{
			taskCompleteAction(responseCode, error);
		}
	}
}
