/*
 * Builds the two word arrays that a copy-stick bulk write sends to a drive: one holding each
 * parameter's current raw value and one holding its internal default. Both arrays share one
 * layout. A header of drive identity words comes first, then parameter words, then a visibility
 * bitmask and the packed drive name. A complemented sum over the parameter section follows, and a
 * complemented sum over the whole block sits in the last word. Edrive and ADrive differ only in
 * offsets and header packing. All work happens in one static call that reads a DriveDetails.
 */
using WelriVik.Communications;
using WelriVik.OptibusMessageHelpers;
using WelriVik.Parameter;
using WelriVik.Screens;
using System.Globalization;

namespace WelriVik.CopyStick
{
    internal class CopystickTransferArrayFromParamFile {

        internal static TransferValuesToWrite GetValuesToWrite(DriveDetails driveToWrite)
        {
            var searchHelper = new SearchForDriveHelper();
            var drCodeInfo = searchHelper.GetDriveCodeInfo(driveToWrite.DriveDefinition, driveToWrite.DriveRatingCode);

            int drRatingCode = driveToWrite.DriveRatingCode;

            // the number of parameters to be written using a bulk transfer (down to the drive).
            // the drive will derive the size of the responses to cover this number of parameters.
            int DriveTypeSpecificEndIndex = driveToWrite.DriveType == DriveTypeEnum.Edrive ? 15 : 39;

            // include all responses up to the number of parameters specified by _DriveTypeSpecificEndIndex (+1 for zero-based offset)
            int arrayLength = (DriveTypeSpecificEndIndex + 1) * 8;

            // Edrive arrays have 16*8 = 128 words and ADrive arrays have 40*8 = 320. Both start
            // zeroed, so unwritten slots stay zero and the += packing of the mask and name below
            // starts from zero.
            var newDriveVals = new ushort[arrayLength];
            var userDefaults = new ushort[arrayLength];

            if (driveToWrite.DriveType == DriveTypeEnum.Edrive)
            {
                // Edrive special values
                int motorTypeNumber = driveToWrite.DriveDefinition.driveCommsProtocol == "E3" ? driveToWrite.DriveTypeNumber & 0xF : 0;
                // With the E3 protocol, DriveTypeNumber 0x0203 gives hardware 2 and motor type 3.
                // With any other protocol it gives hardware 3 (the low byte) and motor type 0.
                int hardwareTypeNumber = driveToWrite.DriveDefinition.driveCommsProtocol == "E3" ? driveToWrite.DriveTypeNumber >> 8 : driveToWrite.DriveTypeNumber & 0xFF;
                newDriveVals[0] = userDefaults[0] = (ushort)hardwareTypeNumber;
                newDriveVals[1] = userDefaults[1] = (ushort)drRatingCode;
                // The rating's power string is parsed with the invariant culture, scaled by 100
                // and truncated, so "7.5" becomes 750. The kW or HP column is chosen by IsKw.
                newDriveVals[2] = userDefaults[2] = (ushort)((driveToWrite.IsKw ? double.Parse(drCodeInfo.power_kW, NumberStyles.Any, CultureInfo.InvariantCulture) : double.Parse(drCodeInfo.power_HP, NumberStyles.Any, CultureInfo.InvariantCulture)) * 100);
                newDriveVals[3] = userDefaults[3] = (ushort)(driveToWrite.DriveFirmwareVersion * 100);
                newDriveVals[5] = userDefaults[5] = (ushort)(driveToWrite.DriveFirmwareVersion * 100);
                // The high byte holds the default parameter index's low byte, and the low byte is
                // 1 for HP or 0 for kW. For example, index 3 in HP gives 0x0301.
                newDriveVals[7] = userDefaults[7] = (ushort)(((driveToWrite.DefaultParameterIndex & 0xFF) << 8) + (driveToWrite.IsKw ? 0 : 1));
                newDriveVals[9] = userDefaults[9] = (ushort)motorTypeNumber;
            }
            else
            {
                // ADrive special values
                int hardwareTypeNumber = driveToWrite.DriveTypeNumber >> 8;
                newDriveVals[0] = userDefaults[0] = (ushort)hardwareTypeNumber;
                newDriveVals[1] = userDefaults[1] = (ushort)drRatingCode;
                // Slot 2 keeps the whole DriveTypeNumber truncated to 16 bits, while slot 0 keeps
                // only the part above its low byte.
                newDriveVals[2] = userDefaults[2] = (ushort)(driveToWrite.DriveTypeNumber);
                newDriveVals[3] = userDefaults[3] = (ushort)(driveToWrite.DriveFirmwareVersion * 100);
                newDriveVals[5] = userDefaults[5] = (ushort)(driveToWrite.DriveFirmwareVersion * 100);
                // ADrive packs the unit flag as 0x100 for HP, then adds the default parameter
                // index's low byte (no index, -1, gives 0xFF and leaves the unit flag alone).
                newDriveVals[7] = userDefaults[7] = (ushort)((driveToWrite.IsKw ? 0 : 0x100) + (driveToWrite.DefaultParameterIndex & 0xFF));
                newDriveVals[8] = userDefaults[8] = (ushort)((driveToWrite.IsKw ? double.Parse(drCodeInfo.power_kW, NumberStyles.Any, CultureInfo.InvariantCulture) : double.Parse(drCodeInfo.power_HP, NumberStyles.Any, CultureInfo.InvariantCulture)) * 100);
            }
            // Add drive parameters

            int i = 0;
            const int DefaultBulkTransferSize = 10;
            int parameterResponseStart = DefaultBulkTransferSize;
            // The visibility mask words begin 10 past this value, at word 91 for Edrive or 266 for
            // ADrive.
            int visiMaskStart = driveToWrite.DriveType == DriveTypeEnum.Edrive ? 81 : 256;

            foreach (var group in driveToWrite.GroupParameters)
            {
                // Read-only groups are skipped entirely, so their slots stay zero and they add no
                // visibility bits.
                if (group.isReadOnlyGroup)
                {
                    continue;
                }

                foreach (Parameter.Parameter p in group.driveParams)
                {
                    if (driveToWrite.SupportsBulkTransfer)
                    {
                        // Each value lands at 10 + BulkTransferIndex, so the drive's index fixes
                        // its position rather than the iteration order.
                        newDriveVals[parameterResponseStart + p.BulkTransferIndex] = (ushort)p.RawCurrentValue;
                        userDefaults[parameterResponseStart + p.BulkTransferIndex] = (ushort)p.GetInternalDefault(0);

                        // A set bit marks a hidden parameter, and visible parameters add nothing
                        // to the mask.
                        ushort bitMask = 1;
                        if (p.IsVisible)
                        {
                            bitMask = 0;
                        }

                        if (driveToWrite.DriveType == DriveTypeEnum.Edrive)
                        {
                            // Edrive indices count from 1. Index 17 sets bit 0 of word 92.
                            newDriveVals[visiMaskStart + 10 + (p.BulkTransferIndex - 1) / 16] += (ushort)(bitMask << (p.BulkTransferIndex - 1) % 16);
                        }
                        else
                        {
                            // ADrive indices count from 0. Index 17 sets bit 1 of word 267.
                            newDriveVals[visiMaskStart + 10 + (p.BulkTransferIndex) / 16] += (ushort)(bitMask << (p.BulkTransferIndex) % 16);
                        }

                    }
                    else
                    {
                        // Without bulk transfer, values are packed consecutively from slot 11 in
                        // group order. Defaults stay zero here and the visibility mask is left
                        // untouched.
                        newDriveVals[11 + i] = (ushort)p.RawCurrentValue;
                        userDefaults[11 + i] = 0;
                        i++;
                    }
                }
            }

            int driveNameStart = driveToWrite.DriveType == DriveTypeEnum.Edrive ? 101 : 290;
            int j = 0;
            // Add drive name, this is packed two chars per ushort
            foreach (char ch in driveToWrite.DriveName)
            {
                // The even-position character goes in the high byte, so "AB" packs as 0x4142. An
                // odd-length name leaves the last word's low byte zero.
                newDriveVals[driveNameStart + j / 2] += (ushort)(ch * (j % 2 == 0 ? 256 : 1));
                userDefaults[driveNameStart + j / 2] += (ushort)(ch * (j % 2 == 0 ? 256 : 1));
                j++;
            }
            int parameterCrc = 0;
            int userDefaultsCrc = 0;

            // The parameter section runs from word 10 through word 120 for Edrive, or through word
            // 312 for ADrive, inclusive.
            int endOfParams = driveToWrite.DriveType == DriveTypeEnum.Edrive ? DefaultBulkTransferSize + 110 : DefaultBulkTransferSize + 302;
            for (i = DefaultBulkTransferSize; i <= endOfParams; i++)
            {
                parameterCrc += newDriveVals[i];
                userDefaultsCrc += userDefaults[i];
            }

            // The int sum is complemented and truncated to 16 bits, so a sum of 0x1234 is stored
            // as 0xEDCB.
            newDriveVals[endOfParams + 1] = (ushort)(~parameterCrc);
            userDefaults[endOfParams + 1] = (ushort)(~userDefaultsCrc);

            // calculate the overall block crcs

            parameterCrc = 0;
            userDefaultsCrc = 0;
            // This sum covers every word except the last, including the section checksum just
            // written, so it must run after that step.
            for (i = 0; i < arrayLength - 1; i++)
            {
                parameterCrc += newDriveVals[i];
                userDefaultsCrc += userDefaults[i];
            }

            newDriveVals[arrayLength - 1] = (ushort)(~parameterCrc);
            userDefaults[arrayLength - 1] = (ushort)(~userDefaultsCrc);

            // Defaults are dropped only after their checksums are computed, and the caller then
            // receives a null UserDefaults.
            if (!driveToWrite.HasUserDefaultValues)
            {
                userDefaults = null;
            }

            return new TransferValuesToWrite
            {
                ParameterValues = newDriveVals,
                UserDefaults = userDefaults,
                ArrayLength = arrayLength,
                EndIndex = DriveTypeSpecificEndIndex
            };

        }
    }
}
