/*
 * Reader for PLC data only: every mode except PLC returns no request, so the Group 0, parameter
 * and user-default reads report NoData.
 */
using ES_CommonLibrary.ES_CommonLibrary;
using ES_Bluetooth_Comms.ES_Bluetooth_Comms;
using ES_Bluetooth_Comms;
using Xamarin.Forms;

using WelriVik.Globalisation;

namespace WelriVik
{
    class CopyStick_PV_DrivePLC : CopyStick_AccessDriveDataSet
    {
        public CopyStick_PV_DrivePLC() : base()
        {
            // Individual Drive Setup
            MessageCount_Param = MessageCount_UserDefaults = 0;

            MessageCount_Group0 = 0;
            MessageCount_PLC = 132;
            MessageCount_UserDefaults = 0;


            // We need to tell the OptiTools RFU / or Optistick table where the values are rolling on than
            MessageOffset_Param = 0;
            MessageOffset_UserDefaults = 0;
            MessageOffset_Group0 = 0;


            // With a count of 132 the reader sends 133 requests: loop indices 0 to 4 wrap to 251
            // to 255, and indices 5 to 132 map to 0 to 127.
            MessageOffset_PLC = -5;
        }

        public override OptiBusMessage CreateReadRequestMessage(int i)
        {
            switch (ReadMode)
            {
                case E_ReadMode.Inactive:
                    {
                        return null;
                    }
                case E_ReadMode.Group0:
                    {
                        return null;
                    }
                case E_ReadMode.Param:
                    {
                        return null;

                    }
                case E_ReadMode.UserDefaults:
                    {
                        return null;
                    }

                case E_ReadMode.PLC:
                    {
                        return builder.PLCRead_P_Optistick(i);
                    }
                default:
                    {
                        return null;
                    }
            }
        }

       
    }
}
