/*
 * Drives a busy spinner on a caller-supplied Image: Start shows a static image through an initial
 * wait, then swaps in the rotating image and turns it 18 degrees each tick until Stop is called or
 * a newer Start takes over. Pause freezes the turning without ending the loop.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace WelriVik.Screens
{
    public partial class busyIndicatorControl : ContentView
    {
        bool _run;
        bool _wait;
        int _startCount;

        public busyIndicatorControl()
        {
            _startCount = 0;
        }

        public async Task Start(Image Icon, String StaticImage, String RotatingImage, Int32 speed, Int32 initalWait, Boolean clockwise)
        {
            _run = true;
            // Number of speed-length ticks to wait, by integer division: 1000 and 100 give 10; a
            // speed of zero throws.
            Int32 initialWaitCount = initalWait / speed;

            _startCount++;
            // Generation number; a later Start changes _startCount, which ends this loop.
            Int32 myStartCount = _startCount;

            Icon.Rotation = 0.0;
            Icon.Source = StaticImage;

            while (initialWaitCount > 0 && _run)
            {
                await Task.Delay(speed);
                initialWaitCount--;
            }

            if (_run)
            {
                Icon.Source = RotatingImage;

                while (_run && (_startCount == myStartCount))
                {
                    // While paused, poll every 100 ms without rotating.
                    if (_wait)
                        await Task.Delay(100);
                    else
                    {
                        await Task.Delay(speed);
                        Double angle = Icon.Rotation;
                        if (clockwise)
                            angle = angle + 18.0;
                        else
                            angle = angle - 18.0;
                        Icon.Rotation = angle;
                        if (angle >= 360)
                            angle = angle - 360.0;
                    }
                }
            }
        }

        public void Stop()
        {
            _run = false;
        }

        public void Pause(Boolean state)
        {
            _wait = state;
        }

        public bool isRunning()
        {
            return _run;
        }
    }
}
