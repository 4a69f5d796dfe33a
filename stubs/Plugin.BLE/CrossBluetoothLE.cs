// Stand-in for Plugin.BLE (replaces CrossBluetoothLE and the Android adapter): scans, connects and
// exchanges GATT data with the simulated peripherals that the host put into Devices.Radio.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Devices;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;

namespace Plugin.BLE
{
    public static class CrossBluetoothLE
    {
        static readonly Lazy<IBluetoothLE> current = new Lazy<IBluetoothLE>(() => new BluetoothLE());

        public static IBluetoothLE Current => current.Value;
    }

    sealed class BluetoothLE : IBluetoothLE
    {
        /// <summary>
        /// Only On or Off is ever reported in this stub; Plugin.BLE also reports states such as
        /// Unauthorized, Unavailable or TurningOn.
        /// </summary>
        public BluetoothState State => Radio.AdapterOn ? BluetoothState.On : BluetoothState.Off;
        public bool IsOn => Radio.AdapterOn;
        public IAdapter Adapter { get; } = new Adapter();
    }

    sealed class Adapter : IAdapter
    {
        /// <summary>One IDevice per peripheral, so the app can compare devices by reference.</summary>
        readonly ConcurrentDictionary<BlePeripheral, Device> devices = new ConcurrentDictionary<BlePeripheral, Device>();
        CancellationTokenSource scan;

        public event EventHandler<DeviceEventArgs> DeviceDiscovered;
        public event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;

        public int ScanTimeout { get; set; } = 10000;
        public bool IsScanning { get; private set; }

        Device Wrap(BlePeripheral p) => devices.GetOrAdd(p, x =>
        {
            var d = new Device(x);
            x.LinkLost += () => DeviceConnectionLost?.Invoke(this, new DeviceErrorEventArgs { Device = d, ErrorMessage = "Link lost" });
            return d;
        });

        /// <summary>Reports each advertising device once per scan, including ones that come into range
        /// later, until the timeout or a stop.</summary>
        public async Task StartScanningForDevicesAsync(CancellationToken cancellationToken = default)
        {
            if (!Radio.AdapterOn) throw new InvalidOperationException("Bluetooth is off");
            scan?.Cancel();
            var mine = scan = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            mine.CancelAfter(ScanTimeout);
            IsScanning = true;
            var seen = new HashSet<BlePeripheral>();
            try
            {
                while (!mine.IsCancellationRequested)
                {
                    foreach (var p in Radio.InRange.Where(seen.Add))
                        DeviceDiscovered?.Invoke(this, new DeviceEventArgs { Device = Wrap(p) });
                    await Task.Delay(200, mine.Token);
                }
            }
            catch (TaskCanceledException)
            {
            }
            finally
            {
                if (scan == mine) IsScanning = false;
            }
        }

        public Task StopScanningForDevicesAsync()
        {
            scan?.Cancel();
            IsScanning = false;
            return Task.CompletedTask;
        }

        /// <summary>As Plugin.BLE: a device whose link is up is not connected again; its link, services and
        /// notifications stay as they are.</summary>
        public async Task ConnectToDeviceAsync(IDevice device, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default)
        {
            var d = (Device)device;
            if (d.State == DeviceState.Connected && d.Peripheral.IsConnected) return;
            d.State = DeviceState.Connecting;
            // A link takes a moment to come up; a cancel during it ends the attempt.
            await Task.Delay(50, cancellationToken);
            // connectParameters is ignored, so AutoConnect never makes the stub wait for the
            // device; Plugin.BLE passes it on to Android's connectGatt.
            switch (d.Peripheral.Connect())
            {
                case ConnectResult.Connected:
                    d.State = DeviceState.Connected;
                    return;
                case ConnectResult.PairingRejected:
                    d.State = DeviceState.Disconnected;
                    throw new DeviceConnectionException(d.Id, d.Name, "Pairing rejected: the stored key does not match");
                default:
                    d.State = DeviceState.Disconnected;
                    throw new DeviceConnectionException(d.Id, d.Name, "Device not reachable");
            }
        }

        public Task DisconnectDeviceAsync(IDevice device)
        {
            var d = (Device)device;
            d.Peripheral.Disconnect();
            d.State = DeviceState.Disconnected;
            return Task.CompletedTask;
        }

        /// <summary>Bonded devices that are in range; the service filter is not applied.</summary>
        public List<IDevice> GetSystemConnectedOrPairedDevices(Guid[] services = null) =>
            Radio.All.Where(p => p.InRange && Radio.BondKey(p.Address) != null).Select(p => (IDevice)Wrap(p)).ToList();
    }

    sealed class Device : IDevice
    {
        public Device(BlePeripheral peripheral)
        {
            Peripheral = peripheral;
            // Android's convention: ten zero bytes, then the six bytes of the MAC address.
            Id = new Guid(new byte[10].Concat(peripheral.Mac).ToArray());
            peripheral.LinkLost += () => State = DeviceState.Disconnected;
        }

        public BlePeripheral Peripheral { get; }
        public Guid Id { get; }
        public string Name => Peripheral.Name;
        public int Rssi { get; private set; }
        public DeviceState State { get; internal set; }

        public IList<AdvertisementRecord> AdvertisementRecords =>
            Peripheral.Advert.Select(a => new AdvertisementRecord((AdvertisementRecordType)a.Key, a.Value)).ToList();

        public Task<bool> UpdateRssiAsync()
        {
            Rssi = Peripheral.Rssi;
            return Task.FromResult(Peripheral.InRange);
        }

        public Task<int> RequestMtuAsync(int requestValue)
        {
            EnsureConnected();
            return Task.FromResult(Peripheral.RequestMtu(requestValue));
        }

        /// <summary>
        /// Nothing is requested in this stub: the result is only whether the link is up, whereas
        /// Plugin.BLE asks Android to change the connection priority.
        /// </summary>
        public bool UpdateConnectionInterval(ConnectionInterval interval) => Peripheral.IsConnected;

        public Task<IService> GetServiceAsync(Guid id, CancellationToken cancellationToken = default)
        {
            EnsureConnected();
            var s = Peripheral.Services.FirstOrDefault(x => x.Id == id);
            return Task.FromResult<IService>(s == null ? null : new Service(this, s));
        }

        internal void EnsureConnected()
        {
            if (!Peripheral.IsConnected) throw new InvalidOperationException("Device is not connected");
        }
    }

    sealed class Service : IService
    {
        readonly GattService service;

        public Service(Device device, GattService service)
        {
            Device = device;
            this.service = service;
        }

        public Guid Id => service.Id;
        public IDevice Device { get; }

        public Task<ICharacteristic> GetCharacteristicAsync(Guid id)
        {
            var c = service.Characteristics.FirstOrDefault(x => x.Id == id);
            return Task.FromResult<ICharacteristic>(c == null ? null : new Characteristic((Device)Device, c));
        }
    }

    sealed class Characteristic : ICharacteristic
    {
        readonly Device device;
        readonly GattCharacteristic gatt;
        /// <summary>Notifications are handed on one after another, off the writer's thread, as a radio would.</summary>
        Task delivery = Task.CompletedTask;
        readonly object deliveryLock = new object();
        bool updating;

        public Characteristic(Device device, GattCharacteristic gatt)
        {
            this.device = device;
            this.gatt = gatt;
        }

        public Guid Id => gatt.Id;
        public byte[] Value { get; private set; } = new byte[0];
        public CharacteristicWriteType WriteType { get; set; }
        public bool CanRead => gatt.CanRead;
        public bool CanWrite => gatt.CanWrite;

        public event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

        public Task<byte[]> ReadAsync(CancellationToken cancellationToken = default)
        {
            device.EnsureConnected();
            Value = gatt.Read();
            return Task.FromResult(Value);
        }

        /// <summary>A write longer than the MTU allows is refused, as the radio would.</summary>
        public Task<bool> WriteAsync(byte[] data, CancellationToken cancellationToken = default)
        {
            device.EnsureConnected();
            if (data.Length > device.Peripheral.Mtu - 3 || !gatt.CanWrite) return Task.FromResult(false);
            // WriteType and the cancellation token are ignored here; Plugin.BLE uses WriteType to
            // choose between a write with and without response.
            gatt.Write(data);
            return Task.FromResult(true);
        }

        public Task StartUpdatesAsync()
        {
            device.EnsureConnected();
            if (!updating) gatt.Notified += OnNotified;
            updating = true;
            return Task.CompletedTask;
        }

        public Task StopUpdatesAsync()
        {
            if (updating) gatt.Notified -= OnNotified;
            updating = false;
            return Task.CompletedTask;
        }

        void OnNotified(byte[] value)
        {
            lock (deliveryLock)
            {
                delivery = delivery.ContinueWith(_ =>
                {
                    Value = value;
                    ValueUpdated?.Invoke(this, new CharacteristicUpdatedEventArgs(this));
                }, TaskScheduler.Default);
            }
        }
    }
}
