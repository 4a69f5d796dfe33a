using System.Collections.ObjectModel;

namespace WelriVik.Communications
{
    /// <summary>
    /// The devices listed on the search page.
    /// </summary>
    public class BluetoothDeviceCollection : ObservableCollection<Connection>
    {
        /// <summary>Appends the device, or puts it first when atTop is set.</summary>
        public void Add(Connection item, bool atTop)
        {
            if (atTop)
            {
                Insert(0, item);
            }
            else
            {
                Add(item);
            }
        }
    }
}
