using System;

using WelriVik.Parameter;

namespace WelriVik.optibus
{
    public class DriveTypeCode
    {
        /// <summary>
        /// Looks up the drive id that matches the given drive type code in the drive definitions
        /// </summary>
        /// <returns>example: "FS53"</returns>
        public static string GetDriveType(int driveTypeCode, decimal firmwareVersion, int driveRatingCode, bool? isBleBuiltIn, int defaultParameterIndex)
        {
            String result = "";
            // The order of the definitions list matters. A later match overwrites result unless an
            // earlier branch has already returned.
            foreach (DdfQuickRead def in App.DriveDefinitionsList)
            {
                // This is set only when the definition pins a default parameter index and that
                // index matches the caller's.
                bool forceReturnOnThisValueAndParametersIndex = false;
                // A null isBleBuiltIn means the BLE flag is not used to filter definitions.
                if (isBleBuiltIn != null && def.IsBleBuiltIn != isBleBuiltIn)
                {
                    // if the isBleBuiltIn does not match, then the method will assume its the wrong drive, and continue looking in the loop
                    continue;
                }
                if (def.DefaultParameterIndex != -1)
                {
                    // if the default parameter index does not match, then the method will assume its the wrong drive, and continue looking in the loop
                    if (def.DefaultParameterIndex != defaultParameterIndex)
                    {
                        // if the default parameter index does not match
                        continue;
                    }
                    else
                    {
                        // force return, as we have found the only matching model and ignore other matches
                        forceReturnOnThisValueAndParametersIndex = true;
                    }
                }

                // Codes with both 0xF000 and 0x000F set must match exactly and also need a
                // matching firmware and rating to return early.
                if ((driveTypeCode & 0xF00F) == 0xF00F)
                {
                    if (def.DriveTypeCode == driveTypeCode)
                    {
                        result = def.DriveId;
                        if (firmwareVersion == def.FirmwareVersion)
                        {
                            // hex string to decimal
                            foreach (driveCodeType driveCode in def.Definition.paramSet[0].driveCode)
                            {
                                // Rating codes are held as hex strings in the definition, so they
                                // are parsed before being compared.
                                if (DDF_functions.ParseHexValue(driveCode.code) == driveRatingCode)
                                {
                                    return def.DriveId;
                                }
                            }
                        }
                    }
                }
                else if ((driveTypeCode & 0xF000) == 0x1000)
                {
                    // Codes in the 0x1XXX family ignore the lowest nibble. For example, 0x1234
                    // matches a definition code of 0x1230.
                    if ((def.DriveTypeCode & 0xFFF0) == (driveTypeCode & 0xFFF0))
                    {
                        result = def.DriveId;
                        if (firmwareVersion == def.FirmwareVersion)
                        {
                            // hex string to decimal
                            foreach (driveCodeType driveCode in def.Definition.paramSet[0].driveCode)
                            {
                                if (DDF_functions.ParseHexValue(driveCode.code) == driveRatingCode)
                                {
                                    // An early return needs either no default parameter index (0
                                    // or below) or a pinned index on this definition that matched.
                                    if (defaultParameterIndex <= 0)
                                    {
                                        return def.DriveId;
                                    }
                                    else if (forceReturnOnThisValueAndParametersIndex == true)
                                    {
                                        return def.DriveId;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (def.DriveTypeCode == driveTypeCode)
                    {
                        if (forceReturnOnThisValueAndParametersIndex == true)
                        {
                            // force return, as we have found the only matching model and ignore other matches
                            return def.DriveId;
                        }
                        // Without a pinned index, the last matching definition in the list wins.
                        result = def.DriveId;
                    }
                }
            }
            // This is the last partial match, or an empty string when nothing matched.
            return result;
        }
        /// <summary>
        /// Finds the drive type code for the program's drive and firmware. An exact drive file
        /// version match is preferred; otherwise the highest non-negative file version is used.
        /// Returns -1 when nothing matches.
        /// </summary>
        public static int GetDriveCode(ParamProgram data)
        {
            DdfQuickRead ddf_data = null;
            foreach (DdfQuickRead def in App.DriveDefinitionsList)
            {
                if (data.driveParameterSet.DriveType == def.DriveId &&
                    data.driveParameterSet.DriveVersion == def.FirmwareVersion)
                {
                    if (data.driveParameterSet.DriveFileVersion == def.DriveFileVersion)
                    {
                        ddf_data = def;
                        break;
                    }
                    else if (ddf_data == null && def.DriveFileVersion >= 0)
                    {
                        ddf_data = def;
                    }
                    else if (ddf_data != null && def.DriveFileVersion > ddf_data.DriveFileVersion)
                    {
                        ddf_data = def;
                    }
                }
            }
            if (ddf_data != null)
            {
                return ddf_data.DriveTypeCode;
            }
            return -1;
        }
    }
}
