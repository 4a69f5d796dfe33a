/*
 * Holds a set of placement and animation values (relative X and Y position, scale, rotation, an
 * on-top flag and a generic-animation flag) passed in through optional constructor arguments, plus
 * a read-only availability flag; all values except that flag stay publicly writable after
 * construction.
 */
using WelriVik.Globalisation;
using Plugin.Connectivity;
using Xamarin.Essentials;

namespace WelriVik.Helpers
{
    public class DeviceHelper_NFC
    {
        public bool GenericAnimation;
        public bool IsOnTop;
        public double Relative_PosX;

        public double Relative_PosY;

        public double Relative_Scale;

        public double Relative_Rotation;

        public readonly bool IsNfcHelperAvailable;

        public DeviceHelper_NFC(bool genericAnimation = true,
            double relative_PosX = 0,
            double relative_PosY = 0,
            double relative_Scale = 0,
            double relative_Rotation = 0,
            bool isOnTop = false,
            bool isDefault = false)
        {
            // Set once and never changed afterwards: passing isDefault true marks the instance as
            // not available, while the default arguments give true.
            IsNfcHelperAvailable = !isDefault;

            GenericAnimation = genericAnimation;
            Relative_PosX = relative_PosX;
            Relative_PosY = relative_PosY;
            Relative_Scale = relative_Scale;
            Relative_Rotation = relative_Rotation;
            IsOnTop = isOnTop;
        }
    }
}
