/*
 * Checks and requests the app's Bluetooth permission, each call returning a Xamarin.Essentials
 * PermissionStatus.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace WelriVik.Helpers
{
    public interface IBluetoothPermissions
    {
        Task<PermissionStatus> CheckStatusAsync();

        Task<PermissionStatus> RequestAsync();
    }
}
