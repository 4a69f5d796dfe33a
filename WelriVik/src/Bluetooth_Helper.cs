/*
 * Declares the Bluetooth link the app talks through: listing paired devices, connecting and
 * disconnecting, a request-and-reply byte exchange, and checks on adapter, location and bond
 * state.
 */
using WelriVik.Communications;
using System.Threading.Tasks;

namespace WelriVik
{
	public interface IBluetoothHelper
	{
		string Mac(object NativeDevice);

		bool enableBT();

		BtDeviceInfo[] GetPairedDevices(string Filter);

		Task<byte[]> SendAndReceiveMessage(byte[] BytesToSend);

		Task<bool> Connect(BtDeviceInfo Device);

		Task<bool> Disconnect();

		bool IsConnected();

		bool IsBTAdapterOn();

		BtStatusEnum GetBTStatus(object NativeDevice);

		event System.EventHandler DeviceDiscovered;

		bool IsLocationTurnedOn();

		bool UnPair(System.Guid deviceToUnPair);
	}

	/// <summary>
	/// Bond state that GetBTStatus reports for a native device.
	/// </summary>
	public enum BtStatusEnum
	{
		Invalid,
		Bonded,
		Bonding,
		None,
	}
}
