/*
 * Fetches URLs one after another through WWW, retrying failures and reporting progress to
 * callbacks. Download adds a request to a queue shared by every instance and returns a delegate
 * for polling that request's progress. Update takes at most one request per frame and starts a
 * coroutine for it. The coroutine retries a failed fetch, calls the finished or error callback
 * with the WWW object, then disposes it. A list of started URLs lets callers ask whether a file is
 * in flight and turns away repeat requests while it is.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GMADownloader : MonoBehaviour
{

	private static GMADownloader instance;

	public delegate float ProgressProvider();
	/// <summary>
	/// Wraps the static queue, so every instance enqueues into and dequeues from the same
	/// underlying collection; the synchronized wrapper locks each Enqueue and Dequeue.
	/// </summary>
	private Queue downloadingQueue = Queue.Synchronized(queue);
	private class DownloadParams
	{
		public string url;
		public System.Action<System.Object> onDownloadFinished;
		public System.Action<System.Object> onDownloadError;
		private float currentProgress;
		/// <summary>
		/// Starts one step below zero so the first report, even at 0, passes the threshold and is
		/// logged.
		/// </summary>
		private float progress = -0.1f;

		public	DownloadParams(string url,System.Action<System.Object> onDownloadFinished,System.Action<System.Object> onDownloadError = null)
		{
			this.url = url;
			this.onDownloadFinished = onDownloadFinished;
			this.onDownloadError = onDownloadError;
		}

		/// <summary>
		/// Logs only when p reaches the next tenth above the last logged value or drops below it.
		/// The stored value is rounded down to a tenth: p = 0.37 logs and stores 0.3, so nothing
		/// more is logged until p reaches 0.4.
		/// </summary>
		public void SetProgress(float p)
		{
			currentProgress = p;
			if (p >= progress + 0.1f || p < progress)
			{
				GMALogger.Log("[Downloader " + GetHashCode() + "] download progress " + 100f*p + "%");
				progress = (int) (p*10f)/10f;
			}
		}
		public float GetProgress()
		{
			return currentProgress;
		}
	}

    /// <summary>
    /// A URL enters this list only when Update dequeues it, so a queued but unstarted URL is not
    /// counted here.
    /// </summary>
    List<string> downloadingFiles = new List<string>();

	void Awake()
	{
		if (instance != null && instance != this)
		{
			// Removes only this component, leaving its GameObject in place, so the first
			// registered downloader stays the singleton.
			Destroy(this);
		}
		else
		{
			instance = this;
		}
	}

	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Several queued downloads start on consecutive frames and then run side by side.
		if (downloadingQueue.Count > 0)
		{
			DownloadParams prms = (DownloadParams) downloadingQueue.Dequeue();
            downloadingFiles.Add(prms.url);
			StartCoroutine(DownloadCoroutine(prms));
		}

	}

    IEnumerator DownloadCoroutine(DownloadParams prms)
    {
		if (prms == null)
		{
			yield break;
		}
        string url = prms.url;
        System.Action<System.Object> onDownloadFinished = prms.onDownloadFinished;
        System.Action<System.Object> onDownloadError = prms.onDownloadError;

        url = url.Trim ();
        GMALogger.Log("[Downloader.DownloadCoroutine] Download file : " + url);
        WWW www = new WWW(url);
        float progress = 0;
        while(!www.isDone)
        {
            yield return null;
            // Reports only changes above one percent, or a drop.
            if (www.progress > progress + 0.01f || www.progress < progress)
            {
                progress = www.progress;
                prms.SetProgress(progress);
            }
        }
        int trynum = 0;
        while(trynum < 3 && !string.IsNullOrEmpty(www.error))
        {
            trynum++;
            GMALogger.Log("[Downloader.DownloadCoroutine] " + trynum + " error: " + www.error);
            www.Dispose();
            www = null;
            yield return new WaitForSeconds(1f);
            www = new WWW(url);
            progress = 0;
            while(!www.isDone)
            {
                yield return null;
                if (www.progress > progress + 0.01f || www.progress < progress)
                {
                    progress = www.progress;
                    prms.SetProgress(progress);
                }
            }

        }

        if(string.IsNullOrEmpty(www.error))
        {
            GMALogger.Log("[Downloader.DownloadCoroutine] Download finished " + url);
            if (onDownloadFinished != null)
            {
                // Callbacks get the WWW itself and must read its data before it is disposed below.
                onDownloadFinished(www);
            }
        }
        else
        {
            GMALogger.Log("[Downloader.DownloadCoroutine] Last error: " + www.error);
            if (onDownloadError != null)
            {
                onDownloadError(www);
            }
        }
        if (downloadingFiles.Contains(prms.url))
        {
            downloadingFiles.Remove(prms.url);
        }
        // A callback may already have disposed the WWW; any exception from disposing again is
        // swallowed.
        try
        {
            www.Dispose();
        }
        catch
        {

        }
        www = null;
        Resources.UnloadUnusedAssets();

    }

    public bool FileIsDownloading(string name)
    {
        return downloadingFiles.Contains(name);
    }

	public static GMADownloader Instance()
	{
		if (instance == null)
		{
			instance = FindObjectOfType<GMADownloader>();
		}
		if (instance == null)
		{
			GameObject go = new GameObject("Downloader");
			instance = go.AddComponent<GMADownloader>();
		}
		return instance;
	}

	private static Queue queue = new Queue();
	public ProgressProvider Download(string url,System.Action<System.Object> onDownloadFinished,System.Action<System.Object> onDownloadError = null)
	{
		// Returns null instead of a progress delegate for a URL already started, and registers
		// none of the given callbacks.
		if (downloadingFiles.Contains(url))
			return null;
		
		DownloadParams prms = new DownloadParams(url,onDownloadFinished,onDownloadError);

		downloadingQueue.Enqueue(prms);
		// The delegate reads this request's live progress, which stays 0 until the coroutine's
		// first report.
		return new ProgressProvider(prms.GetProgress);
	}
}
