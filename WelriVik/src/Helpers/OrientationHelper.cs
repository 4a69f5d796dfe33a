/*
 * Passes orientation requests (force landscape, force portrait, free rotation) to the platform
 * Iorientation implementation obtained once from DependencyService when the helper is created.
 */
using Xamarin.Forms;

namespace WelriVik.Helpers
{
    public class OrientationHelper : Iorientation
    {
        private Iorientation orientatation_helper = DependencyService.Get<Iorientation>();
		
        #region IOrientation interface members
			 
        public void ForceLandscape()
        {
            orientatation_helper.ForceLandscape();
        }

        public void ForcePortrait()
        {
            orientatation_helper.ForcePortrait();
        }

        public void SetOrientionFree()
        {
            orientatation_helper.SetOrientionFree();
        }
        #endregion
    }
}
