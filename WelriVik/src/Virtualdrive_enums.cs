/*
 * Declares the composite-value change delegate and the kinds of drive data a PLC status can
 * report.
 */
namespace WelriVik
{
	public delegate void CompositeValueChanged(object sender, System.EventArgs e);

	public enum DataStatusPLC
	{
		NoData,
		PV_Drive,
		P_Drive,
		V_Drive,
	}
}
