/*
 * Accumulates elapsed seconds from injected deltas while started, and notifies a callback whenever
 * the whole-second count rises.
 */
using System;

public class Timer
{
    private float mElapsedTime;
    private OnSecChanged mOnSecChanged;
    /// <summary>
    /// False initially, so deltas are ignored until StartTimer.
    /// </summary>
    private bool mRunning;

    public Timer()
    {
    }

    public float elapsedTime
    {
        get { return mElapsedTime; }
        set { mElapsedTime = value; }
    }

    public bool isRunning
    {
        get { return mRunning; }
    }

    public OnSecChanged onSecChanged
    {
        get { return mOnSecChanged; }
        set { mOnSecChanged = value; }
    }

    public void InjectTimeDelta(float dt)
    {
        if (mRunning)
        {
            var oldElapsedTime = mElapsedTime;
            mElapsedTime += dt;
            // Fires at most once per call: 0.9 plus 2.3 gives 3.2, with floors 0 and 3, so one
            // notification.
            if (mOnSecChanged != null && Math.Floor(oldElapsedTime) < Math.Floor(mElapsedTime))
            {
                mOnSecChanged(this);
            }
        }
    }

    public void StartTimer()
    {
        mRunning = true;
    }

    public void StopTimer()
    {
        mRunning = false;
    }

    public void ResetTimer(float initElapsed = 0.0f)
    {
        // Leaves the running state alone and fires no callback.
        mElapsedTime = initElapsed;
    }

    public delegate void OnSecChanged(Timer timer);
}
