// Stand-in for Plugin.DeviceInfo (not served by any registry). Only the members the built code calls: the
// phone's id and model, taken from this machine. The id is stable across runs (it is the phone identity in
// extra-feature requests): 16 hex digits, like an Android id, made from the machine id.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Plugin.DeviceInfo.Abstractions;

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        static readonly Lazy<IDeviceInfo> Instance = new Lazy<IDeviceInfo>(() => new MachineDeviceInfo());

        public static bool IsSupported => true;

        public static IDeviceInfo Current => Instance.Value;

        sealed class MachineDeviceInfo : IDeviceInfo
        {
            public MachineDeviceInfo()
            {
                string machineId = ReadFirstLine("/etc/machine-id") ?? ReadFirstLine("/var/lib/dbus/machine-id")
                    ?? Environment.MachineName;
                byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(machineId));
                Id = Convert.ToHexString(hash, 0, 8).ToLowerInvariant();
                Model = ReadFirstLine("/sys/devices/virtual/dmi/id/product_name") ?? Environment.MachineName;
            }

            public string Id { get; }

            public string Model { get; }

            static string ReadFirstLine(string path)
            {
                try
                {
                    var line = File.Exists(path) ? File.ReadLines(path).FirstOrDefault()?.Trim() : null;
                    return string.IsNullOrEmpty(line) ? null : line;
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    return null;
                }
            }
        }
    }
}

namespace Plugin.DeviceInfo.Abstractions
{
    public interface IDeviceInfo
    {
        string Id { get; }

        string Model { get; }
    }
}
