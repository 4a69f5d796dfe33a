/*
 * Answers drive-selection queries from the loaded drive definition list: drive types, firmware
 * versions for a type, and the code table of a drive definition. Power ratings, frame sizes and
 * input voltages are then drawn from that table, and GetDriveCode returns one numeric code. Each
 * table query takes earlier choices as optional filters. The rating-based queries share
 * CheckForValidPowerRating, which matches a rating string within 0.001 in kW or HP. Single-phase
 * input is read from bit 64 of the hex drive code, and the class keeps no state beyond its
 * constants.
 */
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using WelriVik.Screens;
using WelriVik.OptibusMessageHelpers;

namespace WelriVik.Parameter
{
    public class VirtualDrive_Helper
    {
        /// <summary>
        /// Two ratings count as equal when they differ by less than this, so 7.5 and 7.5004 match
        /// while 7.5 and 7.502 do not.
        /// </summary>
        private const double ToleranceConstant = 0.001;
        /// <summary>
        /// Bit tested in the parsed drive code to mark a drive with single-phase input; 64 is bit
        /// 6.
        /// </summary>
        private const int SinglePhaseInMask = 64;

        public List<string> GetDriveTypeName()
        {
            var typeName = new List<string>();

            // Sorting by Filename fixes the order, so the first file of each DriveId decides where
            // that type appears, and repeats from later files are dropped.
            var sortedList = App.DriveDefinitionsList.OrderBy(o => o.Filename).ToList();
            foreach (var dt in sortedList)
            {
                if (!typeName.Contains(dt.DriveId))
                    typeName.Add(dt.DriveId);
            }
            return typeName;
        }

        public List<string> GetSoftwareVersions(string selectedValueFromDriveTypeList)
        {
            var softwareVersions = new List<string>();
            foreach (DdfQuickRead dt in App.DriveDefinitionsList)
            {
                // With a period as decimal separator, N2 turns 1.5 into "V1.50"; a formatted
                // string already present for this type is not added again.
                if ((dt.DriveId == selectedValueFromDriveTypeList) && !softwareVersions.Contains(string.Format("V{0:N2}", dt.FirmwareVersion)))
                {
                    softwareVersions.Add(string.Format("V{0:N2}", dt.FirmwareVersion));
                }
            }
            return softwareVersions;
        }

        public DriveDefinition GetDriveDefinition(string drivetypeString, decimal softwareVersion)
        {
            Parameter_Helper helper = new Parameter_Helper();
           return helper.GetDriveDefinition(drivetypeString, softwareVersion, -1, null, -1);
        }

        public driveCodeType[] GetDriveCodes(DriveDefinition driveDef)
        {
            // Only the first parameter set's codes are used, so an empty paramSet throws here.
            return driveDef.paramSet[0].driveCode;
        }

        public List<PowerInfo> GetPowerRating(driveCodeType[] codes, bool isKw,string InputVoltage ="",bool IsSinglePhaseIn=false)
        {
            // A null or empty InputVoltage turns off the voltage and phase filter, so every code
            // with a rating in the chosen unit contributes.
            bool search = string.IsNullOrEmpty(InputVoltage);
            var retVal = new List<PowerInfo>();

            foreach (driveCodeType driveCode in codes)
            {
                PowerInfo CurrentInfo = new PowerInfo
                {
                    IskW =isKw,
                };
                
                if (isKw)
                {
                    if (!string.IsNullOrEmpty(driveCode.power_kW))
                    {
                        CurrentInfo.PowerRating = driveCode.power_kW;
                        // Duplicates are rejected by DisplayString before the voltage filter runs,
                        // so each rating appears once even when several codes carry it.
                        if (retVal.Find(x => x.DisplayString == CurrentInfo.DisplayString)==null)
                        {   
                            if (!search)
                            {
                                // The voltage is compared as text: voltage_kW 400 gives "400",
                                // which must equal InputVoltage exactly, and the single-phase bit
                                // must agree with IsSinglePhaseIn, or the code is skipped.
                                if (driveCode.voltage_kW.ToString()!=InputVoltage||(IsDriveCodeSinglePhaseIn(driveCode.code)!=IsSinglePhaseIn))
                                    continue;
                            }

                            retVal.Add(CurrentInfo);
                        } 
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(driveCode.power_HP))
                    {
                        CurrentInfo.PowerRating = driveCode.power_HP;
                        if (retVal.Find(x => x.DisplayString == CurrentInfo.DisplayString)==null)
                        {   
                            if (!search)
                            {
                                if (driveCode.voltage_HP.ToString() != InputVoltage||(IsDriveCodeSinglePhaseIn(driveCode.code)!=IsSinglePhaseIn))
                                    continue;
                            }

                            retVal.Add(CurrentInfo);
                        } 
                    }
                }

            }
            // The sort uses the numeric PowerRatingValue rather than the string, so the order of
            // the code table does not carry over.
            return retVal.OrderBy(outputPower => outputPower.PowerRatingValue).ToList();
        }

        bool IsDriveCodeSinglePhaseIn(string DriveCode)
        {
            // A parsed value of 72 (0x48) has bit 64 set and counts as single-phase; a value of 8
            // does not.
            return (DDF_functions.ParseHexValue(DriveCode) & SinglePhaseInMask) != 0;
        }

        public List<string> GetDriveSizes(driveCodeType[] codes, string powerRating, bool iskw, string InputVoltage = "",bool IsSinglePhaseIn = false)
        {
            // Unlike GetPowerRating, only an empty string turns off the voltage and phase filter;
            // null keeps it on, and no voltage text equals null.
            bool search = InputVoltage == "";
            var retVal = new List<string>();

            foreach (driveCodeType dct in codes)
            {
                bool isValidKw;
                bool isValidHp;
                // Passing false means powerRating must match. A true result, where both ratings of
                // the code are zero, skips the code, and an empty powerRating leaves both flags
                // false so nothing is added.
                if (!CheckForValidPowerRating(dct, powerRating, false, out isValidKw, out isValidHp))
                {
                    if (iskw&&isValidKw)
                    {
                        // Sizes are returned as strings, without repeats, in code-table order.
                        if (!retVal.Contains(dct.size.ToString()))
                        {
                            if (search)
                                retVal.Add(dct.size.ToString());
                            else if ((dct.voltage_kW.ToString()==InputVoltage)&&(IsDriveCodeSinglePhaseIn(dct.code)==IsSinglePhaseIn))
                                    retVal.Add(dct.size.ToString());
                        }
                    }
                    else if (isValidHp&&!iskw)
                    {   
                        if (!retVal.Contains(dct.size.ToString()))
                        {
                            if (search)
                                retVal.Add(dct.size.ToString());
                            else if ((dct.voltage_HP.ToString() == InputVoltage)&&(IsDriveCodeSinglePhaseIn(dct.code)==IsSinglePhaseIn))
                                    retVal.Add(dct.size.ToString());
                        }
                    }    
                }
            }
            return retVal;
        }

        public List<VoltageInfo> GetDriveVoltageInfo(driveCodeType[] codes, bool iskw, string powerRating = "", int size = -1)
        {
            // An empty powerRating matches every rating and a size below 1 matches every size, so
            // both filters are optional.
            bool search = powerRating == "";
            bool searchSize = (size < 1);
            var retVal = new List<VoltageInfo>();
            
            foreach (driveCodeType dct in codes)
            {
                bool isValidKw;
                bool isValidHp;
                // When search is true, the helper sets both flags and returns false without
                // parsing, so every code passes the rating test.
                if (!CheckForValidPowerRating(dct, powerRating, search, out isValidKw, out isValidHp))
                {
                    bool isValidSize = (dct.size == size) || searchSize;
                    VoltageInfo CurrentInfo = new VoltageInfo
                    {
                        IsSinglePhase = IsDriveCodeSinglePhaseIn(dct.code)
                    };

                    // Codes with a zero voltage in the chosen unit are ignored.
                    if (isValidSize && isValidKw && iskw && !(dct.voltage_kW == 0) )
                    {
                        // The repeat check tests substrings: the entry is dropped when any
                        // existing DisplayString contains the new one, so the result depends on
                        // how VoltageInfo builds that string.
                        CurrentInfo.Voltage = dct.voltage_kW.ToString();
                        //Check already exist
                        if (retVal.Find(x => x.DisplayString.Contains(CurrentInfo.DisplayString)) == null)
                        {
                            retVal.Add(CurrentInfo);
                        }
                    }
                    else if (isValidSize && isValidHp && !iskw && !(dct.voltage_HP == 0))
                    {
                        CurrentInfo.Voltage = dct.voltage_HP.ToString();
                        if (retVal.Find(x => x.DisplayString.Contains(CurrentInfo.DisplayString)) == null)
                        {
                            retVal.Add(CurrentInfo);
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns true only when both the kW and HP values of the code are near zero, which tells
        /// callers to skip it. Otherwise it returns false and sets the out flags to show whether
        /// powerRating matches the kW or HP value. The request is parsed in the current culture and
        /// table values in the invariant culture. A null table value counts as 0, and text that
        /// can't be parsed makes double.Parse throw.
        /// </summary>
        static bool CheckForValidPowerRating(driveCodeType dct, string powerRating, bool anyPowerRating, out bool isValidKw, out bool isValidHp)
        {
            double dPowerKw = 0;
            double dPowerHp = 0;
            isValidKw = anyPowerRating;
            isValidHp = anyPowerRating;

            if (anyPowerRating || string.IsNullOrEmpty(powerRating))
                return false;

            double dPowerRating = double.Parse(powerRating,NumberStyles.Any, CultureInfo.CurrentCulture);

            if (dct.power_kW != null)
                dPowerKw = double.Parse(dct.power_kW, NumberStyles.Any, CultureInfo.InvariantCulture);

            if (dct.power_HP != null)
                dPowerHp = double.Parse(dct.power_HP, NumberStyles.Any, CultureInfo.InvariantCulture);

            if (System.Math.Abs(dPowerHp) < ToleranceConstant && System.Math.Abs(dPowerKw) < ToleranceConstant)
                return true;

            // Request "7.5" against power_kW "7.5" and power_HP "10" gives isValidKw true and
            // isValidHp false.
            isValidKw = System.Math.Abs(dPowerRating - dPowerKw) < ToleranceConstant;
            isValidHp = System.Math.Abs(dPowerRating - dPowerHp) < ToleranceConstant;
            return false;
        }

        /// <summary>
        /// Returns the parsed code of the first entry that matches size, rating, unit, voltage and
        /// phase. When none matches, the code of the default-constructed driveCodeType is parsed
        /// instead.
        /// </summary>
        public int GetDriveCode(driveCodeType[] codes, int size, string myPowerRating, bool iskw, int voltage, bool is_1_phase)
        {
            driveCodeType dct = new driveCodeType();

            foreach (driveCodeType temp in codes)
            {
                bool isValidKw;
                bool isValidHp;
                if (!CheckForValidPowerRating(temp,myPowerRating,false, out isValidKw, out isValidHp))
                {
                    if (temp.size == size && isValidKw && iskw && voltage == temp.voltage_kW)
                    {
                        // continue moves to the next entry; the HP test below needs iskw to be
                        // false, so it could not match this entry anyway.
                        if (IsDriveCodeSinglePhaseIn(temp.code)!=is_1_phase)
                            continue;

                        dct = temp;
                        break;
                    }

                    if (temp.size == size && isValidHp && !iskw && voltage == temp.voltage_HP && (IsDriveCodeSinglePhaseIn(temp.code) == is_1_phase))
                    {   
                        dct = temp;
                        break;
                    }
                }
            }
            return DDF_functions.ParseHexValue(dct.code);
        }
    }
}
