using System.Diagnostics.CodeAnalysis;

namespace Xamarin.CommunityToolkit.Initializer
{
	/// <summary>
	/// Reflection call to XCT.Init() as a work-around for task AndroidEnableCommunityToolkit
	/// failing due to bad cache at build time.  See:
	/// https://github.com/xamarin/XamarinCommunityToolkit/issues/520
	/// </summary>
	internal sealed class XCTInitCaller
	{
		/// <summary>
		/// Calls XCT.Init directly so the toolkit is set up even when the build-time init task did
		/// not run.
		/// </summary>
		public void CallInit ()
		{
            Xamarin.CommunityToolkit.Helpers.XCT.Init ();
		}
	}
}
