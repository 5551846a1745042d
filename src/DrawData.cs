/*
 * Carries a read-only draw count, with ToString formatting that count for logging.
 */
using UnityEngine;

public class DrawData
{
    int mDrawCount;

    public DrawData(int drawCount)
    {
        this.mDrawCount = drawCount;
    }

    public int drawCount
    {
        get { return this.mDrawCount; }
    }

    public override string ToString()
    {
        return string.Format("[Draw Cards: drawCount = {0}]", drawCount);
    }
}
