/*
 * Event kinds with Frame at ten, plus a generic typed-listener delegate.
 */
using UnityEngine;


namespace DragonBones
{
    public enum EventType
    {
        None = -1,

        Frame = 10,
        Sound
    }

    public delegate void ListenerDelegate<T>(string type, T eventObject);
}
