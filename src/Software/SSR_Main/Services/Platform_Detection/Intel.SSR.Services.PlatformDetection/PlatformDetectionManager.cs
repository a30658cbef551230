/*
 * Static entry point that lazily creates one shared PlatformTypeDetection and forwards every
 * detection call to it.
 */
using Intel.SSR.Data.PlatformObject;
namespace Intel.SSR.Services.PlatformDetection
{
    public class PlatformDetectionManager
    {
        private static IPlatformDetection platformDetection = null;

        public static PlatformObject DetectPlatform(string deviceId, bool forceDetection = false)
        {
            // The detector is built only on the first call, so a deviceId passed on a later call
            // is ignored; a null deviceId lets Init pick the first connected ThumbKing device.
            if (platformDetection == null) platformDetection = new PlatformTypeDetection(deviceId);
            return platformDetection.DetectPlatform(forceDetection);
        }

        public static PlatformObject DetectPlatform(bool forceDetection = false) { return DetectPlatform(null, forceDetection); }
    }
}
