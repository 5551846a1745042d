using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs actions queued from worker threads on the main thread, in its Update, in queue order.
/// Instance is read from worker threads, so the scene should hold one: its Awake sets Instance on
/// the main thread. Without one, the first read creates it (safe only on the main thread).
/// </summary>
public class MainThreadHandler : MonoBehaviour
{
    private static MainThreadHandler sInstance;
    private readonly Queue<Action> mActions = new Queue<Action>();

    public static MainThreadHandler Instance
    {
        get
        {
            if (sInstance == null)
            {
                GameObject go = new GameObject("MainThreadHandler");
                go.AddComponent<MainThreadHandler>();
            }
            return sInstance;
        }
    }

    void Awake()
    {
        sInstance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>Thread safe; the action runs in a later Update on the main thread.</summary>
    public void Enqueue(Action action)
    {
        lock (mActions)
        {
            mActions.Enqueue(action);
        }
    }

    void Update()
    {
        while (true)
        {
            Action action;
            lock (mActions)
            {
                if (mActions.Count == 0)
                {
                    return;
                }
                action = mActions.Dequeue();
            }
            action();
        }
    }
}
