using Xamarin.Essentials;
using Xamarin.Forms;

namespace WelriVik
{
    /// <summary>
    /// Helper to handle orientation of the application
    /// </summary>
    public class OrientationHelper : Iorientation
    {
        /// <summary>
        /// The platform implementation is fetched once, at construction. Every method forwards to
        /// it unchanged.
        /// </summary>
        private Iorientation orientatation_helper = DependencyService.Get<Iorientation>();

        //Forces the screen to be in landscape orientation
        public void ForceLandscape()
        {
            orientatation_helper.ForceLandscape();
        }

        //Forces the screen to be in portrait
        public void ForcePortrait()
        {
            orientatation_helper.ForcePortrait();
        }

        //sets no orientation restrictions.
        public void SetOrientionFree()
        {
            orientatation_helper.SetOrientionFree();
        }
    }
}
