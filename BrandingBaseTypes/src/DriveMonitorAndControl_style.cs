/*
 * Colours for the drive monitor and control screen: peak and actual progress with their headers,
 * gauge headers, and start, stop and reverse buttons sharing one disabled colour.
 */
using Xamarin.Forms;

namespace BrandingBaseTypes
{
    public class DriveMonitorAndControl_style
    {
        public Color PeakProgressAndHeader { get; set; }
        public Color ActualProgressAndHeader { get; set; }

        public Color GaugeHeaders { get; set; }

        public Color StartButton { get; set; }
        public Color StopButton { get; set; }
        public Color ReverseButton { get; set; }
        public  Color DisabledButtons { get; set; }
    }
}
