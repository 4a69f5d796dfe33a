// Stand-in for the air around the phone: the registry of simulated devices that the host fills
// (DroidHost or a test), the phone's Bluetooth adapter switch, the phone's bond (pairing) store and
// the NFC tag currently held to the phone.
using System.Collections.Generic;
using System.Linq;

namespace Devices
{
    public static class Radio
    {
        static readonly List<BlePeripheral> peripherals = new List<BlePeripheral>();
        static readonly Dictionary<string, string> bonds = new Dictionary<string, string>();

        /// <summary>The phone's Bluetooth adapter; when off, nothing is seen or connected.</summary>
        public static bool AdapterOn { get; set; } = true;

        /// <summary>The tag in the phone's NFC field, or null.</summary>
        public static NfcTag TagInField { get; set; }

        public static void Add(BlePeripheral device)
        {
            lock (peripherals) if (!peripherals.Contains(device)) peripherals.Add(device);
        }

        public static void Remove(BlePeripheral device)
        {
            lock (peripherals) peripherals.Remove(device);
        }

        public static void Clear()
        {
            lock (peripherals) peripherals.Clear();
            lock (bonds) bonds.Clear();
            TagInField = null;
            AdapterOn = true;
        }

        /// <summary>The devices a scan can hear now: powered, in range and advertising (a linked device only
        /// when it goes on advertising while linked).</summary>
        public static IReadOnlyList<BlePeripheral> InRange
        {
            get { lock (peripherals) return peripherals.Where(p => AdapterOn && p.InRange && (!p.IsConnected || p.AdvertisesWhileConnected)).ToList(); }
        }

        public static IReadOnlyList<BlePeripheral> All
        {
            get { lock (peripherals) return peripherals.ToList(); }
        }

        public static BlePeripheral Find(string address)
        {
            lock (peripherals) return peripherals.FirstOrDefault(p => p.Address == address);
        }

        /// <summary>The key the phone keeps for a bonded device, or null when not bonded.</summary>
        public static string BondKey(string address)
        {
            lock (bonds) return bonds.TryGetValue(address, out var key) ? key : null;
        }

        public static void Bond(string address, string key)
        {
            lock (bonds) bonds[address] = key;
        }

        /// <summary>Forgets the bond, as the phone's Bluetooth settings do; false when there was none.</summary>
        public static bool RemoveBond(string address)
        {
            lock (bonds) return bonds.Remove(address);
        }
    }
}
