// Stand-in for Xamarin.CommunityToolkit (not served by any registry). The built code calls only XCT.Init, which the
// toolkit uses to make sure its assembly is loaded; no page uses a toolkit view, so there is nothing to set up.
namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        public static void Init()
        {
        }
    }
}
