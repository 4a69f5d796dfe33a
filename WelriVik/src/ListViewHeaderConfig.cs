/*
 * Supplies a list header's text and colours, read on every get from the app's light-on-dark
 * palette and the localized resources.
 */
using System;
using Xamarin.Forms;

namespace WelriVik
{
    public class ListViewHeaderConfig
    {
        public Color textColor
        {
            get { return App.CompanyColour.LightOnDark.Text; }
        }
        public Color backgroundColor 
        { 
            get { return App.CompanyColour.LightOnDark.BackGround; }
        }
        public String text { 
            get { return WelriVik.Globalisation.Resource.InstalledPlugins_Header; }
        }
    }
}
