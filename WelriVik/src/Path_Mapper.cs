/*
 * Holds a virtual drive's chosen voltage and power rating, formats them for display, and combines
 * them with the size and drive codes to compute a drive code.
 */
using System.Linq;

namespace WelriVik
{
	public class VoltageInfo
	{
		internal string Voltage { get; set; }
		internal bool IsSinglePhase { get; set; }

		/// <summary>
		/// For Voltage "400" and IsSinglePhase false this yields "400V 3~".
		/// </summary>
		internal string DisplayString => Voltage + (IsSinglePhase ? "V 1~" : "V 3~");
	}

	public class PowerInfo
	{
		private string _powerRating;

		internal string PowerRating
		{
			get => _powerRating;
			// Input must use invariant formatting and is stored reformatted in the current
			// culture, so "0.75" becomes "0,75" under a comma-decimal culture; invariant rules
			// read a comma as a group separator, so "0,75" given here parses as 75.
			set => _powerRating = double.Parse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Parses with the current culture, which matches how the setter stored the text.
		/// </summary>
		internal double PowerRatingValue => double.Parse(_powerRating, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CurrentCulture);

		internal bool IskW { get; set; }

		internal string DisplayString => PowerRating + (IskW ? Globalisation.Resource.Generic_kW : Globalisation.Resource.Generic_HP);
	}

	internal class VirtualDriveSetupObject
	{
		internal string DriveType { get; set; } = string.Empty;
		internal string Size { get; set; } = string.Empty;
		internal decimal FirmwareVersion { get; set; }
		internal bool IskW { get; set; }
		internal driveCodeType[] DriveCodes;
		internal DriveDefinition DriveDef { get; set; }

		internal string PowerRating => PowerInfo == null ? "" : PowerInfo?.PowerRating;
		internal string Voltage => VoltageInfo?.Voltage;

		internal VoltageInfo VoltageInfo { get; set; }

		internal bool IsSinglePhaseIn => VoltageInfo != null && VoltageInfo.IsSinglePhase;

		internal PowerInfo PowerInfo { get; set; }

		internal int DriveCode
		{
			get
			{
				VirtualDrive_Helper helper = new VirtualDrive_Helper();
				// Size and VoltageInfo must first be set to integer text: the default empty Size
				// or a null Voltage makes int.Parse throw.
				return helper.GetDriveCode(DriveCodes, int.Parse(Size), PowerRating, IskW, int.Parse(Voltage), IsSinglePhaseIn);
			}
		}
	}
}
