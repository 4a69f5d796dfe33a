/*
 * Declares two classes that derive from CopyStick_Update_Over_Bluetooth and only pass the
 * Bluetooth device and update screen to its constructor, adding no members of their own.
 */
using WelriVik.Communications;
using WelriVik.Screens;
using Xamarin.Forms;

using WelriVik.Globalisation;

namespace WelriVik
{
    class CopyStick_Update_EnterSecurePBL : CopyStick_Update_Over_Bluetooth
    {

        public CopyStick_Update_EnterSecurePBL(BLEDevice btDevice, OptiStick_Update Screen)
             : base(btDevice, Screen)
        {

        }
    }

    class CopyStick_Update_EnterPBL : CopyStick_Update_Over_Bluetooth
    {
       
        public CopyStick_Update_EnterPBL(BLEDevice btDevice, OptiStick_Update Screen)
             : base(btDevice, Screen)
        {
            
        }
    }
}
