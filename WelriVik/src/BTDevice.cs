/*
 * Holds the list-view state for one Bluetooth device: icons, lock and embedded flags, brand code,
 * screen name and the wrapped IDevice. The constructor sets up a locked item with no navigation
 * and a single stick icon, with empty version, brand and name, and stamps RssiLastUpdated with the
 * current time. Setting Device raises PropertyChanged for both Device and Title. Primary_Text is
 * rebuilt from ScreenName and a localised resource string on every read.
 */
using System;

using System.ComponentModel;
using WelriVik.Globalisation;
using Plugin.BLE.Abstractions.Contracts;

namespace WelriVik
{
    public class BTDevice : Master_ListView_Item, INotifyPropertyChanged
    {

        public BTDevice():base(true)  // cant have no constructor in the base class so all inherrit classes MUST be calling this with somethinf
        {
            IsOptiStickLocked = true;
            IconSource_1 = "Composite_Stick.png";
            IconSource_2 = "";
            IconSource_3 = "";

            HasNavigation = false;
            RssiLastUpdated = DateTime.Now;

            StickVersionString = "";
            BrandCode = 0;
            ScreenName = "";
        }


        public string StickVersionString { get; set; }

        private bool _RssiTaskRun;

        public bool RssiTaskRun
        {
            get
            {
                return _RssiTaskRun;
            }
            set
            {
                _RssiTaskRun = value;
            }
        }

        public DateTime RssiLastUpdated;

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string nameOfProperty)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameOfProperty));
        }


        private IDevice _Device;

        public IDevice Device
        {
            get
            {
                return _Device;
            }

            // Title is announced as well, so that bindings on it refresh when the device changes.
            set
            {
                _Device = value;
                OnPropertyChanged("Device");
                OnPropertyChanged("Title");
            }
        }

        private string _Primary_Text;

        /// <summary>
        /// Each read joins ScreenName with the localised connect text; with the default empty
        /// ScreenName, only that text shows.
        /// </summary>
        public override string Primary_Text
        {
            get
            {
                return ScreenName + Resource.Bluetooth_Connect_Connect;
            }
            set
            {
                _Primary_Text = value;
            }
        }

        public bool IsOptiStickLocked { get; set; }

        public bool IsOptiStickEmbedded { get; set; }

        private ushort _BrandCode;

        public ushort BrandCode
        {
            get
            {
                return _BrandCode;
            }
            set
            {
                _BrandCode = value;
            }
        }

        public string ScreenName { get; set; }
    }
}
