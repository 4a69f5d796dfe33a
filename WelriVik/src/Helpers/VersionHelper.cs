/*
 * Returns the app version string reported by the platform IVersionNumber implementation.
 */
using Xamarin.Forms;

namespace WelriVik.Helpers
{
    class VersionHelper : IVersionNumber
    {
		IVersionNumber VersionNumber = DependencyService.Get<IVersionNumber>();
		
		public string version
		{
			get
			{
				return VersionNumber.version;
			}
		}
    }
}
