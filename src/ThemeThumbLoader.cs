/*
 * Fetches and serves thumbnail textures for store beans. LoadThumbs downloads each network bean's
 * preview into a cache file named from a hash of its URL, and on success notifies observers with
 * the bean id. GetThumbTexture resolves a thumbnail from the bean's asset bundle when one is
 * present, or else loads the cached file asynchronously. The callback's second argument tells
 * whether the caller owns the texture and must destroy it. CheckIfThumbHasLoad follows the same
 * lookup order to report whether a thumbnail is available.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ThemeThumbLoader : Observable
{
	/// <summary>
	/// These are paths inside a theme bundle, without extension; .png is tried before .jpg.
	/// </summary>
	public const string FILE_PATH_THEME_THUMB = "Thumb/thumb";
	public const string FILE_PATH_BACKDROP_THUMB = "Backdrop/Thumb/desk";
	public const string FILE_PATH_CARD_FACE_THUMB = "CardFace/Thumb/thumb";
	public const string FILE_PATH_CARD_BACK_THUMB = "CardBack/Thumb/thumb";

	private static ThemeThumbLoader mInstance;

	/// <summary>
	/// A plain lazily created singleton, not a MonoBehaviour.
	/// </summary>
	public static ThemeThumbLoader instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = new ThemeThumbLoader();
			}
			return mInstance;
		}
	}

	private ThemeThumbLoader()
	{
	}

	/// <summary>
	/// The file name is the MD5 of the URL, so it is the same in every process.
	/// </summary>
	public static string GetCacheFullPath(string url)
	{
		// MD5 yields 16 bytes, so the file name is 32 uppercase hex characters. Downloads save
		// under this path and lookups read from it, so both must hash the same thumbUrl.
		string hashString = Convert.ToHexString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(url)));
		return Path.Combine(Application.temporaryCachePath, hashString);
	}

	public void LoadThumb(ThemeBean bean)
	{
		//内置的暂时不需要去获取Thumb
		if (bean.bundleType == ThemeBean.BUNDLE_TYPE_NET)
		{
			// Download returns without starting when the cache file already exists, so repeated
			// calls don't fetch it again.
			new DownloadThumbTask(bean).Download(OnTaskComplete);
		}
	}

	public void LoadThumbs(List<ThemeBean> beans)
	{
		foreach (ThemeBean bean in beans)
		{
			LoadThumb(bean);
		}
	}

    public void OnTaskComplete(ThemeBean bean)
    {
        // Reached only after a 200 response.
        NotifyObservers(bean.id);
    }

    public void GetThumbTexture(ThemeBean bean, ThemeConfigType configType, Action<Texture2D, bool> callback)
	{
		string thumbPath = GetThumbFilePath(configType);
		//内置的皮肤
		if (bean.bundleType == ThemeBean.BUNDLE_TYPE_APK)
		{
			// For built-in beans the thumbnail comes from the bundled asset bundle. If neither the
			// .png nor the .jpg exists, the callback still fires, with null.
			string innerPath = ThemePathUtils.GetAssetParentPath(bean.id + string.Empty);
			AssetBundle bundle = AssetBundleUtils.LoadFromLocalFile(ThemePathUtils.GetBundlePath(bean.id + string.Empty));
			string fullPath = System.IO.Path.Combine(innerPath, thumbPath + ".png");
			Texture2D tex = bundle.LoadAsset<Texture2D>(fullPath);
			if (tex == null)
			{
				fullPath = System.IO.Path.Combine(innerPath, thumbPath + ".jpg");
				tex = bundle.LoadAsset<Texture2D>(fullPath);
			}
			// 内置的资源bundle不能unload
			callback(tex, false);
		}
		else
		{
			// For network beans, a downloaded bundle takes priority over the cached preview file.
			// If neither exists, the callback is never invoked.
			string cachePath = GetCacheFullPath(bean.thumbUrl);
			string bundlePath = ThemePathUtils.GetBundlePath(bean.id + string.Empty);
			if (File.Exists(bundlePath))
			{
				string innerPath = ThemePathUtils.GetAssetParentPath(bean.id + string.Empty);
				AssetBundle bundle = AssetBundleUtils.LoadFromLocalFile(bundlePath);
				Texture2D tex = bundle.LoadAsset<Texture2D>(Path.Combine(innerPath, thumbPath + ".png"));
				if (tex == null)
				{
					tex = bundle.LoadAsset<Texture2D>(Path.Combine(innerPath, thumbPath + ".jpg"));
				}
				// Textures loaded from a bundle belong to the bundle, so false tells the caller
				// not to destroy them.
				callback(tex, false);
			}
			else if (File.Exists(cachePath))
			{
				// Asynchronous: the callback later receives the loaded texture with true, which
				// hands ownership to the caller.
				new LoadTextureTask(cachePath, callback).Load();
			}
		}
	}

	/// <summary>
	/// Mirrors GetThumbTexture's branches, so true means that call will find a source, though a
	/// bundle could still lack the thumbnail asset.
	/// </summary>
	public bool CheckIfThumbHasLoad(ThemeBean bean)
	{
		if (bean.bundleType == ThemeBean.BUNDLE_TYPE_APK)
		{
			return true;
		}
		string cachePath = GetCacheFullPath(bean.thumbUrl);
		string bundlePath = ThemePathUtils.GetBundlePath(bean.id + string.Empty);
		if (File.Exists(bundlePath))
		{
			return true;
		}
		if (File.Exists(cachePath))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Maps a category to its in-bundle thumbnail path; unlisted types get an empty path.
	/// </summary>
	private string GetThumbFilePath(ThemeConfigType type)
	{
		string thumbPath;
		switch (type)
		{
			case ThemeConfigType.Backdrop:
				thumbPath = FILE_PATH_BACKDROP_THUMB;
				break;
			case ThemeConfigType.MainTheme:
				thumbPath = FILE_PATH_THEME_THUMB;
				break;
			case ThemeConfigType.CardBack:
				thumbPath = FILE_PATH_CARD_BACK_THUMB;
				break;
			case ThemeConfigType.CardFace:
				thumbPath = FILE_PATH_CARD_FACE_THUMB;
				break;
			default:
				thumbPath = string.Empty;
				break;
		}
		return thumbPath;
	}

	private class DownloadThumbTask : DownloadTask
	{
		private ThemeBean bean;

		private Action<ThemeBean> doneAction;

		/// <summary>
		/// Saves to the same hashed cache path that GetThumbTexture reads. Completion is routed
		/// through taskCompleteAction to OnDownLoadComplete.
		/// </summary>
		public DownloadThumbTask(ThemeBean bean)
			: base(bean.thumbUrl, GetCacheFullPath(bean.thumbUrl), null, null)
		{
			this.bean = bean;
			taskCompleteAction = OnDownLoadComplete;
		}

		public void Download(Action<ThemeBean> doneAction)
		{
			this.doneAction = doneAction;
			// mSavePath comes from the base task. If the file already exists, nothing is started
			// and doneAction never fires.
			if (!File.Exists(mSavePath))
			{
				Start();
			}
		}

		public void OnDownLoadComplete(int responseCode, string error)
		{
			string action = string.Empty;
			// Picks the stat action by the bean's category.
			switch (bean.type)
			{
				case ThemeConfigType.Backdrop:
					{
						action = StatCode.INNER_STORE_BACKDROP_GET_THUMB;
					}
					break;

				case ThemeConfigType.CardBack:
					{
						action = StatCode.INNER_STORE_CARDBACK_GET_THUMB;
					}
					break;

				case ThemeConfigType.CardFace:
					{
						action = StatCode.INNER_STORE_CARDFACE_GET_THUMB;
					}
					break;

				case ThemeConfigType.MainTheme:
					{
						action = StatCode.INNER_STORE_THEME_GET_THUMB;
					}
					break;

				default:
					break;
			}
			// On success it notifies first and then uploads a stat with flag 1. On failure it
			// uploads the response code with flag 0 and skips doneAction.
			if (responseCode == 200)
			{
				if (doneAction != null)
				{
					doneAction(bean);
				}
				AppUtils.Upload101(action, string.Empty, bean.id + string.Empty, 1, true);
			}
			else
			{
				AppUtils.Upload101(action, responseCode + string.Empty, bean.id + string.Empty, 0, true);
			}
		}
	}

	private class LoadTextureTask : WWWExecutor.Task
	{
		private string mFilePath;

		private Action<Texture2D, bool> mCallback;

		/// <summary>
		/// The file URL of the cached image.
		/// </summary>
		public string url
		{
			get
			{
				return "file://" + mFilePath;
			}
		}

		public LoadTextureTask(string filePath, Action<Texture2D, bool> callback = null)
		{
			mFilePath = filePath;
			mCallback = callback;
		}

		public void Load()
		{
			// Queued on the shared WWWExecutor; the result arrives in OnTaskComplete.
			WWWExecutor.Instance.AddTask(this);
		}

		public void OnProgressChange(float progress)
		{
		}

		public void OnTaskComplete(WWW loader)
		{
			if (mCallback != null)
			{
				mCallback(loader.texture, true);
			}
		}
	}
}
