/*
 * Configures the base reader for E drives, setting message counts and offsets and building
 * E-specific requests for Group 0, parameters and user defaults, while the PLC mode builds none.
 * Its ReadParameterSet also decodes the drive type, software version, phases and size code from
 * the parameter block.
 */
using System;
using ES_CommonLibrary.ES_CommonLibrary;
using System.Threading.Tasks;
using ES_Bluetooth_Comms.ES_Bluetooth_Comms;
using ES_Bluetooth_Comms;
using Xamarin.Forms;
using MoreLinq;
using static WelriVik.OptiBlue_ExceptionHelper;
using WelriVik.Globalisation;

namespace WelriVik
{
    public class CopyStick_E_DriveDataSet:CopyStick_AccessDriveDataSet
    {

        /// <summary>
        /// Parameters and user defaults use the same builder and differ only by offset: with a
        /// count of 15, the parameters are read at indices 0 to 15 and the user defaults at 100 to
        /// 115, while Group 0 is read at 254, 255 and then 0 to 31.
        /// </summary>
        public CopyStick_E_DriveDataSet() : base()
        {
            // Individual Drive Setup
            MessageCount_Param = MessageCount_UserDefaults = 15;

            MessageCount_Group0 = 33;
            // PLC gets no request, so a PLC read makes one pass and reports NoData.
            MessageCount_PLC = 0;


            // We need to tell the OptiTools RFU / or Optistick table where the values are rolling on than
            MessageOffset_Param = 0;
            MessageOffset_UserDefaults = 100;
            MessageOffset_Group0 = -2;


            MessageOffset_PLC = 0;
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
                        return builder.GroupZeroSetRead_E_Optistick(i);
                    }
                case E_ReadMode.Param:
                    {
                        return builder.ParameterSetRead_E_Optistick(i);

                    }
                case E_ReadMode.UserDefaults:
                    {
                        return builder.ParameterSetRead_E_Optistick(i);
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

                        // The drive type joins two parameters as hex: P[0] = 3 and P[9] = 0x12
                        // give "0x0312", which converts to 786.
                        string driveTypeIntHex = "0x" + ParameterValues[0].ToString("X2") + ParameterValues[9].ToString("X2");
                        driveTypeInt = Convert.ToInt32(driveTypeIntHex, 16);
                        drivetypeName = DriveTypeCode.GetDriveType(new DriveCode().getCorrectDriveCode(ParameterValues[0], ParameterValues[9]), (ParameterValues[3] / (decimal)100));
                        // The version is stored times 100, so a value of 350 becomes 3.5.
                        softwareVersion = ParameterValues[3] / (double)100;
                        outputPhases = (ParameterValues[0] == 1) ? "1ph" : "3ph";
                        drivetype = DriveTypeEnum.Edrive;
                        // A size code of 26 becomes "1A".
                        Size_Voltage_Power_Code = ParameterValues[1].ToString("X");

                        bRetVal = true;
                        break;
                    case TransferStatus.NoData:
                        ProgressBar.Progress += MessageCount_Param;
                        ParameterValues = null;
                        bRetVal = true;
                        break;
                    default:
                        // On failure ParameterValues is not reassigned, so it keeps its previous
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
