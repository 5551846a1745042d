/*
 * Holds an array of string name/value pairs that can be edited in the inspector. Subclasses read
 * it through the protected field, and the class adds no behaviour of its own.
 */
using UnityEngine;

/// <summary>
/// A generic data keeper that stores what we declare in inspector in runtime.
/// </summary>
public class GenericCallback : MonoBehaviour
{
    [System.Serializable]
    public class Param
    {
        public string name;
        public string value;
    }

    [SerializeField]
    protected Param[] parameters;
}
