using UnityEngine;

public class Operation {
    /// <summary>
    /// What data holds depends on the type; only the constructor fixes it as an object.
    /// </summary>
    public enum Type { CONCAT, CONCAT_REVEAL, DRAW };
    
    private Type mType;
    private object mData;

    public Operation(Type type, object data) {
        this.mType = type;
        this.mData = data;
    }

    public Type type {
        get { return this.mType; }
    }

    public object data {
        get { return this.mData; }
    }

    public override string ToString()
    {
        return string.Format("[Operation: type={0}, data={1}]", type, data);
    }
}
