using System.Threading;
using System.Threading.Tasks;
using WelriVik.Globalisation;
using WelriVik.Helpers;
using WelriVik.optibus;
using WelriVik.OptibusMessageHelpers;
using Xamarin.Forms;

namespace WelriVik.Screens
{
    /// <summary>
    /// The "transfer to drive" side of Transfer_Data: sends a parameter file or a PLC file from
    /// the phone's storage to the connected drive. The page unlocks the stick first.
    /// </summary>
    internal class TransferData_setToDrive
    {
        private readonly DriveDetails _drive;
        private readonly Parameter_Helper _parameterHelper = new Parameter_Helper();
        private readonly PLC_helper _plcHelper = new PLC_helper();
        private readonly fileHelper _fileHelper = new fileHelper();

        internal TransferData_setToDrive(DriveDetails drive)
        {
            _drive = drive;
        }

        /// <summary>
        /// Writes the values of the parameter file to the drive. A file taken from a drive of
        /// another type or rating (drive code) is refused. With asUserDefault the drive then keeps
        /// the values as its user defaults. Tells the user why a transfer failed.
        /// </summary>
        internal async Task<bool> UploadParameter(string fileName, Page page, bool asUserDefault)
        {
            var bytes = _fileHelper.readBytes(fileName);
            var file = bytes == null ? null : ParameterSetFileMethods.DeCompressByteArray(bytes);
            if (!ParameterSetFileMethods.CheckDriveCode(file, _drive))
            {
                await page.DisplayAlert(Resource.Transfer_Failure.ToUpper(), Resource.Generic_NoParameterFileFound, Resource.Generic_OkString);
                return false;
            }

            var source = _parameterHelper.GetDriveFromBytes(bytes);
            if (source == null)
            {
                await page.DisplayAlert(Resource.Transfer_Failure.ToUpper(), Resource.Generic_UpdateDefinitionPrompt, Resource.Generic_OkString);
                return false;
            }

            var result = await _parameterHelper.UploadParametersToDrive(source, _drive, null);
            if (!result.Item1)
            {
                await page.DisplayAlert(Resource.Transfer_Failure.ToUpper(), result.Item2, Resource.Generic_OkString);
                return false;
            }

            if (asUserDefault)
            {
                var saveUserDefault = new OptiBusMessageBuilder().Optibus_SpecialTestParameter(_drive.Address, false, false, false, true, false);
                if (!(await App.CommsConnection.SendAndReceiveMessage(saveUserDefault, 1000) is OptiBus_Set_ParameterMessageReply))
                {
                    await page.DisplayAlert(Resource.Transfer_Failure.ToUpper(), Resource.SendParameterSetToDriveError_AddressALreadyOnNetwork_userDefault, Resource.Generic_OkString);
                    return false;
                }
                _drive.HasUserDefaultValues = true;
            }
            return true;
        }

        /// <summary>
        /// Writes the PLC file's program to the drive, unless its licence (serial number,
        /// firmware, invalid flag, expiry date) does not allow it; see PLC_helper.SendPLCToDrive.
        /// </summary>
        internal Task<bool> UploadPLC(string fileName, CancellationToken token)
        {
            return _plcHelper.SendPLCToDrive(_drive, fileName, token);
        }
    }
}
