/*
 * Configures the base reader for P drives, setting message counts and offsets and building
 * P-specific requests for Group 0, parameters and user defaults. Its ReadParameterSet takes the
 * drive type straight from one parameter and marks the drive as a P drive.
 */
using System;
using ES_CommonLibrary.ES_CommonLibrary;
using System.Threading.Tasks;
using ES_Bluetooth_Comms.ES_Bluetooth_Comms;
using ES_Bluetooth_Comms;
using Xamarin.Forms;

using WelriVik.Globalisation;

namespace WelriVik
{
    public class CopyStick_P_DriveDataSet : CopyStick_AccessDriveDataSet
    {
        /// <summary>
        /// A parameter count of 39 sends 40 requests and yields 320 values, enough for the name
        /// parameters 290 to 305; user defaults are read at indices 100 to 139, and Group 0 again
        /// starts at wrapped index 254.
        /// </summary>
        public CopyStick_P_DriveDataSet() : base()
        {
            // Individual Drive Setup
            MessageCount_Param = MessageCount_UserDefaults = 39;

            MessageCount_Group0 = 33;
            // Although a PLC count is set, CreateReadRequestMessage returns no request in PLC
            // mode, so a PLC read here reports NoData.
            MessageCount_PLC = 130;


            // We need to tell the OptiTools RFU / or Optistick table where the values are rolling on than
            MessageOffset_Param = 0;
            MessageOffset_UserDefaults = 100;
            MessageOffset_Group0 = -2;


            MessageOffset_PLC = -3;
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
                        return builder.GroupZeroSetRead_P_Optistick(i);
                    }
                case E_ReadMode.Param:
                    {
                        return builder.ParameterSetRead_P_Optistick(i);

                    }
                case E_ReadMode.UserDefaults:
                    {
                        return builder.ParameterSetRead_P_Optistick(i);
                    }

                case E_ReadMode.PLC:
                    {
                        return null;
                    }
                default:
                    {
                        return null;
                    }
            }

           
        }

        public override async Task<bool> ReadParameterSet(Master_ListView_Item ProgressBar)
        {
            bool bRetVal = false;
            try
            {
                ReadMode = E_ReadMode.Param;


                await GetDataSet(ProgressBar);
                switch (TransferResult_Param)
                {
                    case TransferStatus.Success:
                        ParameterValues = WorkingValues_Param_Default_G0;

                        // Unlike the E drive reader, which combines two parameters, this uses
                        // parameter 2 directly as the drive type code.
                        driveTypeInt = ParameterValues[2];
                        drivetypeName = DriveTypeCode.GetDriveType(driveTypeInt, (ParameterValues[3] / (decimal)100));
                        softwareVersion = ParameterValues[3] / (double)100;
                        outputPhases = (ParameterValues[0] == 1) ? "1ph" : "3ph";
                        drivetype = DriveTypeEnum.Pdrive;
                        Size_Voltage_Power_Code = ParameterValues[1].ToString("X");

                        bRetVal = true;
                        break;
                    case TransferStatus.NoData:
                        ProgressBar.Progress += MessageCount_Param;
                        ParameterValues = null;
                        bRetVal = true;
                        break;
                    default:
                        // On failure the bar is filled and ParameterValues keeps its previous
                        // value.
                        ProgressBar.Progress = ProgressBar.EndRange;
                        bRetVal = false;
                        break;
                }
            }
            catch
            {
            }
            return bRetVal;

        }
    }
}
