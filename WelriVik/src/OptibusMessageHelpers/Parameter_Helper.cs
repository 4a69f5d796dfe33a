using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using WelriVik.Globalisation;
using WelriVik.optibus;
using WelriVik.Parameter;
using WelriVik.Screens;
using Xamarin.Forms;

namespace WelriVik.OptibusMessageHelpers
{
    /// <summary>
    /// Drive and parameter work shared by the pages: finding a drive's definition among the
    /// loaded ones, rebuilding a drive from a parameter file, defaults, reading all parameters
    /// from a drive and writing them back, and the OptiBus data conversions.
    /// </summary>
    public class Parameter_Helper
    {
        private readonly OptiBusMessageBuilder _builder = new OptiBusMessageBuilder();

        #region Definitions
        /// <summary>
        /// The loaded definition for this drive id and firmware that lists the rating code (-1:
        /// any). A definition that states its BLE build or its default parameter index must match
        /// those too, unless they are not known (null, -1); of several, the newest file version
        /// wins. Null when none fits.
        /// </summary>
        public DriveDefinition GetDriveDefinition(string driveType, decimal firmwareVersion, int driveRatingCode, bool? isBleBuiltIn, int defaultParameterIndex)
        {
            DdfQuickRead best = null;
            foreach (DdfQuickRead def in App.DriveDefinitionsList ?? new List<DdfQuickRead>())
            {
                if (def.DriveId != driveType || def.FirmwareVersion != firmwareVersion)
                {
                    continue;
                }
                if ((isBleBuiltIn != null && def.IsBleBuiltIn != null && def.IsBleBuiltIn != isBleBuiltIn)
                    || (defaultParameterIndex != -1 && def.DefaultParameterIndex != -1 && def.DefaultParameterIndex != defaultParameterIndex))
                {
                    continue;
                }
                var codes = def.Definition?.paramSet?.FirstOrDefault()?.driveCode ?? new driveCodeType[0];
                if ((driveRatingCode == -1 || codes.Any(c => DDF_functions.ParseHexValue(c.code) == driveRatingCode))
                    && (best == null || def.DriveFileVersion > best.DriveFileVersion))
                {
                    best = def;
                }
            }
            return best?.Definition;
        }

        /// <summary>
        /// E, P or V from the loaded definition with this drive type code (the comms protocol of
        /// the definition starts with that letter); None when no definition has the code.
        /// </summary>
        public DriveTypeEnum GetDriveTypeEnum(int driveTypeCode)
        {
            var defs = App.DriveDefinitionsList ?? new List<DdfQuickRead>();
            // Codes of the 0x1XXX family ignore their lowest nibble, as in DriveTypeCode.
            var def = defs.FirstOrDefault(d => d.DriveTypeCode == driveTypeCode)
                      ?? ((driveTypeCode & 0xF000) == 0x1000 ? defs.FirstOrDefault(d => (d.DriveTypeCode & 0xFFF0) == (driveTypeCode & 0xFFF0)) : null);
            switch (def?.Definition?.driveCommsProtocol?.ToUpperInvariant().FirstOrDefault())
            {
                case 'E':
                    return DriveTypeEnum.Edrive;
                case 'P':
                    return DriveTypeEnum.Pdrive;
                case 'V':
                    return DriveTypeEnum.Vdrive;
                default:
                    return DriveTypeEnum.None;
            }
        }
        #endregion

        #region Parameter files
        /// <summary>
        /// Rebuilds the drive of a parameter file with its definition, groups and values; null
        /// when the bytes are no parameter file or no loaded definition fits the file's drive.
        /// </summary>
        public DriveDetails GetDriveFromBytes(byte[] fileBytes)
        {
            var set = ParameterSetFileMethods.DeCompressByteArray(fileBytes)?.driveParameterSet;
            if (set == null)
            {
                return null;
            }
            var definition = GetDriveDefinition(set.DriveType, set.DriveVersion, set.DriveRatingCode, set.IsBleBuiltIn, set.DefaultParameterIndex);
            if (definition == null)
            {
                return null;
            }
            var code = definition.paramSet[0].driveCode.FirstOrDefault(c => DDF_functions.ParseHexValue(c.code) == set.DriveRatingCode);
            var drive = new DriveDetails
            {
                DriveType = GetDriveTypeEnum(DDF_functions.ParseHexValue(definition.driveTypeCode)),
                DriveTypeName = set.DriveType,
                DriveTypeNumber = set.DriveTypeNumber,
                DriveFirmwareVersion = set.DriveVersion,
                DriveRatingCode = set.DriveRatingCode,
                DefaultParameterIndex = set.DefaultParameterIndex,
                IsKw = set.IsKw,
                DriveName = set.DriveName ?? "",
                HasUserDefaultValues = set.HasUserDefaultValues,
                DriveDefinition = definition,
                OutPhase = definition.outputPhases,
                DrivesSpecificIcon = "Composite_GenDrive.png",
                IconSource_2 = "Composite_GenDrive.png",
                DisplayName = set.DriveType,
                DriveDescription = set.DriveType,
                IsOnline = false,
            };
            if (code != null)
            {
                // The same rating text as a drive found online: "400V 3~ 1.5kW".
                string power = drive.IsKw ? code.power_kW : code.power_HP;
                drive.DriveSize = code.size;
                drive.PowerRating = double.Parse(power, System.Globalization.CultureInfo.InvariantCulture);
                drive.Detail = $"{(drive.IsKw ? code.voltage_kW : code.voltage_HP)}V {((DDF_functions.ParseHexValue(code.code) & 0x40) != 0 ? 1 : 3)}~ {power}{drive.PowerUnit}";
                drive.DisplayName = $"FS{code.size} {set.DriveType}";
            }

            new DDF_functions().GetParameterGroupsFromDDF(drive);
            if (drive.GroupParameters == null)
            {
                return null;
            }
            foreach (var entry in set.Parameters)
            {
                var p = drive.GroupParameters.Where(g => g.groupNumber == entry.Group).SelectMany(g => g.driveParams)
                             .FirstOrDefault(x => x.ParameterNumber == entry.Number);
                if (p == null)
                {
                    continue;
                }
                for (int i = 0; i < (entry.Values?.Length ?? 0); i++)
                {
                    p.SetInternalCurrent(i, entry.Values[i]);
                }
                for (int i = 0; i < (entry.UserDefaults?.Length ?? 0); i++)
                {
                    p.SetInternalDefault(i, entry.UserDefaults[i]);
                }
            }
            return drive;
        }
        #endregion

        #region Defaults
        /// <summary>
        /// After the user agrees, sets every writable parameter of the drive to its DDF default.
        /// A connected drive (not offline) is reset too: it takes its factory defaults itself, and
        /// the user defaults are written to it.
        /// </summary>
        public Task<DriveDetails> SetDriveToDefault(DriveDetails drive, Page page, bool isOffline)
        {
            return ApplyDefaults(drive, page, isOffline, false);
        }

        /// <summary>
        /// The same with the drive's user defaults.
        /// </summary>
        public Task<DriveDetails> SetDriveToUserDefault(DriveDetails drive, Page page, bool isOffline)
        {
            return ApplyDefaults(drive, page, isOffline, true);
        }

        private async Task<DriveDetails> ApplyDefaults(DriveDetails drive, Page page, bool isOffline, bool userDefaults)
        {
            string apply = userDefaults ? Resource.ParameterListMenu_UserDefaultDrivesApply : Resource.ParameterListMenu_FactoryDefaultDrivesApply;
            string title = userDefaults ? Resource.ParameterListMenu_UserDefaultDrive : Resource.ParameterListMenu_FactoryDefaultDrive;
            if (!await page.DisplayAlert(title, apply + "\r\n" + Resource.Generic_Default_warning, Resource.Generic_Yes_string, Resource.Generic_No_string))
            {
                return drive;
            }
            if (drive.GroupParameters == null || drive.GroupParameters.Count == 0)
            {
                new DDF_functions().GetParameterGroupsFromDDF(drive);
            }
            foreach (var p in (drive.GroupParameters ?? new List<ParameterGroup>()).Where(g => !g.isReadOnlyGroup).SelectMany(g => g.driveParams))
            {
                if (userDefaults)
                {
                    p.SetToUserDefault();
                }
                else
                {
                    p.SetToDefault();
                }
            }
            if (!isOffline)
            {
                bool written = userDefaults
                    ? (await UploadParametersToDrive(drive, drive, null)).Item1
                    : await App.CommsConnection.SendAndReceiveMessage(drive.DriveType == DriveTypeEnum.Edrive
                        ? _builder.FactoryParameterDefault_E_drive(drive.Address)
                        : _builder.FactoryParameterDefault_P_drive(drive.Address), 1000) is OptiBusGenericMessageReply;
                if (!written)
                {
                    await page.DisplayAlert(Resource.Transfer_Failure.ToUpper(), Resource.OptiStick_FileTransfer_DataError, Resource.Generic_OkString);
                    return drive;
                }
            }
            string done = isOffline ? Resource.Default_applied_sucess
                        : userDefaults ? Resource.ParameterListMenu_UserDefaultDrivesSuccess : Resource.ParameterListMenu_FactoryDefaultDrivesSuccess;
            await page.DisplayAlert(title, done, Resource.Generic_OkString);
            return drive;
        }
        #endregion

        #region Reading and writing a drive
        /// <summary>
        /// Reads the values of all parameters of the drive's writable groups: group 0 one by one,
        /// the rest by bulk sets when the drive supports them (with the user-default sets, offset
        /// by 100, when the drive answers them), else one by one. Returns the drive and whether
        /// every read was answered.
        /// </summary>
        public async Task<Tuple<DriveDetails, bool>> CollectParametersFromDrive(DriveDetails drive, CancellationToken token, IProgress<string> progress)
        {
            if (drive.GroupParameters == null || drive.GroupParameters.Count == 0)
            {
                new DDF_functions().GetParameterGroupsFromDDF(drive);
            }
            var parameters = (drive.GroupParameters ?? new List<ParameterGroup>()).Where(g => !g.isReadOnlyGroup).SelectMany(g => g.driveParams).ToList();

            progress?.Report(string.Format(Resource.parameterHelper_collectingParametersGroup0, 0));
            var single = drive.SupportsBulkTransfer ? parameters.Where(p => p.GroupNumber == 0).ToList() : parameters;
            foreach (var p in single)
            {
                for (int i = 0; i < Math.Max(1, p.SubParametersCount); i++)
                {
                    var reply = await App.CommsConnection.SendAndReceiveMessage(ReadMessage(drive, p, i), 1000) as OptiBus_Get_ParameterMessageReply;
                    if (reply == null || token.IsCancellationRequested)
                    {
                        return Tuple.Create(drive, false);
                    }
                    p.SetInternalCurrent(i, reply.ParameterValue);
                }
            }
            if (!drive.SupportsBulkTransfer)
            {
                return Tuple.Create(drive, true);
            }

            progress?.Report(Resource.parameterHelper_collectingParameters);
            var bulk = parameters.Where(p => p.GroupNumber != 0).ToList();
            var values = await ReadBulkSets(drive, bulk, 0, token);
            if (values == null)
            {
                return Tuple.Create(drive, false);
            }
            progress?.Report(Resource.parameterHelper_gettingUserDefaults);
            var userDefaults = await ReadBulkSets(drive, bulk, 100, token);
            drive.HasUserDefaultValues = userDefaults != null;
            foreach (var p in bulk)
            {
                p.SetInternalCurrent(0, values[p.BulkTransferIndex]);
                if (userDefaults != null)
                {
                    p.SetInternalDefault(0, userDefaults[p.BulkTransferIndex]);
                }
            }
            return Tuple.Create(drive, true);
        }

        /// <summary>
        /// Writes the values (and user defaults, when the source holds them) of the source's
        /// writable groups to the target drive's address, the same way they are read. Returns
        /// whether all were accepted and, if not, what failed.
        /// </summary>
        public async Task<Tuple<bool, string>> UploadParametersToDrive(DriveDetails source, DriveDetails target, IProgress<string> progress)
        {
            var parameters = (source.GroupParameters ?? new List<ParameterGroup>()).Where(g => !g.isReadOnlyGroup).SelectMany(g => g.driveParams).ToList();
            var single = target.SupportsBulkTransfer ? parameters.Where(p => p.GroupNumber == 0).ToList() : parameters;
            foreach (var p in single.Where(p => !p.IsReadOnly))
            {
                for (int i = 0; i < Math.Max(1, p.SubParametersCount); i++)
                {
                    var message = target.DriveType == DriveTypeEnum.Edrive && p.GroupNumber != 0
                        ? _builder.WriteSingleParameterValue(target.Address, p.ParameterNumber, 0, i, IntToDataArray(p.GetInternalCurrent(i)))
                        : _builder.WriteSingleParameterValue(target.Address, p.GroupNumber, p.ParameterNumber, i, IntToDataArray(p.GetInternalCurrent(i)));
                    var reply = await App.CommsConnection.SendAndReceiveMessage(message, 1000);
                    if (!(reply is OptiBus_Set_ParameterMessageReply))
                    {
                        return Tuple.Create(false, $"Parameter {p.DisplayValue_ParameterNumber} was not written");
                    }
                }
            }
            if (!target.SupportsBulkTransfer)
            {
                return Tuple.Create(true, "");
            }
            var bulk = parameters.Where(p => p.GroupNumber != 0).ToList();
            if (!await WriteBulkSets(target, bulk, 0, p => p.GetInternalCurrent(0)))
            {
                return Tuple.Create(false, "Parameter sets were not written");
            }
            if (source.HasUserDefaultValues && !await WriteBulkSets(target, bulk, 100, p => p.GetInternalDefault(0)))
            {
                return Tuple.Create(false, "User default sets were not written");
            }
            return Tuple.Create(true, "");
        }

        private OptiBusMessage ReadMessage(DriveDetails drive, Parameter.Parameter p, int subIndex)
        {
            // An E drive names a parameter outside group 0 by its number alone.
            return drive.DriveType == DriveTypeEnum.Edrive && p.GroupNumber != 0
                ? _builder.ReadParameterValue(drive.Address, p.ParameterNumber, 0, subIndex)
                : _builder.ReadParameterValue(drive.Address, p.GroupNumber, p.ParameterNumber, subIndex);
        }

        private static int SetCount(List<Parameter.Parameter> bulk)
        {
            return bulk.Count == 0 ? 0 : bulk.Max(p => p.BulkTransferIndex) / 8 + 1;
        }

        /// <summary>
        /// The bulk image (eight values a set) of the sets holding the given parameters; null when
        /// a set got no answer.
        /// </summary>
        private async Task<int[]> ReadBulkSets(DriveDetails drive, List<Parameter.Parameter> bulk, int offset, CancellationToken token)
        {
            int sets = SetCount(bulk);
            var image = new int[sets * 8];
            for (int set = 0; set < sets; set++)
            {
                var message = drive.DriveType == DriveTypeEnum.Edrive
                    ? _builder.ParameterSetRead_E_drive(drive.Address, set + offset)
                    : _builder.ParameterSetRead_P_drive(drive.Address, set + offset);
                var reply = await App.CommsConnection.SendAndReceiveMessage(message, 1000) as OptiBusParameterBulkReadMessageReply;
                if (reply == null || token.IsCancellationRequested)
                {
                    return null;
                }
                for (int slot = 0; slot < 8; slot++)
                {
                    image[set * 8 + slot] = reply.GetParameterValue(slot);
                }
            }
            return image;
        }

        private async Task<bool> WriteBulkSets(DriveDetails drive, List<Parameter.Parameter> bulk, int offset, Func<Parameter.Parameter, int> value)
        {
            int sets = SetCount(bulk);
            var image = new int[sets * 8];
            foreach (var p in bulk)
            {
                image[p.BulkTransferIndex] = value(p);
            }
            for (int set = 0; set < sets; set++)
            {
                var data = CombineByteArray(Enumerable.Range(0, 8).Select(slot => IntToDataArray(image[set * 8 + slot])).ToArray());
                var message = drive.DriveType == DriveTypeEnum.Edrive
                    ? _builder.ParameterSetWrite_E_drive(drive.Address, set + offset, data)
                    : _builder.ParameterSetWrite_P_drive(drive.Address, set + offset, data);
                if (!(await App.CommsConnection.SendAndReceiveMessage(message, 1000) is OptiBusParameterBulkWriteMessageReply))
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region Data conversions
        /// <summary>
        /// Four ASCII hex digits, most significant first: 0x1001 gives "1001". Only the last
        /// four digits of a larger or negative value are kept.
        /// </summary>
        public byte[] IntToDataArray(int data)
        {
            string hex = data.ToString("X4");
            return Encoding.ASCII.GetBytes(hex.Substring(hex.Length - 4));
        }

        /// <summary>
        /// Text from ASCII hex pairs, one character a pair: "4142" gives "AB". An odd last digit
        /// is dropped.
        /// </summary>
        public string GetString(byte[] asciiHex)
        {
            var text = new StringBuilder();
            for (int i = 0; i + 1 < asciiHex.Length; i += 2)
            {
                text.Append((char)Convert.ToByte(Encoding.ASCII.GetString(asciiHex, i, 2), 16));
            }
            return text.ToString();
        }

        public byte[] CombineByteArray(params byte[][] arrays)
        {
            return arrays.SelectMany(a => a).ToArray();
        }
        #endregion
    }
}
