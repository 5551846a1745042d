/*
 * A lazily created singleton that survives scene loads and runs each WWW request as a coroutine.
 * It keeps every running request in taskDic so Update can report progress each frame until the
 * request finishes. When a request finishes, OnTaskComplete gets the WWW and the entry is removed.
 * CancelTask disposes of a running request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/**
 *  执行www任务 在WWW完成时候执行回调
 */
public class WWWExecutor : MonoBehaviour  {
    public interface Task  
    {
        string url { get; }
        void OnProgressChange(float progress);
        void OnTaskComplete(WWW www);
    }



    private static WWWExecutor _instance;
    Dictionary<Task, WWW> taskDic = new Dictionary<Task, WWW>();
    
    public static WWWExecutor Instance
    {
        get
        {
            // AddComponent runs Awake straight away, and Awake assigns _instance before the getter
            // returns it.
            if (_instance ==null )
            {
                GameObject go = new GameObject("WWWDownloader");
                go.AddComponent<WWWExecutor>();
            }
            return _instance;
        }
    }


    void Awake()
    {
        _instance = this;
        DontDestroyOnLoad(this);
    }
    
    // Update is called once per frame
    void Update()
    {
        if (taskDic.Count > 0 )
        {
            foreach (var item in taskDic)
            {
                WWW www = item.Value;
                Task task = item.Key;
                if (!www.isDone)
                {
                    task.OnProgressChange(www.progress);
                }

            }
          
        }

    }


    public void AddTask(Task task)
    {
        StartCoroutine(TaskCoroutine(task));
    }

    /// <summary>
    /// Tasks that are not running are ignored.
    /// </summary>
    public void CancelTask(Task task)
    {
        if (taskDic.ContainsKey(task))
        {
            WWW www = taskDic[task];
            www.Dispose();
            taskDic.Remove(task);
        }
 
    }



    IEnumerator TaskCoroutine(Task task)
    {
        WWW www = new WWW(task.url);
        taskDic.Add(task, www);
        // Waits until the request finishes, then calls OnTaskComplete only if isDone is set.
        yield return www;
        Debug.Log("www.isDone = " + www.isDone + " bytes length= " + www.bytes.Length + " error = " + www.error);
        if (www.isDone)
        {
            task.OnTaskComplete(www);
        }
        taskDic.Remove(task);
    }

}
