/*
 * Holds a main and a secondary status text for display.
 */
namespace WelriVik
{
    public class DriveStatusForDisplay
    {
        public DriveStatusForDisplay()
        {
        }

        public string MainStatus { get; set; }
        public string SubStatus { get; set; }
    }
}
