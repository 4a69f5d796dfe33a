/*
 * Holds the choices made when setting up a virtual drive: voltage and phase, power rating with its
 * unit, size, type, firmware version and the drive definition. VirtualDriveSetupObject combines
 * the size, power, unit and voltage choices to look up the drive code from the available drive
 * codes.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace WelriVik.Screens {
    public class VoltageInfo {
        internal string Voltage { get; set; }

        internal bool IsSinglePhase { get; set; }

        internal string DisplayString {
            get {
                String theString = Voltage;

                if (IsSinglePhase) {
                    // For example, voltage "230" gives "230V 1~" for single phase and "230V 3~"
                    // otherwise.
                    theString = theString + @"V 1~";
                } else {
                    theString = theString + @"V 3~";
                }

                return theString;
            }
        }
}

public class PowerInfo {

        string _powerRating;

        internal string PowerRating {
            get { return _powerRating; }

            set {
                // Parses the text with invariant culture and stores it in the current culture,
                // e.g. "7.5" becomes "7,5" under a culture with a decimal comma.
                _powerRating = Double.Parse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.CurrentCulture);
            }
        }

        internal double PowerRatingValue {
            // Parses with the current culture to match the format the setter stored.
            get { return Double.Parse(_powerRating, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CurrentCulture); }
        }

        internal bool IskW { get; set; }

    internal string DisplayString {
            get {
                return PowerRating + (this.IskW ? WelriVik.Globalisation.Resource.Generic_kW : WelriVik.Globalisation.Resource.Generic_HP);
            }
        }
    }

    internal class VirtualDriveSetupObject {

        internal driveCodeType[] DriveCodes;

        internal decimal FirmwareVersion { get; set; }

        internal bool IskW { get; set; }

        internal DriveDefinition DriveDef { get; set; }

        internal string PowerRating {
            get {
                // Empty rather than null when no power has been chosen.
                if (PowerInfo == null) {
                    return "";
                }
                return PowerInfo.PowerRating;
            }
        }

        internal string Voltage {
            get { return VoltageInfo?.Voltage; }
        }

        internal VoltageInfo VoltageInfo { get; set; }

        internal bool IsSinglePhaseIn {
            get { return VoltageInfo != null && VoltageInfo.IsSinglePhase; }
        }

        internal PowerInfo PowerInfo { get; set; }

        internal int DriveCode {
            get {
                var helper = new WelriVik.Parameter.VirtualDrive_Helper();
                // Size and Voltage must hold integer text before this is read: int.Parse throws on
                // the empty default Size, or on a null Voltage when no VoltageInfo is set.
                return helper.GetDriveCode(DriveCodes, int.Parse(Size), PowerRating, IskW, int.Parse(Voltage), IsSinglePhaseIn);
            }
        }

        internal string DriveType { get; set; } = string.Empty;

        internal string Size { get; set; } = string.Empty;
    }
}
