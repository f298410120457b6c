using System.Collections;
using UnityEngine;

/// <summary>
/// Runs WWW loads as coroutines: reports progress each frame until the load is done, then hands
/// the finished WWW to the task.
/// </summary>
public class WWWExecutor : MonoBehaviour
{
	public interface Task
	{
		string url { get; }

		void OnProgressChange(float progress);

		void OnTaskComplete(WWW loader);
	}

	private static WWWExecutor sInstance;

	public static WWWExecutor Instance
	{
		get
		{
			if (sInstance == null)
			{
				GameObject executorGO = new GameObject("WWWExecutor");
				executorGO.AddComponent<WWWExecutor>();
			}
			return sInstance;
		}
	}

	private void Awake()
	{
		sInstance = this;
		DontDestroyOnLoad(this);
	}

	public void AddTask(Task task)
	{
		StartCoroutine(Execute(task));
	}

	private IEnumerator Execute(Task task)
	{
		WWW loader = new WWW(task.url);
		while (!loader.isDone)
		{
			task.OnProgressChange(loader.progress);
			yield return null;
		}
		task.OnProgressChange(loader.progress);
		task.OnTaskComplete(loader);
	}
}
