/*
 * Declares an empty colour holder class with only a parameterless constructor.
 */
using Xamarin.Forms;

namespace WelriVik
{
    public class ControlMonitorGaugeColours
    {
        public ControlMonitorGaugeColours()
        {
        }






    }
}
