using System;
using System.Collections.Generic;

/// <summary>
/// Keeps a list of observers without duplicates and calls each one's OnUpdate with itself as the
/// source.
/// </summary>
public class Observable
{
    private List<Observer> observers;

    /// <summary>
    /// Constructs an Observable with zero Observers.
    /// </summary>
    public Observable()
    {
        observers = new List<Observer>();
    }

    /// <summary>
    /// Adds an observer to this object.
    /// </summary>
    /// <param name="o">Observer to add</param>
    public void AddObserver(Observer o)
    {
        if (o == null)
        {
            throw new NullReferenceException();
        }

        // Adding an observer twice has no effect, so each one is notified once per call.
        if (!observers.Contains(o))
        {
            observers.Add(o);
        }
    }

    /// <summary>
    /// Deletes an observer from this object.
    /// </summary>
    /// <param name="o">Observer to delete</param>
    public void DeleteObserver(Observer o)
    {
        observers.Remove(o);
    }

    /// <summary>
    /// Notifies all Observers of a change in this object's state.
    /// </summary>
    /// <param name="arg">Optional message to pass</param>
    public void NotifyObservers(object arg)
    {
        // Observers must not be added or deleted from inside OnUpdate; changing the list during
        // this foreach throws.
        foreach (Observer observer in observers)
        {
            observer.OnUpdate(this, arg);
        }
    }

    public void NotifyObservers()
    {
        NotifyObservers(null);
    }

    public int GetObserversCount()
    {
        return observers.Count;
    }
}
