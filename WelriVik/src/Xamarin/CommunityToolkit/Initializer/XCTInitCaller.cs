/*
 * Exists only to call Helpers.XCT.Init from the Community Toolkit initializer namespace.
 */
namespace Xamarin.CommunityToolkit.Initializer
{
    internal sealed class XCTInitCaller
    {
        public void CallInit()
        {
            Helpers.XCT.Init();
        }
    }
}
