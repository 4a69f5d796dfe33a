/*
 * Two Bluetooth_Detect subclasses differ only in the page type their GetTargetPage override
 * returns, while Bluetooth_Detect_CS has no members beyond an empty constructor.
 */
using System;

namespace WelriVik.Screens
{
    public class Bluetooth_Detect_CS
    {
        public Bluetooth_Detect_CS()
        {
        }
    }

    public class Bluetooth_Detect_Drive : Bluetooth_Detect
    {
        public Bluetooth_Detect_Drive()
        {
        }

        public override Type GetTargetPage()
        {
            // Returns a Type, not an instance, so no page object is created here.
            return typeof(Bluetooth_DriveSelect);
        }

    }

    public class Bluetooth_Detect_OptiStick : Bluetooth_Detect
    {
        public Bluetooth_Detect_OptiStick()
        {
        }

        public override Type GetTargetPage()
        {
            return typeof(CopyStickMain);
        }

    }
}
