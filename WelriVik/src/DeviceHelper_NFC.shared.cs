/*
 * Groups relative X and Y position, scale and rotation values with an animation flag, an on-top
 * flag and an availability flag, all filled by one constructor whose optional arguments default to
 * zero or false, except genericAnimation, which defaults to true.
 */
using System;

namespace WelriVik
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

        public DeviceHelper_NFC(
            bool genericAnimation = true,
            double relative_PosX = 0,
            double relative_PosY = 0,
            double relative_Scale = 0,
            double relative_Rotation = 0,
            Boolean isOnTop = false,
            bool isDefault = false)
        {
            // Set once at construction: passing isDefault as true marks the helper as unavailable,
            // and nothing can change it afterwards.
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
