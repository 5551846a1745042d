using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Reflection;
using UnityEngine;

/// Boots the game as the start does, in a fresh data folder, with the project's static state as at
/// process start (each test is a new run of the program).
public static class Play
{
    public static string data;

    /// restart keeps the data folder of the run before.
    public static void Boot(float seconds = 3f, bool restart = false)
    {
        // The old run's objects go first: their OnDestroy still talks to the old statics.
        EngineLoop.Reset();
        ResetStatics(typeof(Game).Assembly, Assembly.Load("AndroidHost"));
        if (!restart)
        {
            data = Path.Combine(Path.GetTempPath(), "solitaire-tests", Guid.NewGuid().ToString("N"));
        }
        Start.Boot(data);
        EngineLoop.Run(seconds);
    }

    static Dictionary<FieldInfo, object> sInitial;

    /// Puts every static field back to its value at process start (collections copied), as a new run
    /// of the program would have it.
    static void ResetStatics(params Assembly[] assemblies)
    {
        if (sInitial == null)
        {
            sInitial = new Dictionary<FieldInfo, object>();
            foreach (Assembly assembly in assemblies)
            {
                foreach (Type type in assembly.GetTypes())
                {
                    if (type.IsGenericTypeDefinition)
                    {
                        continue;
                    }
                    RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!field.IsLiteral)
                        {
                            sInitial[field] = Copy(field.GetValue(null));
                        }
                    }
                }
            }
        }
        foreach (KeyValuePair<FieldInfo, object> initial in sInitial)
        {
            if (!initial.Key.IsInitOnly)
            {
                initial.Key.SetValue(null, Copy(initial.Value));
            }
            else if (initial.Value is Array array)
            {
                Array.Copy(array, (Array)initial.Key.GetValue(null), array.Length);
            }
            else if (initial.Value is IList list)
            {
                IList now = (IList)initial.Key.GetValue(null);
                now.Clear();
                foreach (object item in list)
                {
                    now.Add(item);
                }
            }
            else if (initial.Value is IDictionary dictionary)
            {
                IDictionary now = (IDictionary)initial.Key.GetValue(null);
                now.Clear();
                foreach (DictionaryEntry entry in dictionary)
                {
                    now.Add(entry.Key, entry.Value);
                }
            }
        }
    }

    static object Copy(object value)
    {
        if (value is Array array)
        {
            return array.Clone();
        }
        if ((value is IList || value is IDictionary) && value.GetType().GetConstructor(Type.EmptyTypes) != null)
        {
            object copy = Activator.CreateInstance(value.GetType());
            if (value is IList list)
            {
                foreach (object item in list)
                {
                    ((IList)copy).Add(item);
                }
            }
            else
            {
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    ((IDictionary)copy).Add(entry.Key, entry.Value);
                }
            }
            return copy;
        }
        return value;
    }

    public static GameObject Find(string path)
    {
        return Start.Find(path);
    }

    /// Taps the object at path and lets the frames that follow run.
    public static void Click(string path, float seconds = 0.25f)
    {
        if (!Start.Click(path))
        {
            throw new InvalidOperationException("no active object at " + path);
        }
        EngineLoop.Run(seconds);
    }

    public static void Drag(string from, string to, float seconds = 1f)
    {
        if (!Start.Drag(from, to))
        {
            throw new InvalidOperationException("no active object at " + from + " or " + to);
        }
        EngineLoop.Run(seconds);
    }

    public static void Wait(float seconds)
    {
        EngineLoop.Run(seconds);
    }

    /// Runs frames until the condition holds, giving the host's network answers real time to arrive.
    public static bool WaitFor(Func<bool> condition, float realSeconds = 5f)
    {
        DateTime end = DateTime.Now.AddSeconds(realSeconds);
        while (!condition() && DateTime.Now < end)
        {
            EngineLoop.Step();
            Thread.Sleep(5);
        }
        return condition();
    }

    public static string Look(string path = null)
    {
        return Start.Look(path);
    }
}
