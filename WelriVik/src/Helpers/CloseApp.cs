/*
 * Passes the close request to the platform ICloseApp from DependencyService, doing nothing when
 * none resolves.
 */
namespace WelriVik.Helpers
    {
    /// <summary>
    /// interface for close app.
    /// </summary>
    public class CloseApp : ICloseApp
        {
        ICloseApp closer = Xamarin.Forms.DependencyService.Get<ICloseApp>();

        public void CloseApplication()
            {
            closer?.CloseApplication();
            }
        }
    }
