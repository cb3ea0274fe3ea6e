// Stand-in for Unity's Screen, SystemInfo, QualitySettings and Network: plain values (engine not available here).
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1280 by 720 whatever the window, while Unity reports the real
        /// screen size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public enum NPOTSupport { None, Restricted, Full }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static string processorType
        {
            get
            {
                try
                {
                    // This takes the model name from the Linux cpuinfo file, else the architecture
                    // name; Unity reports the device's processor.
                    foreach (string line in File.ReadLines("/proc/cpuinfo"))
                        if (line.StartsWith("model name")) return line.Substring(line.IndexOf(':') + 1).Trim();
                }
                catch (Exception) { }
                return RuntimeInformation.ProcessArchitecture.ToString();
            }
        }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        /// <summary>
        /// These graphics values are fixed and not read from a GPU, as they are in Unity.
        /// </summary>
        public static int graphicsMemorySize { get { return 256; } }
        public static string graphicsDeviceName { get { return "Stand-in GPU"; } }
        public static string graphicsDeviceVendor { get { return "none"; } }
        public static int graphicsDeviceID { get { return 0; } }
        public static int graphicsDeviceVendorID { get { return 0; } }
        public static string graphicsDeviceVersion { get { return "OpenGL ES 2.0"; } }
        public static int graphicsShaderLevel { get { return 30; } }
        public static int graphicsPixelFillrate { get { return -1; } }
        public static bool supportsShadows { get { return false; } }
        public static bool supportsRenderTextures { get { return true; } }
        public static bool supportsImageEffects { get { return true; } }
        public static bool supports3DTextures { get { return false; } }
        public static bool supportsComputeShaders { get { return false; } }
        public static bool supportsInstancing { get { return false; } }
        public static int supportedRenderTargetCount { get { return 1; } }
        public static NPOTSupport npotSupport { get { return NPOTSupport.Full; } }
        public static string deviceUniqueIdentifier { get { return "stand-in-" + Environment.MachineName; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static string deviceModel { get { return "PC"; } }
        public static bool supportsAccelerometer { get { return false; } }
        public static bool supportsGyroscope { get { return false; } }
        public static bool supportsLocationService { get { return false; } }
        public static bool supportsVibration { get { return false; } }
        public static DeviceType deviceType { get { return DeviceType.Handheld; } }
        public static int maxTextureSize { get { return 4096; } }
    }

    public enum AnisotropicFiltering { Disable, Enable, ForceEnable }
    public enum BlendWeights { OneBone = 1, TwoBones = 2, FourBones = 4 }
    public enum ShadowProjection { CloseFit, StableFit }

    public static class QualitySettings
    {
        static int level_ = 2;
        /// <summary>
        /// The level names and the starting level 2 are fixed here; Unity takes both from the
        /// project's quality settings.
        /// </summary>
        public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
        public static int GetQualityLevel() { return level_; }
        public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level_ = Mathf.Clamp(index, 0, names.Length - 1); }
        public static int antiAliasing { get; set; }
        public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.Disable;
        public static BlendWeights blendWeights { get; set; } = BlendWeights.TwoBones;
        public static float lodBias { get; set; } = 0.7f;
        public static int masterTextureLimit { get; set; }
        public static int maximumLODLevel { get; set; }
        public static int maxQueuedFrames { get; set; } = -1;
        public static int particleRaycastBudget { get; set; } = 64;
        public static int pixelLightCount { get; set; } = 1;
        public static int shadowCascades { get; set; } = 1;
        public static float shadowDistance { get; set; } = 20f;
        public static ShadowProjection shadowProjection { get; set; } = ShadowProjection.StableFit;
        public static bool softVegetation { get; set; }
        public static int vSyncCount { get; set; }
    }

    public struct NetworkPlayer
    {
        /// <summary>
        /// The address is always loopback here; Unity gives the device's own address.
        /// </summary>
        public string ipAddress { get { return "127.0.0.1"; } }
    }

    public static class Network
    {
        public static NetworkPlayer player { get { return new NetworkPlayer(); } }
    }
}
