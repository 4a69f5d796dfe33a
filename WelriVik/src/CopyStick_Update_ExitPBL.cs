/*
 * Declares a class that passes the Bluetooth device and update screen to its
 * CopyStick_Update_Over_Bluetooth base and adds nothing else.
 */
using WelriVik.Communications;
using WelriVik.Screens;
using Xamarin.Forms;

using WelriVik.Globalisation;

namespace WelriVik
{
    class CopyStick_Update_ExitPBL : CopyStick_Update_Over_Bluetooth
    {
       
        public CopyStick_Update_ExitPBL(BLEDevice btDevice, OptiStick_Update Screen)
             : base(btDevice, Screen)
        {
            
        }        
    }
}
