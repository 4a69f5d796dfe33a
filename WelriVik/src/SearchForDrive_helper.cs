/*
 * Identifies the drive at a bus address through a chain of request and reply exchanges sent with
 * App.BTComms. Each exchange waits up to 1000 ms and is awaited before the next starts.
 * GetDriveDetails runs the handshake, reads rating information and looks up the matching drive
 * definition and drive code entry. It then gathers name, PLC status, scope support, serial number
 * and trip state into a DriveDetails. A failed handshake, rating read or drive code lookup yields
 * null, a missing definition yields a reduced generic entry, and every call shares the builder and
 * helpers created in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace WelriVik
{
	public class SearchForDrive_Helper
	{
		private OptiBusMessageBuilder builder;
          private PLC_helper MyPLCHelper;
          private Scope_Helper myScopeHelper;
          private Parameter_Helper myParameterHelper;

          public SearchForDrive_Helper()
		{
			builder = new OptiBusMessageBuilder();
               MyPLCHelper = new PLC_helper();
               myScopeHelper = new Scope_Helper();
               myParameterHelper = new Parameter_Helper();
     	}

          /// <summary>
          /// Returns the detail object relating to the address supplied. 
          /// The DriveDetail object will have all the details about that drive that we know from the drive plus the way we would normally display the drive
          /// </summary>
          public async Task<DriveDetails> GetDriveDetails(int address)
          {
               // A missing or unexpected reply comes back as (None, -1), which the check below
               // turns into null.
               Tuple<DriveTypeEnum, int> Handshake_Response = await SendHandShake(address);
               DriveTypeEnum DriveTypeEnum = Handshake_Response.Item1;
               int driveCode = Handshake_Response.Item2;

               //We couldn't find a way to parse the message from the drive
               if (DriveTypeEnum == DriveTypeEnum.None || driveCode < 0)
               {
                    return null;
               }

               //Request and attempt to get all the information about the drive from the drive
               RatingInfoReplyObject ratingInfo = await GetRatingInfo(DriveTypeEnum, address, driveCode);

               //We couldn't find a way to parse the message from the drive.  This shouldn't really happen since we have already been able to parse the handshake so but would possibly if the serial link lost connectivity at this state.
               if (ratingInfo == null)
               {
                    return null;
               }

               DDF_functions DDF_functions_Object = new DDF_functions();

               // Output phase is "1ph" only when the drive type string contains "1ph"; any other
               // string gives "3ph".
               ratingInfo.outphase = ratingInfo.driveTypeString.Contains("1ph") ? "1ph" : "3ph";

               //See if we have the drive definition that matches the drives reported software version.
               //We have to ask the driveString, because that contains the value telling us what software version is in the drive.
               DriveDefinition driveDef = myParameterHelper.GetDriveDefinition(ratingInfo.driveTypeString, ratingInfo.softWareVersion, ratingInfo.driveCode);
               // Address 85 is replaced by the value read from the drive's address parameter, and
               // the new address is used for every later request. If no reply gives another value,
               // it stays 85.
               if (address == 85)
               {
                    address = await getAddressFromDrive(address, ratingInfo.driveEnumType, driveDef);
               }
               //It's not there. (We don't have the OptiDrive type, the drive software version it's using, or this drive software version doesn't allow bulk reads)
               //Make a best guess at what's going on.
               // ** Basically this drive will become the FS drive used in all the displays. **
               if (driveDef == null)
               {
                    // Without a definition, only handshake and rating data are used; the PLC,
                    // scope, serial and trip queries are skipped. An empty drive type string shows
                    // the not-supported name with an empty detail; otherwise the type string is
                    // shown with a software-not-supported detail.
                    DriveDetails SearchedForDrive = new DriveDetails
                    {
                         Address = address
                         ,
                         DriveFirmwareVersion = ratingInfo.softWareVersion == "" ? "" : ratingInfo.softWareVersion
                         ,
                         DriveRatingCode = ratingInfo.driveCode
                         ,
                         IconSource_2 = "Composite_GenDrive.png"
                         ,
                         DisplayName =  ratingInfo.driveTypeString == "" ?  Globalisation.Resource.Generic_DriveNotSupported : ratingInfo.driveTypeString
                         ,
                         Detail = ratingInfo.driveTypeString == "" ? "": Globalisation.Resource.Generic_DriveSoftwareNotSupported
                    };

                    return SearchedForDrive;
               }

               // Null here means the reported drive code has no entry in the definition's first
               // parameter set.
               driveCodeType driveCodeObject = this.getDriveCodeInfo(driveDef, ratingInfo.driveCode);

               //This shouldn't happen... only because I am not sure where this sits Additionally it is caused by having a drive definition # drivecode.  
               //i.е. the drive has returned a drive code that doesnt exist int the drivedefition file.
               if (driveCodeObject == null)
               {
                    return null;
               }

               // Parsing with the en-GB culture reads "0.75" the same way on any device locale.
               // The kW or HP column follows the drive's unit flag, and a non-numeric entry
               // throws.
               double outputPowerDouble = ratingInfo.iskW ? Double.Parse(driveCodeObject.power_kW, new System.Globalization.CultureInfo("en-Gb").NumberFormat) : Double.Parse(driveCodeObject.power_HP, new System.Globalization.CultureInfo("en-Gb").NumberFormat);

               ratingInfo.voltage = ratingInfo.iskW ? driveCodeObject.voltage_kW.ToString() : driveCodeObject.voltage_HP.ToString();

               //Quick check to make sure I don't have to put a manual check in every time I use the string kw or hp.
               string UnitString = ratingInfo.iskW ? Globalisation.Resource.Generic_kW : Globalisation.Resource.Generic_HP;

               // Bit 0x40 of the hex drive code selects the input phase count: code "4A" gives 1
               // and "0A" gives 3. Power is formatted with at most two decimals, so 0.75 stays
               // "0.75" and 2.0 becomes "2", giving e.g. "230V 1~ 0.75" followed by the unit text.
               string detail = generateDetail(ratingInfo.voltage, (((DDF_functions_Object.ParseHexValue(driveCodeObject.code) & 0x40) != 0) ? 1 : 3).ToString(), outputPowerDouble.ToString("0.##"), UnitString);

               //Find out if we can use the hardware serial to BLE bulk transfer.
               bool canBulkTransfer = driveDef.paramSet[0].supportsBulkTransfer;

               //Try and find out the drive Name, if possible.
               string driveName = "";
               // Drives without bulk transfer keep an empty name.
               if (canBulkTransfer)
               {
                    driveName = await this.GetDriveName(address, ratingInfo.driveEnumType);
               }

               //Find out if the dirve has any PLC intelligence
               PLC_program_Status plcStatus = await MyPLCHelper.isPLCProgramPresent(address, DriveTypeEnum);
               //Find out if the drive has any scope data.
               ScopeSupport ScopeSupported = await myScopeHelper.scopeDataAvailable(address, driveDef);

               string SerialNumber = await getDriveSerialNumber(address);

               bool driveIsTrippedCheck = await GetIsDriveTripped(address);


               // DriveSize uses Int32.Parse, so a non-numeric size string throws. The display name
               // is "FS", the size, a space and the type string, e.g. size "2" and type "X" give
               // "FS2 X".
               DriveDetails drive = new DriveDetails
               {
                    SerialNumber = SerialNumber
                    ,
                    Address = address
                    ,
                    DriveFirmwareVersion = ratingInfo.softWareVersion
                    ,
                    DriveType = ratingInfo.driveEnumType
                    ,
                    DriveTypeNumber = ratingInfo.driveTypeNumber
                    ,
                    DisplayName = "FS" + ratingInfo.driveSize + " " + ratingInfo.driveTypeString
                    ,
                    Detail = detail
                    ,
                    Drives_Specific_Icon = "Composite_GenDrive.png"
                    ,
                    IconSource_2 = "Composite_GenDrive.png"
                    ,
                    DriveTypeName = ratingInfo.driveTypeString
                    ,
                    OutPhase = ratingInfo.outphase
                    ,
                    InPhase = ratingInfo.InPhase
                    ,
                    DriveRatingCode = ratingInfo.driveCode
                    ,
                    IsKw = ratingInfo.iskW
                    ,
                    PowerRating = outputPowerDouble
                    ,
                    HasPLCProgram = plcStatus.HasPLCCode
                    ,
                    IsPLCProgramUnLocked = plcStatus.isUnlocked
                    ,
                    SupportsPLC = plcStatus.PLCSupport
                    ,
                    DriveSize = Int32.Parse(ratingInfo.driveSize)
                    ,
                    DriveDescription = generateDriveDescription(ratingInfo.driveTypeString, detail, ratingInfo.softWareVersion, ScopeSupported.hasScopeData)
                    ,
                    SupportsBulkTransfer = canBulkTransfer
                    ,
                    DriveName = driveName
                    ,
                    HasScopeData = ScopeSupported.hasScopeData
                    ,
                    SupportsScope = ScopeSupported.driveSupportsScope
                    ,
                    Drive_Definition = driveDef
                    ,
                    IsTripped = driveIsTrippedCheck
               };

               // Trip codes are looked up after construction because GetTripStringFromDDF reads
               // Drive_Definition from the finished object.
               drive.DriveTripCodes = GetTripStringFromDDF(drive);

               return drive;
          }

          /// <summary>
          /// A status word with bit 1 (value 2) set counts as tripped: 0x0003 is tripped and 0x0001
          /// is not. No reply, or a reply of another type, gives false.
          /// </summary>
          public async Task <bool> GetIsDriveTripped (int address)
          {
               OptiBusMessage status_request = builder.DriveStatusRequest(address);
               if (await App.BTComms.SendAndReceiveMessage (status_request , 1000) is OptiBusStatusMessageReply response)
               {
                    int statusWord = response.getDriveStateInt();
                    if ((statusWord & 2) > 0)
                         return true;
                    else
                         return false;
               }
               return false;
          }

          private async Task<String> getDriveSerialNumber (int address)
          {
               // Reads group 0, parameter 30 and builds a string of at least 11 digits from five
               // reply fields padded to 2, 4, 2, 1 and 2 digits. Example: value 18, upper 1234,
               // lower 5, boundary 3 and symbol 7 give "18123405307". The widths are minimums, so
               // larger masked values lengthen the string; no reply returns an empty string.
               OptiBusMessage getsn = builder.ReadParameterValue(address, 0, 30, 0);
               if (await App.BTComms.SendAndReceiveMessage(getsn, 1000) is OptiBus_Get_ParameterMessageReply reply)
               {
                    string partNumber = (((reply.getParameterValue() & 0x00FF).ToString("D2")) + ((reply.getUpperLimit() & 0xFFFF).ToString("D4")) + ((reply.getLowerLimit() & 0x00FF).ToString("D2")) + ((reply.getBoundary() & 0x000F).ToString("D1")) + ((reply.getDisplaySymbol() & 0x00FF).ToString("D2")));


                    return partNumber;
               }
               return "";
          }

          /// <summary>
          /// Scans the first parameter set's drive codes in order; the first entry whose hex code
          /// equals driveCode wins, and null means none matched.
          /// </summary>
          public driveCodeType getDriveCodeInfo(DriveDefinition driveDef, int driveCode)
          {
               DDF_functions DDF_functions_Object = new DDF_functions();

               foreach (driveCodeType driveCodeObject in driveDef.paramSet[0].driveCode)
               {
                    if (DDF_functions_Object.ParseHexValue(driveCodeObject.code) == driveCode)
                    {
                         return driveCodeObject;
                    }
               }
               return null;
          }

          /// <summary>
          /// Strips "ph" from the phase text and appends "V" to the voltage when it is absent, e.g.
          /// ("400", "3ph", "2.2", "kW") gives "400V 3~ 2.2kW".
          /// </summary>
          public string generateDetail(string voltage, string Inphase, string outputPower, string powerUnit)
          {
               if (Inphase.Contains("ph"))
               {
                    Inphase = Inphase.Replace("ph", "");
               }

               if (!voltage.Contains("V"))
               {
                    voltage = voltage + "V";
               }

               string outputString = voltage + " " + Inphase + "~ " + outputPower + powerUnit;

               return outputString;
          }


          /// <summary>
          /// Builds the same text as the other overload, but from a definition entry and the
          /// drive's IsKw and PowerUnit. The power string is used exactly as written in the
          /// definition, without the two-decimal formatting applied in GetDriveDetails.
          /// </summary>
          public string generateDetail(driveCodeType driveCodeObject, DriveDetails drive)
          {
               DDF_functions DDF_functions_Object = new DDF_functions();

               string voltage = "";
               string Inphase = (((DDF_functions_Object.ParseHexValue(driveCodeObject.code) & 0x40) != 0) == true ? 1 : 3).ToString();
               string outputPower = "";
               string powerUnit = "";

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

               if (!voltage.Contains("V"))
               {
                    voltage = voltage + "V";
               }

               string outputString = voltage + " " + Inphase + "~ " + outputPower + powerUnit;

               return outputString;
          }
          public string generateDriveDescription(string driveTypeString, string detail, string softwareVersion, bool isScopeData)
          {
               // Four labelled lines are joined by CRLF; the firmware version gets a "V" prefix
               // and scope data shows the localised yes or no.
               return Globalisation.Resource.DriveDescription_DriveType + driveTypeString + "\r\n" + Globalisation.Resource.DriveDescription_DriveRating + detail + "\r\n" + Globalisation.Resource.DriveDescription_FirmwareVersion + "V" + softwareVersion + "\r\n" + Globalisation.Resource.DriveDescription_ScopeData + (isScopeData ? Globalisation.Resource.Generic_Yes_string : Globalisation.Resource.Generic_No_string);

          }

          /// <summary>
          /// Makes up to three reads of the drive's address parameter and returns the first reply
          /// value other than 85. After three replies of 85, or no replies, 85 is returned. The
          /// parameter location is recomputed on each attempt, with the same result each time.
          /// </summary>
          public async Task<int> getAddressFromDrive(int address, DriveTypeEnum driveEnumType, DriveDefinition Ddef)
          {
               int returnAddress = 85;

               for (int attempt = 0; attempt < 3; attempt++)
               {

                    int drAddressGroup = 0;
                    int drAddressParam = 0;
                    // Without a definition, fixed locations are used: group 36 with parameter 0
                    // for E drives, and group 5 parameter 1 otherwise.
                    if (Ddef == null)
                    {
                         if (driveEnumType == DriveTypeEnum.Edrive)
                         {
                              drAddressGroup = 36;
                         }
                         else
                         {
                              drAddressGroup = 5;
                              drAddressParam = 1;
                         }
                    }
                    else
                    {
                         // The first range parameter flagged as the address parameter decides the
                         // location. For E drives its number becomes the group with parameter 0;
                         // otherwise its group and number are used. A flagged range inside a
                         // composite makes the composite's number the group, and if nothing is
                         // flagged, group 0 parameter 0 is read.
                         foreach (groupType groupDef in Ddef.paramSet[0].groups)
                         {
                              foreach (parameterType paramDef in groupDef.Items)
                              {
                                   if (paramDef is rangeType)
                                   {
                                        rangeType paramRange = paramDef as rangeType;
                                        if (paramRange.isAddressParam)
                                        {
                                             if (driveEnumType == DriveTypeEnum.Edrive)
                                             {
                                                  drAddressGroup = paramRange.paramNumber;
                                                  break;
                                             }
                                             else
                                             {
                                                  drAddressGroup = groupDef.groupNumber;
                                                  drAddressParam = paramRange.paramNumber;
                                                  break;
                                             }
                                        }
                                   }
                                   else if (paramDef is compositeParameterType)
                                   {
                                        compositeParameterType paramComposite = paramDef as compositeParameterType;
                                        foreach (compositeParameterComponentType paramDef2 in paramComposite.components)
                                        {
                                             if ((paramDef2.Item is rangeType) && ((paramDef2.Item as rangeType).isAddressParam))
                                             {
                                                  drAddressGroup = paramComposite.paramNumber;
                                                  break;
                                             }
                                        }
                                   }
                              }
                              // The breaks above leave only the inner loops; this check stops the
                              // group scan once a non-zero group has been found.
                              if (drAddressGroup != 0)
                              {
                                   break;
                              }
                         }
                    }

                    OptiBusMessage readMessage = builder.ReadParameterValue(address, drAddressGroup, drAddressParam, 0);

                    if (await App.BTComms.SendAndReceiveMessage(readMessage, 1000) is OptiBus_Get_ParameterMessageReply reply)
                    {
                         if (driveEnumType == DriveTypeEnum.Edrive)
                         {
                              // E drives keep only the low byte, e.g. 0x0105 gives 5.
                              returnAddress = (reply.getParameterValue() & 0xff);
                         }
                         else
                         {
                              returnAddress = (reply.getParameterValue());
                         }

                         if (returnAddress != 85)
                         {
                              return returnAddress;
                         }

                    }
               }
               return returnAddress;
          }

          public async Task<Tuple<DriveTypeEnum, int>> SendHandShake(int address)
          {
               // A reply of any other type, or no reply, gives (None, -1) at the end.
               OptiBusMessage handShake = builder.IDHandshakeMessage(address, 64, 96, 96);

               if(await App.BTComms.SendAndReceiveMessage(handShake, 1000) is OptiBusIdHandshakeMessageReply handShakeResult)
               {
                    
                    return Tuple.Create(handShakeResult.getDriveType_Enum(), handShakeResult.getDriveType());
               }

               return Tuple.Create(DriveTypeEnum.None, -1);
          }

          /// <summary>
          /// The request form follows the drive type, but the reply is recognised by its own class,
          /// and an unmatched or missing reply returns null. Only the P drive branch sets
          /// driveEnumType here; the E drive branch keeps what getAllRatingInfo produced.
          /// </summary>
          public async Task <RatingInfoReplyObject> GetRatingInfo(DriveTypeEnum driveType, int address, int driveTypeCode)
          {
               OptiBusMessage RatingInfoMessage = null;
               RatingInfoReplyObject Rating_information = null;

               if (driveType == DriveTypeEnum.Edrive)
               {
                    RatingInfoMessage = builder.RatingInfoMessage_E_drive(address);
               }
               else
               {
                    RatingInfoMessage = builder.RatingInfoMessage_P_drive(address);
               }

               if (RatingInfoMessage != null)
               {
                    OptiBusMessage ratingReply = await App.BTComms.SendAndReceiveMessage(RatingInfoMessage, 1000);
                    if (ratingReply is OptiBusRatingInfo_P_drive_MessageReply P_drive_Rating)
                    {
                         Rating_information = P_drive_Rating.getAllRatingInfo(driveTypeCode);
                         Rating_information.driveEnumType = driveType;
                    }
                    else if (ratingReply is OptiBusRatingInfo_E_drive_MessageReply E_drive_Rating)
                    {
                         Rating_information = E_drive_Rating.getAllRatingInfo(driveTypeCode);
                    }
               }
               return Rating_information;
          }

          /// <summary>
          /// This method is used to get the string of possible drive errors/fault messages from the drive definition
          /// DDF
          /// </summary>
          private displayFormatLookupEntry[] GetTripStringFromDDF(DriveDetails drive)
          {
               // Falls back to the first monitor when none matches the display language; a
               // definition without monitors throws here.
               monitorDefinition monitorDef = drive.Drive_Definition.monitor[0];
               foreach (monitorDefinition monitor in drive.Drive_Definition.monitor)
               {
                    if (monitor.language == WelriVik.Helpers.Settings.DisplayLanguage)
                    {
                         monitorDef = monitor;
                         break;
                    }
               }

               // Returns the lookup entries of the first list option that has a display-format
               // lookup, or null if no list monitor provides one.
               foreach (monitorValueType item in monitorDef.Items)
               {
                    if (item is listMonitorType)
                    {
                         foreach (listOptionMonitorType option in (item as listMonitorType).option)
                         {
                              if (option.displayFormat != null && option.displayFormat.lookup != null)
                              {
                                   return option.displayFormat.lookup.lookupEntry;
                              }
                         }
                    }
               }
               return null;
          }

          /// <summary>
          /// Returns the name of the drive (as held in parameter #253/ #254, if the drive supports them), or a blank string if it does not.
          /// For BLE drives for MV and above, use the BulkTransfer Methods.
          /// This Method takes the address of the drive on the RS-485 network and the drive type.
          /// </summary>
          public async Task<string> GetDriveName(int address, DriveTypeEnum drivetype)
          {
               // Parameters 253 and 254 are read in that order and their strings concatenated; a
               // missing reply just skips that part.
               string driveName = "";

               OptiBusMessage readNameMessage_1 = null;
               List<OptiBusMessage> readNameMessages = new List<OptiBusMessage>();

               if (drivetype == DriveTypeEnum.Edrive)
               {
                    readNameMessages.Add(builder.ParameterSetRead_E_drive(address, 253));
                    readNameMessages.Add(builder.ParameterSetRead_E_drive(address, 254));
               }
               else
               {
                    readNameMessages.Add(builder.ParameterSetRead_P_drive(address, 253));
                    readNameMessages.Add(builder.ParameterSetRead_P_drive(address, 254));
               }

               foreach (OptiBusMessage readMessage in readNameMessages)
               {
                    if (await App.BTComms.SendAndReceiveMessage(readMessage, 1000) is OptiBusParameterBulkReadMessageReply nameResponse)
                    {
                         driveName = driveName + nameResponse.getString();
                    }
               }

               // A name containing ÿ anywhere is discarded entirely and returned as empty.
               if (driveName.Contains("ÿ"))
               {
                    driveName = "";
               }

               return driveName;
          }
     
     }
}
