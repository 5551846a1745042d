/*
 * Wraps one download as a WWWExecutor.Task. Start hands the task to WWWExecutor.Instance.
 * OnProgressChange passes progress on to the optional progress callback. OnTaskComplete writes the
 * body to savePath only on a 200 status, then always reports the status code and the loader error.
 * Equality and hashing use only the URL, and the duplicate check in Start relies on that.
 */
using UnityEngine;
using System.Collections.Generic;

public class DownloadTask : WWWExecutor.Task
{
    /// <summary>
    /// Both callbacks are optional; a null one is skipped when its event fires.
    /// </summary>
    public DownloadTask(string url, string savePath, System.Action<float> progressAction = null, System.Action<int, string> taskCompleteAction = null)
    {
        mUrl = url;
        mSavePath = savePath;
        this.progressAction = progressAction;
        this.taskCompleteAction = taskCompleteAction;
    }

    public string url
    {
        get
        {
            return mUrl;
        }
    }

    public void OnProgressChange(float progress)
    {
        if (progressAction != null)
        {
            progressAction(progress);
        }
    }

    public void OnTaskComplete(WWW loader)
    {
        // The code is -1 when no status header arrived, so a failed request skips the save but
        // still reaches the completion callback.
        int code = WWWUtils.GetResponseCode(loader);
        if (code == WWWUtils.RESPONSE_CODE_SUCCESS)
        {
            var bytes = loader.bytes;
            if (string.IsNullOrEmpty(mSavePath))
            {
                Debug.Log(loader.url + "\nError: savePath is empty");
            }
            else if (bytes.Length == 0)
            {
                Debug.Log(loader.url + "\nError: bytes length = 0");
            }
            else
            {
                // Missing parent folders are created first, since File.WriteAllBytes does not
                // create them and would throw.
                string parentPath = System.IO.Path.GetDirectoryName(mSavePath);
                if (!System.IO.Directory.Exists(parentPath))
                {
                    System.IO.Directory.CreateDirectory(parentPath);
                }
                System.IO.File.WriteAllBytes(mSavePath, bytes);
            }
        }
        existUrls.Remove(this);
        // Runs for every outcome, so callers must check the code: 200 means the file was saved
        // unless an empty savePath or empty body was logged.
        if (taskCompleteAction != null)
        {
            taskCompleteAction(code, loader.error);
        }
    }

    public bool Start()
    {
        // Contains uses Equals, so any listed task with the same URL blocks this one and Start
        // returns false without queuing it. A task is listed from Start until it completes.
        if(existUrls.Contains(this))
        {
            Debug.Log("DownloadTask is faile : url = " + mUrl + " is exist");
            return false;
        }
        existUrls.Add(this);
        Debug.Log("DownloadTask is start : url = " + mUrl + " \nsavePath = " + mSavePath);
        WWWExecutor.Instance.AddTask(this);
        return true;
    }

    public override bool Equals(object obj)
    {
        if(obj is WWWExecutor.Task)
        {
            var task = (WWWExecutor.Task) obj;
            // Two tasks count as equal when their URL hash codes match.
            return this.GetHashCode() == task.GetHashCode();
        }
        return false;
    }

    public override int GetHashCode()
    {
        return url.GetHashCode();
    }

    protected string mUrl;
    protected string mSavePath;

    protected System.Action<float> progressAction;
    protected System.Action<int, string> taskCompleteAction;

    private static List<DownloadTask> existUrls = new List<DownloadTask>();
}
