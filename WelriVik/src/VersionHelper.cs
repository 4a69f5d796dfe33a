/*
 * Exposes the version string reported by the platform IVersionNumber implementation, read anew on
 * each access.
 */
using Xamarin.Forms;

namespace WelriVik
{
    class VersionHelper : IVersionNumber
    {
        public string version
        {
            get { return VersionNumber.version; }
        }
        private readonly IVersionNumber VersionNumber = DependencyService.Get<IVersionNumber>();
    }
}
