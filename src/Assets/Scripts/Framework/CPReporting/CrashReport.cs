using Assets.Scripts.Framework.Services;

namespace Assets.Scripts.Framework.CPReporting
{
    /// <summary>
    /// A crash reporting service (the CPReporting slot).
    /// </summary>
    public interface CrashReport : Provider
    {
    }
}
