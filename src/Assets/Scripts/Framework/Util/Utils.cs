namespace Assets.Scripts.Framework.Util
{
    /// <summary>
    /// Named by Main's using alias only; no member of it is called.
    /// </summary>
    public static class Utils
    {
    }
}
