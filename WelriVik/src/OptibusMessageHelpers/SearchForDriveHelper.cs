/*
 * Identifies the drive at one OptiBus address and builds a DriveDetails for it by exchanging a
 * sequence of request/reply messages, each sent on App.CommsConnection with a timeout argument of
 * 1000. GetDriveDetails sets the order: a handshake for the drive type, then the BLE flag, rating
 * info, default parameter index and matching drive definition. After that it resolves the address,
 * looks up the drive code and queries the name, PLC, scope, serial number and trip state. A
 * missing handshake or rating reply yields null, and a drive without a definition or matching
 * drive code yields a reduced entry from NotSupported. The message builder and the PLC, scope and
 * parameter helpers are created once per instance and reused by every call.
 */
using WelriVik.optibus;
using WelriVik.Parameter;
using WelriVik.Screens;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace WelriVik.OptibusMessageHelpers
{
    internal class SearchForDriveHelper
    {
        private readonly OptiBusMessageBuilder _builder;
        private readonly PLC_helper _myPLCHelper;
        private readonly ScopeHelper _myScopeHelper;
        private readonly Parameter_Helper _myParameterHelper;

        internal SearchForDriveHelper()
        {
            _builder = new OptiBusMessageBuilder();
            _myPLCHelper = new PLC_helper();
            _myScopeHelper = new ScopeHelper();
            _myParameterHelper = new Parameter_Helper();
        }

        /// <summary>
        /// Reads parameter (0, 0, 255) and reports the flag from bit 15 of the reply's LowerLimit,
        /// so 0x8001 gives true and 0x0001 false; no reply, or a reply of another type, counts as
        /// false.
        /// </summary>
        private async Task<bool> IsConnectedDriveBleEnabled(int address)
        {
            var msg = _builder.ReadParameterValue(address, 0, 0, 255);
            var reply = await App.CommsConnection.SendAndReceiveMessage(msg, 1000) as OptiBus_Get_ParameterMessageReply;
            if (reply == null)
            {
                return false;
            }
            return (reply.LowerLimit & 0x8000) != 0;
        }

        internal async Task<DriveDetails> GetDriveDetails(int address)
        {
            (DriveTypeEnum driveTypeEnum, int driveTypeCode) = await SendHandShake(address);

            // A failed handshake returns (None, -1), so either check catches it and no further
            // messages are sent.
            if (driveTypeEnum == DriveTypeEnum.None || driveTypeCode < 0)
            {
                return null;
            }
            // This flag feeds both the rating-info parse and the drive-definition lookup.
            var isBleSupported = await IsConnectedDriveBleEnabled(address);

            RatingInfoReplyObject ratingInfo = await GetRatingInfo(driveTypeEnum, address, driveTypeCode, isBleSupported);

            if (ratingInfo == null)
            {
                return null;
            }
            int defaultParameterIndex = -1;
            OptiBus_Get_ParameterMessageReply defaultParam;
            // Reads parameter (0, 0, 10) on E drives and (0, 0, 17) otherwise; the index stays -1
            // if no usable reply arrives.
            var getDefaultParamIndexMsg = _builder.ReadParameterValue(address, 0, 0,
                driveTypeEnum == DriveTypeEnum.Edrive ? 10 : 17); ;
            defaultParam = await App.CommsConnection.SendAndReceiveMessage(getDefaultParamIndexMsg, 1000)
                              as OptiBus_Get_ParameterMessageReply;
            if (defaultParam != null)
            {
                defaultParameterIndex = defaultParam.ParameterValue;
            }

            // Output phase text is taken from the type string: any string containing '1ph' is
            // single phase, and all others are three phase.
            ratingInfo.outphase = ratingInfo.driveTypeString.Contains("1ph") ? "1ph" : "3ph";
            // A null definition leads to NotSupported below.
            var driveDef = _myParameterHelper.GetDriveDefinition(ratingInfo.driveTypeString, ratingInfo.softWareVersion,
                            ratingInfo.driveCode, isBleSupported, defaultParameterIndex);

            // Check its address
            if (address == 85) //default address
            {
                // A drive still at the default address 85 is asked for its configured address, and
                // every later query uses the result. This runs before the null check, so
                // GetAddressFromDrive falls back to fixed parameter indexes when driveDef is null.
                address = await GetAddressFromDrive(85, ratingInfo.driveEnumType, driveDef);
            }

            if (driveDef != null)
            {
                //Check that we are actually supporting this....
                var driveCodeObject = GetDriveCodeInfo(driveDef, ratingInfo.driveCode);
                // The rating code reported by the drive must match a code listed in the
                // definition; otherwise the drive is reported as unsupported.
                if (driveCodeObject == null)
                {
                    return NotSupported(address, ratingInfo);
                }

                // Parsing with the en-GB number format makes '.' the decimal separator whatever
                // the device culture, so '0.75' reads as 0.75 everywhere.
                double outputPowerDouble = ratingInfo.iskW ?
                    double.Parse(driveCodeObject.power_kW, new CultureInfo("en-Gb").NumberFormat)
                    : double.Parse(driveCodeObject.power_HP, new CultureInfo("en-Gb").NumberFormat);
                ratingInfo.voltage = ratingInfo.iskW ?
                                                        driveCodeObject.voltage_kW.ToString()
                                                        : driveCodeObject.voltage_HP.ToString();

                var powerUnit = ratingInfo.iskW
                                  ? Globalisation.Resource.Generic_kW
                                  : Globalisation.Resource.Generic_HP;
                // The phase count comes from bit 0x40 of the parsed drive code, so 0x4A gives '1'
                // and 0x0A gives '3'. Power is shown with at most two decimals, so 4.0 becomes '4'
                // and 0.37 stays '0.37'.
                var detail = GenerateDetail(ratingInfo.voltage, ((DDF_functions.ParseHexValue(driveCodeObject.code) & 0x40) != 0 ? 1 : 3).ToString(),
                                                                outputPowerDouble.ToString("0.##"), powerUnit);

                string driveName = "";
                // The name is read only for definitions whose first parameter set supports bulk
                // transfer; otherwise DriveName stays empty.
                if(driveDef.paramSet[0].supportsBulkTransfer)
                {
                    //BulkTransfer. use old method
                    driveName = await GetDriveName(address, ratingInfo.driveEnumType);
                }

                //Now we know what we have lets go about finding out what plc is available
                var plcStatus = await _myPLCHelper.IsPLCProgramPresent(address, driveTypeEnum);

                //Now we have the address, get the Scope Data
                var scopeSupported = await _myScopeHelper.ScopeDataAvailable(address, driveDef);

                //let's also get the drive serial number
                string serialNumber = await GetDriveSerialNumber(address);

                //Trip info
                bool isTripped = await GetIsDriveTripped(address);

                // DefaultParameterIndex is taken from the definition rather than from the value
                // read above, and OutPhase from the definition rather than from
                // ratingInfo.outphase.
                var returnDrive = new DriveDetails()
                {
                    SerialNumber = serialNumber,
                    Address = address,
                    DriveFirmwareVersion = ratingInfo.softWareVersion,
                    DriveType = ratingInfo.driveEnumType,
                    DriveTypeNumber = ratingInfo.driveTypeNumber,
                    DisplayName = $"FS{ratingInfo.driveSize}{" "}{ratingInfo.driveTypeString}",
                    Detail = detail,
                    DrivesSpecificIcon = "Composite_GenDrive.png",
                    IconSource_2 = "Composite_GenDrive.png",
                    DriveTypeName = ratingInfo.driveTypeString, //This used for PLC Transfer
                    OutPhase = driveDef.outputPhases,
                    InPhase = ratingInfo.InPhase,
                    DriveRatingCode = ratingInfo.driveCode,
                    IsKw = ratingInfo.iskW,
                    PowerRating = outputPowerDouble,
                    HasPLCProgram = plcStatus.HasPLCCode,
                    IsPLCProgramUnLocked = plcStatus.IsUnlocked,
                    SupportsPLC = plcStatus.PLCSupport,
                    DriveSize = int.Parse(ratingInfo.driveSize),
                    DriveDescription = GenerateDriveDescription(ratingInfo.driveTypeString, detail, ratingInfo.softWareVersion,
                                                                scopeSupported.HasScopeData),
                    DefaultParameterIndex = driveDef.defaultParameterIndex,
                    DriveName = driveName,
                    HasScopeData = scopeSupported.HasScopeData,
                    SupportsScope = scopeSupported.DriveSupportsScope,
                    DriveDefinition = driveDef,
                    IsTripped = isTripped,
                    IsOnline = true
                };
                // Set after construction because GetTripStringFromDdf reads DriveDefinition from
                // the finished object.
                returnDrive.DriveTripCodes = GetTripStringFromDdf(returnDrive);
                return returnDrive;
            }
            else
            {
                return NotSupported(address, ratingInfo);
            }
        }

        private DriveDetails NotSupported(int address, RatingInfoReplyObject ratingInfo)
        {
            // Records the unsupported drive's type code, firmware version and rating code as an
            // analytics event before returning.
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("UnsupportedDrive", new Dictionary<string, string> {
                        { "Drive Type code", $"{ratingInfo.driveTypeNumber}"},
                        { "Firmware version", $"{ratingInfo.softWareVersion}"},
                        { "Drive Rating code", $"{ratingInfo.driveCode}"},
                    });
            // An empty type string means the drive type itself is unknown, so the generic
            // not-supported name is shown with no detail; otherwise the type is shown with a
            // software-not-supported detail.
            return new DriveDetails
            {
                Address = address,
                DriveFirmwareVersion = ratingInfo.softWareVersion,
                DriveRatingCode = ratingInfo.driveCode,
                IconSource_2 = "Composite_GenDrive.png",
                DisplayName = ratingInfo.driveTypeString == "" ? Globalisation.Resource.Generic_DriveNotSupported : ratingInfo.driveTypeString,
                Detail = ratingInfo.driveTypeString == "" ? "" : Globalisation.Resource.Generic_DriveSoftwareNotSupported
            };
        }

        /// <summary>
        /// Maps the drive type to the parameter holding the default index (17 for P and V drives,
        /// 10 for E drives) and reads (0, 0, that index). None, any other type value and a missing
        /// reply all give 0, unlike the -1 fallback in GetDriveDetails.
        /// </summary>
        private async Task<int> GetDefaultParameterIndex(int address, DriveTypeEnum driveType)
        {
            int defaultParameterIndex = 0;
            int DriveIndex = 0;
            switch (driveType)
            {
                case DriveTypeEnum.Pdrive:
                case DriveTypeEnum.Vdrive:
                    DriveIndex = 17;
                    break;
                case DriveTypeEnum.Edrive:
                    DriveIndex = 10;
                    break;
                case DriveTypeEnum.None:
                    return defaultParameterIndex;
            }
            // Catches enum values not listed in the switch, which leave DriveIndex at 0.
            if (DriveIndex == 0)
            {
                return defaultParameterIndex;
            }
            var getDefaultParamIndexMsg = _builder.ReadParameterValue(address, 0, 0, DriveIndex);
            var defaultParameterIndexReply = await App.CommsConnection.SendAndReceiveMessage(getDefaultParamIndexMsg, 1000)
                              as OptiBus_Get_ParameterMessageReply;
            if (defaultParameterIndexReply != null)
            {
                defaultParameterIndex = defaultParameterIndexReply.ParameterValue;
            }
            return defaultParameterIndex;
        }

        private async Task<bool> GetIsDriveTripped(int address)
        {
            var statusMessage = _builder.DriveStatusRequest(address);

            var statusMessageReply = await App.CommsConnection.SendAndReceiveMessage(statusMessage, 1000)
                              as OptiBusStatusMessageReply;

            // Tripped means bit 1 (value 2) of the drive state is set, so a state of 3 is tripped
            // and 1 is not; no reply counts as not tripped.
            return (statusMessageReply != null && (statusMessageReply.getDriveStateInt() & 2) != 0);
        }

        private async Task<string> GetDriveSerialNumber(int address)
        {
            // Reads parameter (0, 30, 0) and joins five masked reply fields as zero-padded
            // decimals of widths 2, 4, 2, 1 and 2.
            var serialNumberMsg = _builder.ReadParameterValue(address, 0, 30, 0);
            var serialNumberReply = await App.CommsConnection.SendAndReceiveMessage(serialNumberMsg, 1000)
                              as OptiBus_Get_ParameterMessageReply;
            if (serialNumberReply == null)
            {
                return "";
            }
            // For example, ParameterValue 12, UpperLimit 345, LowerLimit 7, boundary 1 and symbol
            // 9 give "12"+"0345"+"07"+"1"+"09" = "12034507109". The D formats set only a minimum
            // width, so a masked value of 255 still prints three digits.
            return (serialNumberReply.ParameterValue & 0xFF).ToString("D2") +
                                (serialNumberReply.UpperLimit & 0xFFFF).ToString("D4") +
                                (serialNumberReply.LowerLimit & 0xFF).ToString("D2") +
                                (serialNumberReply.getBoundary & 0xF).ToString("D1") +
                                (serialNumberReply.getDisplaySymbol & 0xFF).ToString("D2");

        }

        /// <summary>
        /// Compares each listed code, parsed from hex text, with the numeric rating code from the
        /// drive, and returns the first match in the first parameter set, or null when none
        /// matches.
        /// </summary>
        public driveCodeType GetDriveCodeInfo(DriveDefinition driveDef, int driveCode)
        {
            //Find the correct drivecode
            return driveDef.paramSet[0].driveCode.FirstOrDefault(code => (DDF_functions.ParseHexValue(code.code) == driveCode));
        }

        /// <summary>
        /// Normalises the pieces before joining them: 'ph' is removed from the phase and 'V' is
        /// added to the voltage if absent. So ("230", "1ph", "0.75", "kW") gives "230V 1~ 0.75kW",
        /// and passing "230V" does not double the unit.
        /// </summary>
        public string GenerateDetail(string voltage, string inPhase, string outputPower, string powerUnit)
        {
            //Remove characters to avoid duplication
            if (inPhase.Contains("ph"))
            {
                inPhase = inPhase.Replace("ph", "");
            }

            //Add characters to ensure they are there
            if (!voltage.Contains("V"))
            {
                voltage += "V";
            }
            return $"{voltage} {inPhase}~ {outputPower}{powerUnit}";
        }

        /// <summary>
        /// Rebuilds the rating text for an existing drive from a drive-code entry, choosing the kW
        /// or HP voltage and power by drive.IsKw. The unit comes from drive.PowerUnit in both
        /// cases, and the power text is passed as stored in the definition, not reformatted.
        /// </summary>
        internal string GenerateDetail(driveCodeType driveCodeObject, DriveDetails drive)
        {
            string voltage;
            string inPhase = ((DDF_functions.ParseHexValue(driveCodeObject.code) & 0x40) != 0 ? 1 : 3).ToString();
            string outputPower;
            string powerUnit;
            if (drive.IsKw)
            {
                voltage = driveCodeObject.voltage_kW.ToString();
                outputPower = driveCodeObject.power_kW;
                powerUnit = drive.PowerUnit;
            }
            else
            {
                voltage = driveCodeObject.voltage_HP.ToString();
                outputPower = driveCodeObject.power_HP;
                powerUnit = drive.PowerUnit;
            }
            return GenerateDetail(voltage, inPhase, outputPower, powerUnit);
        }

        /// <summary>
        /// Builds four lines separated by CRLF: type, rating detail, firmware with two decimals
        /// (1.5 becomes 'V1.50') and a yes/no for scope data.
        /// </summary>
        public string GenerateDriveDescription(string driveTypeString, string detail, decimal softwareVersion, bool isScopeData)
        {
            return $"{Globalisation.Resource.DriveDescription_DriveType}{driveTypeString}\r\n" +
                           $"{Globalisation.Resource.DriveDescription_DriveRating}{detail}\r\n" +
                           $"{Globalisation.Resource.DriveDescription_FirmwareVersion} V{softwareVersion:F2}\r\n" +
                           $"{Globalisation.Resource.DriveDescription_ScopeData}{(isScopeData ? Globalisation.Resource.Generic_Yes_string : Globalisation.Resource.Generic_No_string)}";
        }

        /// <summary>
        /// Tries up to three reads of the address parameter at the given address and returns the
        /// first value that differs from 85; if every attempt fails or still reports 85, 85 is
        /// returned.
        /// </summary>
        private async Task<int> GetAddressFromDrive(int address, DriveTypeEnum driveEnumType, DriveDefinition Ddef)
        {
            const int defaultAddress = 85;
            int returnAddress = defaultAddress;
            int attempt = 0;
            while (attempt < 3)
            {
                int indexLevel1 = 0;
                int indexLevel2 = 0;
                // Without a definition, fixed indexes are used, (36, 0) for E drives and (5, 1)
                // for the others; with one, the address parameter is located in it.
                if (Ddef == null)
                {
                    if (driveEnumType == DriveTypeEnum.Edrive)
                    {
                        indexLevel1 = 36;
                    }
                    else // power
                    {
                        indexLevel1 = 5; // address
                        indexLevel2 = 1;
                    }
                }
                else
                {
                    GetAddressParameterIndexs(driveEnumType, Ddef, out indexLevel1, out indexLevel2);
                }
                var addrByteMsg = _builder.ReadParameterValue(address, indexLevel1, indexLevel2, 0);
                var addrReply = await App.CommsConnection.SendAndReceiveMessage(addrByteMsg, 1000)
                                as OptiBus_Get_ParameterMessageReply;
                if (addrReply != null)
                {
                    if (driveEnumType == DriveTypeEnum.Edrive)
                    {
                        // E drives keep the address in the low byte of the value, so 0x0103 gives
                        // 3; other drives use the whole value.
                        returnAddress = addrReply.ParameterValue & 0xFF;
                    }
                    else
                    {
                        returnAddress = addrReply.ParameterValue;
                    }
                    if (returnAddress != defaultAddress)
                    {
                        return returnAddress;
                    }
                }
                attempt++;
            }
            return returnAddress;
        }

        /// <summary>
        /// Scans the groups of the first parameter set for the first range flagged as the address
        /// parameter, found directly or as a component of a composite. For E drives only ind1 is
        /// set, to the parameter number; for other drives ind1 is the group number and ind2 the
        /// parameter number. A composite match sets ind1 to the composite's number, and both stay 0
        /// when nothing is flagged.
        /// </summary>
        public void GetAddressParameterIndexs(DriveTypeEnum driveEnumType, DriveDefinition ddef, out int ind1, out int ind2)
        {     
            ind1 = 0;
            ind2 = 0;
            foreach (var groups in ddef.paramSet[0].groups)
            {

                foreach (var parameters in groups.Items)
                {
                    if (parameters is rangeType range)
                    {
                        if (range.isAddressParam)
                        {
                            if (driveEnumType == DriveTypeEnum.Edrive)
                            {
                                ind1 = range.paramNumber;
                                break;
                            }
                            ind1 = groups.groupNumber;
                            ind2 = range.paramNumber;
                            // This break leaves only the items loop; the group loop below stops
                            // once ind1 is non-zero.
                            break;
                        }
                    }
                    else if (parameters is compositeParameterType composites)
                    {
                        foreach (var comps in composites.components)
                        {
                            if (comps.Item is rangeType range1)
                            {
                                if (range1.isAddressParam)
                                {
                                    ind1 = composites.paramNumber;
                                    // This break leaves only the components loop, so later items
                                    // in the same group are still examined.
                                    break;
                                }
                            }
                        }
                    }
                }
                if (ind1 != 0)
                {
                    // We have found the address info
                    break;
                }
            }
        }

        /// <summary>
        /// Sends the ID handshake and returns the drive type enum and numeric type from the reply;
        /// no reply, or a reply of another type, gives (None, -1).
        /// </summary>
        private async Task<Tuple<DriveTypeEnum, int>> SendHandShake(int address)
        {
            var returnValue = await App.CommsConnection.SendAndReceiveMessage(_builder.IdHandshakeMessage(address, 0x40, 0x60, 0x60), 1000) as OptiBusIdHandshakeMessageReply;
            if (returnValue != null)
            {
                return Tuple.Create(returnValue.GetDriveTypeEnum, returnValue.GetDriveType);
            }
            return Tuple.Create(DriveTypeEnum.None, -1);
        }

        private async Task<RatingInfoReplyObject> GetRatingInfo(DriveTypeEnum driveType, int address, int driveTypeCode, bool isBleSupported)
        {
            RatingInfoReplyObject ratingInformation = null;
            OptiBusMessage msg;
            // The request depends on the handshake type: E drives get the E-drive rating request,
            // and all others get the P-drive one.
            msg = driveType == DriveTypeEnum.Edrive ?
                        _builder.RatingInfoMessage_E_drive(address) :
                        _builder.RatingInfoMessage_P_drive(address);
            var returnedMsg = await App.CommsConnection.SendAndReceiveMessage(msg, 1000);
            // Both rating parsers take the default parameter index, which is read here by drive
            // type.
            var defaultParameterIndex = await GetDefaultParameterIndex(address, driveType);

            // Parsing follows the reply's actual type, and driveEnumType is set here only for the
            // P-drive reply. A reply of neither type leaves the result null, so GetDriveDetails
            // returns null.
            if (returnedMsg is OptiBusRatingInfo_P_drive_MessageReply ratingInformation_P_d_returned)
            {
                ratingInformation = ratingInformation_P_d_returned.getAllRatingInfo(driveTypeCode, isBleSupported, defaultParameterIndex);
                ratingInformation.driveEnumType = driveType;
            }
            if (returnedMsg is OptiBusRatingInfo_E_drive_MessageReply ratingInformation_E_d_returned)
            {
                ratingInformation = ratingInformation_E_d_returned.getAllRatingInfo(driveTypeCode, isBleSupported, defaultParameterIndex);
            }
            return ratingInformation;
        }

        /// <summary>
        /// Picks the monitor definition whose language matches the display language, falling back
        /// to the first one. It then returns the lookup entries of the first list-monitor option
        /// whose display format has a lookup table, or null when no option has one.
        /// </summary>
        private static displayFormatLookupEntry[] GetTripStringFromDdf(DriveDetails drive)
        {
            //Let's get the Drive Trip reasons from the current Ddf
            //Store this in the drive Info
            // Let's go find the Trip string...
            monitorDefinition reqdMonitorDefinition = drive.DriveDefinition.monitor[0];
            foreach (monitorDefinition monitorDef in drive.DriveDefinition.monitor)
            {
                if (monitorDef.language == Helpers.Settings.DisplayLanguage)
                {
                    reqdMonitorDefinition = monitorDef;
                    break;
                }
            }
            // now we have the monitor of interest... take the first lookup table
            return reqdMonitorDefinition.Items
                                            .OfType<listMonitorType>()
                                            .SelectMany(item => item.option, (item, listMonOptions) => new { item, listMonOptions })
                                            .Where(a => a.listMonOptions.displayFormat != null)
                                            .Where(a => a.listMonOptions.displayFormat.lookup != null)
                                            .Select(a => a.listMonOptions.displayFormat.lookup.lookupEntry)
                                            .FirstOrDefault();
        }

        /// <summary>
        /// Reads parameter sets 253 and 254 with the E- or P-drive bulk-read request and
        /// concatenates the decoded text of each bulk-read reply in that order; a missing reply
        /// contributes nothing.
        /// </summary>
        public async Task<string> GetDriveName(int address, DriveTypeEnum driveType)
        {
            string returnID = "";
            List<OptiBusMessage> msgs = new List<OptiBusMessage>();
            if (driveType == DriveTypeEnum.Edrive)
            {
                msgs.Add(_builder.ParameterSetRead_E_drive(address, 253));
                msgs.Add(_builder.ParameterSetRead_E_drive(address, 254));
            }
            else
            {
                msgs.Add(_builder.ParameterSetRead_P_drive(address, 253));
                msgs.Add(_builder.ParameterSetRead_P_drive(address, 254));
            }
            foreach (var msg in msgs)
            {
                var reply = await App.CommsConnection.SendAndReceiveMessage(msg, 1000);
                if (reply is OptiBusParameterBulkReadMessageReply driveIdStringChunk)
                {
                    returnID += new Parameter_Helper().GetString(driveIdStringChunk.GetRawData());
                }
            }
            // A name containing 'ÿ' is discarded, and an empty name is returned.
            if (returnID.Contains("ÿ"))
            {
                returnID = "";
            }
            return returnID;
        }
    }

}
