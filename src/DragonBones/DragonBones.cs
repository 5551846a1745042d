using UnityEngine;


namespace DragonBones
{
    internal enum TweenType
    {
        None = 0,
        Once = 1,
        Always = 2
    }

    /// <summary>
    /// Chooses which running animations fade out when a new one starts.
    /// </summary>
    public enum AnimationFadeOutMode
    {
        None = 0,
        /// <summary>
        /// 同层同名
        /// </summary>
        SameLayer = 1,
        /// <summary>
        /// 同组同名
        /// </summary>
        SameGroup = 2,
        /// <summary>
        /// 同层同组同名
        /// </summary>
        SameLayerAndGroup = 3,
        All = 4
    }

    /// <summary>
    /// Bit flags, so a point outside a corner combines two codes, e.g. Left|Top is 5.
    /// </summary>
    internal enum OutCode
    {
        InSide = 0,
        Left = 1,
        Right = 2,
        Top = 4,
        Bottom = 8
    }

    /// <summary>
    /// @language zh_CN
    /// 渲染渐变顺序相对于龙骨控制的渐变顺序的方向调整方式
    /// </summary>
    public enum SortingMode
    {
        /// <summary>
        /// @language zh_CN
        /// 保持方向，此模式会对渲染顺序和渐变顺序进行调整
        /// </summary>
        SortByZ,
        /// <summary>
        /// 反向调整，此模式仅调整渲染顺序（在某些情况下会比默认模式具有更多的灵活性）
        /// </summary>
        SortByOrder
    }
}
