/*
 * Turns the arguments into a device id and a force flag, runs the platform detection manager once,
 * and prints the detected XML file and board name, "No platform detected", or the exception's
 * message.
 */
using Intel.SSR.Data.PlatformObject;
using Intel.SSR.Services.PlatformDetection;
using System;

namespace DetectPlatform
{
    /// <summary>
    /// Detects the attached platform: DetectPlatform [deviceId] [force]
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            // "force" is only a flag, never an id: ["force"] gives a null id, while ["TK-1",
            // "force"] gives TK-1.
            String deviceId = args.Length > 0 && args[0] != "force" ? args[0] : null;
            bool forceDetection = Array.IndexOf(args, "force") >= 0;
            try
            {
                PlatformObject platform = PlatformDetectionManager.DetectPlatform(deviceId, forceDetection);
                if (platform == null)
                    Console.WriteLine("No platform detected");
                else
                    Console.WriteLine($"XmlFileName: {platform.XmlFileName}, BoardName: {platform.BoardName}");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}
