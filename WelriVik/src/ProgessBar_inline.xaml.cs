/*
 * Defines four transfer states with fixed integer values; InActive, being zero, is the enum's
 * default.
 */
using Xamarin.Forms;

namespace WelriVik
{
	public enum ProgessBar_inline_TransferStatus
	{		
		InActive=0,
		Active=1,
		Success=2,
		Failure=3		
	}
}
