namespace Weltavex
{
    /// <summary>
    /// Result codes the platform callbacks (purchase, rewarded video) hand back.
    /// </summary>
    public static class ErrorCode
    {
        public const int KSucceeded = 0;
        /// <summary>
        /// The player cancelled the purchase.
        /// </summary>
        public const int KCanceled = KPlatformNew.PurchaseCancel;
        /// <summary>
        /// No rewarded video to show: the ad network's daily limit is reached.
        /// </summary>
        public const int KUnityADMax = KPlatformNew.VideoEmpty;
        /// <summary>
        /// The video is still getting ready.
        /// </summary>
        public const int KReadyState = 32;
    }
}
