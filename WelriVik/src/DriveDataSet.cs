/*
 * Configures the inherited drive-data reader for V drives. Each class sets the per-area message
 * counts and offsets it inherits and chooses which request message to build for each read mode.
 * CopyStick_V_DriveDataSet reads parameters, user defaults, group 0 and PLC data, and decodes the
 * parameter header. CopyStick_V_DrivePLC builds only PLC requests, 132 of them.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace WelriVik
{
    public class CopyStick_V_DriveDataSet : CopyStick_AccessDriveDataSet
    {
        public CopyStick_V_DriveDataSet()
        {
            MessageCount_Param = MessageCount_UserDefaults = 39;
            MessageCount_Group0 = 33;
            MessageCount_PLC = 130;

            MessageOffset_Param = 0;
            MessageOffset_UserDefaults = 100;
            MessageOffset_Group0 = -2;
            MessageOffset_PLC = -3;
        }

        /// <summary>
        /// Returns null for modes this drive cannot read; UserDefaults uses the same parameter-set
        /// request as Param.
        /// </summary>
        public override OptiBusMessage CreateReadRequestMessage(int i)
        {
            switch (ReadMode)
            {
                case E_ReadMode.Inactive:
                    return null;

                case E_ReadMode.Group0:
                    return builder.GroupZeroSetRead_V_Optistick(i);

                case E_ReadMode.Param:
                case E_ReadMode.UserDefaults:
                    return builder.ParameterSetRead_V_Optistick(i);

                case E_ReadMode.PLC:
                    return builder.PLCRead_V_Optistick(i);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Reads the parameter set and, when the data is valid, decodes the first four values.
        /// NoData still returns true, with ParameterValues null; any other result, or an exception,
        /// returns false.
        /// </summary>
        public override async Task<Boolean> ReadParameterSet(Master_ListView_Item ProgressBar)
        {
            Boolean returnval = false;

            try
            {
                ReadMode = E_ReadMode.Param;
                await GetDataSet(ProgressBar);

                switch (TransferResult_Param)
                {
                    case TransferStatus.Valid:
                        ParameterValues = WorkingValues_Param_Default_G0;

                        // Values 0 to 3 hold the phase flag, size code, drive type and software
                        // version in hundredths. Example: [1, 0x2A, 5, 123] gives outputPhases
                        // "1ph", Size_Voltage_Power_Code "2A" and softwareVersion 1.23.
                        driveTypeInt = ParameterValues[2];
                        drivetypeName = DriveTypeCode.GetDriveType(driveTypeInt, (decimal)ParameterValues[3] / 100);
                        softwareVersion = (double)ParameterValues[3] / 100;
                        // Any value other than 1 is reported as three-phase.
                        outputPhases = (ParameterValues[0] == 1) ? "1ph" : "3ph";
                        drivetype = DriveTypeEnum.Vdrive;
                        Size_Voltage_Power_Code = (ParameterValues[1].ToString("X"));

                        returnval = true;
                        break;

                    case TransferStatus.NoData:
                        // No drive data available, but app can continue as normal.
                        ProgressBar.Progress += MessageCount_Param;
                        ParameterValues = null;

                        returnval = true;
                        break;

                    default:
                        // On any other result the bar jumps to its end.
                        ProgressBar.Progress = ProgressBar.EndRange;
                        returnval = false;
                        break;
                }
            }
            catch
            {
            }
            return returnval;
        }
    }



    class CopyStick_V_DrivePLC : CopyStick_AccessDriveDataSet
    {

        public CopyStick_V_DrivePLC()
        {
            MessageCount_Param = MessageCount_UserDefaults = 0;
            MessageCount_Group0 = 0;
            MessageCount_PLC = 132;

            MessageOffset_Param = 0;
            MessageOffset_UserDefaults = 0;
            MessageOffset_Group0 = 0;
            MessageOffset_PLC = -5;
        }
        /// <summary>
        /// Every mode except PLC yields null, matching the zero counts set in the constructor.
        /// </summary>
        public override OptiBusMessage CreateReadRequestMessage(int i)
        {
            switch (ReadMode)
            {
                case E_ReadMode.Inactive:
                    return null;

                case E_ReadMode.Group0:
                    return null;

                case E_ReadMode.Param:
                    return null;

                case E_ReadMode.PLC:
                    return builder.PLCRead_V_Optistick(i);

                default:
                    return null;
            }
        }
    }
}
