namespace com.brataren.analytics
{
    /// <summary>
    /// The Adjust slot on iOS; it logs as the Android one does.
    /// </summary>
    public class AdjustIOSAdapter : AdjustAndroidAdapter
    {
    }
}
