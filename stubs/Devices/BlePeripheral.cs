// Stand-in device code: a Bluetooth LE peripheral as the phone sees it over the air (advert,
// signal strength, bonding, GATT services with characteristics that are read, written and notify).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Devices
{
    public class GattCharacteristic
    {
        public GattCharacteristic(Guid id, Func<byte[]> read = null, Action<byte[]> write = null)
        {
            Id = id;
            this.read = read;
            this.write = write;
        }

        readonly Func<byte[]> read;
        readonly Action<byte[]> write;

        public Guid Id { get; }
        public bool CanRead => read != null;
        public bool CanWrite => write != null;

        public byte[] Read() => read?.Invoke() ?? new byte[0];

        public void Write(byte[] data) => write?.Invoke(data);

        /// <summary>Raised with each notification the peripheral sends.</summary>
        public event Action<byte[]> Notified;

        public void Notify(byte[] value) => Notified?.Invoke(value);
    }

    public class GattService
    {
        public GattService(Guid id, params GattCharacteristic[] characteristics)
        {
            Id = id;
            Characteristics = characteristics;
        }

        public Guid Id { get; }
        public IReadOnlyList<GattCharacteristic> Characteristics { get; }
    }

    /// <summary>The outcome of a connection request.</summary>
    public enum ConnectResult { Connected, OutOfRange, PairingRejected }

    public abstract class BlePeripheral
    {
        /// <summary>Standard advert record types.</summary>
        public const byte AdvertCompleteLocalName = 0x09;

        protected BlePeripheral(string name, byte[] mac)
        {
            Name = name;
            Mac = mac;
        }

        /// <summary>The name the device's Bluetooth chip reports.</summary>
        public string Name { get; set; }
        public byte[] Mac { get; }
        public string Address => string.Join(":", Mac.Select(b => b.ToString("X2")));

        /// <summary>Distance from the phone in metres; the signal strength follows from it.</summary>
        public double Distance { get; set; } = 1.0;
        public bool InRange { get; private set; } = true;
        public int Rssi => InRange ? -45 - (int)Math.Round(20 * Math.Log10(Math.Max(Distance, 0.1))) : -127;

        /// <summary>The largest ATT MTU the chip accepts.</summary>
        public virtual int MaxMtu => 247;

        /// <summary>Pairing PIN; null means the link needs no pairing.</summary>
        public string PairingPin { get; protected set; }

        public bool IsConnected { get; private set; }
        public int Mtu { get; private set; } = 23;

        /// <summary>Whether the device goes on advertising while a phone holds its link (most stop).</summary>
        public virtual bool AdvertisesWhileConnected => false;

        /// <summary>Raised when the link ends without the phone asking (out of range, restart).</summary>
        public event Action LinkLost;

        /// <summary>(record type, data) pairs of the advert.</summary>
        public abstract IReadOnlyList<KeyValuePair<byte, byte[]>> Advert { get; }

        public abstract IReadOnlyList<GattService> Services { get; }

        /// <summary>Connects the phone. A secure device bonds with its PIN on first contact; a bond whose
        /// key no longer matches the PIN is refused, as a real chip refuses a stale key. A link the phone
        /// already holds stays as it is.</summary>
        public ConnectResult Connect()
        {
            if (!InRange || !Radio.AdapterOn) return ConnectResult.OutOfRange;
            if (IsConnected) return ConnectResult.Connected;
            if (PairingPin != null)
            {
                var key = Radio.BondKey(Address);
                if (key == null) Radio.Bond(Address, PairingPin);
                else if (key != PairingPin) return ConnectResult.PairingRejected;
            }
            IsConnected = true;
            Mtu = 23;
            OnConnected();
            return ConnectResult.Connected;
        }

        /// <summary>The phone closes the link.</summary>
        public void Disconnect()
        {
            if (!IsConnected) return;
            IsConnected = false;
            OnDisconnected();
        }

        public int RequestMtu(int requested)
        {
            Mtu = Math.Max(23, Math.Min(requested, MaxMtu));
            return Mtu;
        }

        /// <summary>The device goes out of range (host command "drop"): an open link is lost.</summary>
        public void Drop()
        {
            InRange = false;
            LoseLink();
        }

        public void ComeBack() => InRange = true;

        /// <summary>Ends the link from the device side.</summary>
        protected void LoseLink()
        {
            if (!IsConnected) return;
            IsConnected = false;
            OnDisconnected();
            LinkLost?.Invoke();
        }

        protected virtual void OnConnected() { }
        protected virtual void OnDisconnected() { }
    }
}
