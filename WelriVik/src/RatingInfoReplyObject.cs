/*
 * Property bag for drive rating details: software version, drive type as string, number and enum,
 * size, phases, kW flag, voltage and drive code. The internal constructor restricts creation to
 * this assembly, and callers fill it through the setters.
 */
namespace WelriVik
{
	public class RatingInfoReplyObject
	{
		internal RatingInfoReplyObject()
		{
		}

		public decimal softWareVersion { get; set; }

		public string driveTypeString { get; set; }

		public int driveTypeNumber { get; set; }

		public string driveSize { get; set; }

		public string outphase { get; set; }

		public string InPhase { get; set; }

		public DriveTypeEnum driveEnumType { get; set; }

		public bool iskW { get; set; }

		public string voltage { get; set; }

		public int driveCode { get; set; }
	}
}
