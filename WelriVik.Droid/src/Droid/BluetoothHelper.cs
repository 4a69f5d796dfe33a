/*
 * Android Bluetooth helpers that switch on the default adapter and shorten a device address to its
 * final four hex characters.
 */
using Android.Bluetooth;
using System;

namespace WelriVik.Droid
{
     class BluetoothHelper : IBluetoothHelper
    {
        public bool enableBT()
        {

            BluetoothAdapter Adapter = Android.Bluetooth.BluetoothAdapter.DefaultAdapter;
            Adapter.Enable();
          
            return Adapter.IsEnabled;

        }

        public string Mac(Object NativeDevice)
        {
            String SubStr = ((BluetoothDevice)NativeDevice).Address.Replace(":", "");
            // For example, 00:11:22:33:AA:BB becomes 001122 33AABB and the method returns AABB.
            return SubStr.Substring(SubStr.Length - 4);
        }
    }
    
}
