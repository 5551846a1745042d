/// <summary>
/// Where a theme bundle comes from (the first digit of a theme id, see ThemeParser.GetBundleType).
/// </summary>
public static class ThemeBundleType
{
    /// <summary>
    /// Shipped inside the app, so it needs no download.
    /// </summary>
    public const int LocalDrawble = ThemeParser.BUNDLE_TYPE_LOCAL;
}
