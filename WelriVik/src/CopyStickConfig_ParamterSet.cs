/*
 * Holds one read/write string property, CopyStickName, backed by a private field that starts as
 * null and is never validated.
 */
using ES_CommonLibrary.ES_CommonLibrary;
using ES_Bluetooth_Comms.ES_Bluetooth_Comms;
using ES_Bluetooth_Comms;
using Xamarin.Forms;

using WelriVik.Globalisation;

namespace WelriVik
{
    public class CopyStickConfig_ParamterSet
    {
        private string _CopyStickName;
        public string CopyStickName
        {
            get { return _CopyStickName; }
            set { _CopyStickName = value; }
        }
    }
}
