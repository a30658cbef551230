/*
 * Contract for returning the detected platform's PlatformObject, with a flag that forces
 * detection.
 */
using Intel.SSR.Data.PlatformObject;

namespace Intel.SSR.Services.PlatformDetection
{
    public interface IPlatformDetection
    {
        PlatformObject DetectPlatform(bool forceDetection);
    }
}
