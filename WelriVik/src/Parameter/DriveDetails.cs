using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using WelriVik.Globalisation;
using WelriVik.Helpers;
using WelriVik.optibus;
using WelriVik.OptibusMessageHelpers;
using WelriVik.Parameter;
using WelriVik.Screens;
using Xamarin.Forms;

namespace WelriVik
{
    /// <summary>
    /// One drive: found on the network by SearchForDriveHelper or rebuilt from a parameter file
    /// by Parameter_Helper.GetDriveFromBytes. It carries the drive's definition (DDF), its
    /// parameter groups once built, and its PLC and scope flags, and is a row of the drive list.
    /// </summary>
    public class DriveDetails : Master_ListView_Item
    {
        public DriveDetails() : base(false)
        {
        }

        #region Identity
        public int Address { get; set; }
        public string SerialNumber { get; set; } = "";
        public string DriveDescription { get; set; } = "";
        public string DriveName { get; set; } = "";

        private string _displayName = "";
        public string DisplayName
        {
            get => _displayName;
            set
            {
                _displayName = value;
                Primary_Text = $"<html><body>{_displayName}<br/>{_detail}</body></html>";
            }
        }

        private string _detail = "";
        public string Detail
        {
            get => _detail;
            set
            {
                _detail = value;
                Primary_Text = $"<html><body>{_displayName}<br/>{_detail}</body></html>";
            }
        }

        private string _fileName;
        /// <summary>
        /// Name of the parameter file of this drive: the one it was read from, or by default its
        /// drive name, else its type name.
        /// </summary>
        public string FileName
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_fileName))
                {
                    return _fileName;
                }
                return !string.IsNullOrWhiteSpace(DriveName) ? DriveName.Trim() : (DriveTypeName ?? DisplayName);
            }
            set => _fileName = value;
        }
        #endregion

        #region Type and rating
        public DriveTypeEnum DriveType { get; set; }
        public string DriveTypeName { get; set; } = "";
        public int DriveTypeNumber { get; set; }
        public decimal DriveFirmwareVersion { get; set; }
        public int DriveRatingCode { get; set; }
        public int DriveSize { get; set; }
        public bool IsKw { get; set; } = true;
        public double PowerRating { get; set; }
        public string PowerUnit => IsKw ? Resource.Generic_kW : Resource.Generic_HP;
        public string InPhase { get; set; }
        public int OutPhase { get; set; }
        public string DrivesSpecificIcon { get; set; }
        public int DefaultParameterIndex { get; set; } = -1;
        #endregion

        #region Definition and parameters
        public DriveDefinition DriveDefinition { get; set; }
        public List<ParameterGroup> GroupParameters { get; set; } = new List<ParameterGroup>();
        public displayFormatLookupEntry[] DriveTripCodes { get; set; }

        /// <summary>
        /// Highest parameter number of group 0, the group read one value at a time.
        /// </summary>
        public int MaxGroupZeroIndex =>
            GroupParameters?.Where(g => g.groupNumber == 0).SelectMany(g => g.driveParams).Select(p => p.ParameterNumber).DefaultIfEmpty(0).Max() ?? 0;

        private bool? _supportsBulkTransfer;
        /// <summary>
        /// Taken from the definition unless set.
        /// </summary>
        public bool SupportsBulkTransfer
        {
            get => _supportsBulkTransfer ?? (DriveDefinition?.paramSet?.FirstOrDefault()?.supportsBulkTransfer ?? false);
            set => _supportsBulkTransfer = value;
        }

        public bool HasUserDefaultValues { get; set; }

        /// <summary>
        /// True when the definition's visible-set condition holds for the current values; all
        /// parameters but the PLC ones are then shown.
        /// </summary>
        public bool VisibleSetEnabled
        {
            get
            {
                var set = DriveDefinition?.paramSet?.FirstOrDefault();
                var evaluator = GroupParameters?.SelectMany(g => g.driveParams).FirstOrDefault();
                if (set == null || !set.supportsVisible || string.IsNullOrEmpty(set.visibleSetEnable) || evaluator == null)
                {
                    return false;
                }
                try
                {
                    return new DDF_functions().ProcessConditionAntlr(set.visibleSetEnable, evaluator);
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Gives each parameter its long text from the definition's descriptions in the display
        /// language (else the first language); the short text is the parameter's name.
        /// </summary>
        public void SetParameterDescriptions()
        {
            var sets = DriveDefinition?.paramDescriptions;
            if (sets == null || sets.Length == 0 || GroupParameters == null)
            {
                return;
            }
            var set = sets.FirstOrDefault(s => s.language == Settings.DisplayLanguage) ?? sets[0];
            foreach (var description in set.description ?? new descriptionType[0])
            {
                foreach (var p in GroupParameters.Where(g => g.groupNumber == description.groupNumber).SelectMany(g => g.driveParams)
                             .SelectMany(p => p is CompositeParameter c ? c.SubParams.Prepend(p) : new[] { p })
                             .Where(p => p.ParameterNumber == description.paramNumber))
                {
                    p.LongDescription = description.Value?.Trim();
                }
            }
        }
        #endregion

        #region State
        public bool IsOnline { get; set; }
        public bool IsTripped { get; set; }
        public bool HasPLCProgram { get; set; }
        public bool IsPLCProgramUnLocked { get; set; }
        public bool SupportsPLC { get; set; }
        public bool HasScopeData { get; set; }
        public bool SupportsScope { get; set; }
        #endregion

        /// <summary>
        /// A drive at address 0 cannot be worked with: asks for a new address, checks that no
        /// drive answers there, writes it to the drive's address parameter and takes it on.
        /// Returns false when cancelled or when the change fails.
        /// </summary>
        public async Task<bool> ChangeAddressFrom0(Page page)
        {
            var builder = new OptiBusMessageBuilder();
            string text = await page.DisplayPromptAsync(DisplayName, Resource.AddressShortHand, Resource.Generic_OkString,
                                                        Resource.Generic_CancelString, "1", 3, Keyboard.Numeric);
            if (text == null)
            {
                return false;
            }
            if (!int.TryParse(text, out int newAddress) || newAddress < 1 || newAddress > 255)
            {
                await page.DisplayAlert(Resource.Generic_ErrorString.ToUpper(), Resource.SendParameterSetToDriveError_AddressALreadyOnNetwork, Resource.Generic_OkString);
                return false;
            }
            var answer = await App.CommsConnection.SendAndReceiveMessage(builder.IdHandshakeMessage(newAddress, 0x40, 0x60, 0x60), 1000);
            if (answer is OptiBusIdHandshakeMessageReply)
            {
                await page.DisplayAlert(Resource.Generic_ErrorString.ToUpper(), Resource.SendParameterSetToDriveError_AddressALreadyOnNetwork, Resource.Generic_OkString);
                return false;
            }

            new SearchForDriveHelper().GetAddressParameterIndexs(DriveType, DriveDefinition, out int index1, out int index2);
            var reply = await App.CommsConnection.SendAndReceiveMessage(
                builder.WriteSingleParameterValue(Address, index1, index2, 0, new Parameter_Helper().IntToDataArray(newAddress)), 1000);
            if (!(reply is OptiBus_Set_ParameterMessageReply))
            {
                await page.DisplayAlert(Resource.Generic_ErrorString.ToUpper(), Resource.SendParameterSetToDriveError_AddressALreadyOnNetwork, Resource.Generic_OkString);
                return false;
            }
            Address = newAddress;
            return true;
        }
    }

    /// <summary>
    /// The drives found on the network, as listed by the drive selection page.
    /// </summary>
    public class DriveDetailsCollection : ObservableCollection<DriveDetails>
    {
    }
}
