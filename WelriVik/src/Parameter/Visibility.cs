/*
 * Finds the first parameter flagged AffectsGroupVisability in the drive's writable groups and
 * keeps its internal current value. The value is read once, at construction, and stays 0 when no
 * flagged parameter exists.
 */
namespace WelriVik.Parameter
{
    public class Visibility
    {
        private readonly DriveDetails _drive;
        public Visibility(DriveDetails drive)
        {
            _drive = drive;  
            CheckParameterVisibilityStatus();
        }
        public int VisibilityParameterValue { get; private set; }

        private void CheckParameterVisibilityStatus()
        {
            bool pFound = false; 
            foreach (ParameterGroup pg in _drive.GroupParameters)
            {
                if (!pg.isReadOnlyGroup)
                {
                    foreach (Parameter p in pg.driveParams)
                    {
                        if (p.AffectsGroupVisability)
                        {
                            // The scan stops at the first flagged parameter, so any later flagged
                            // ones are ignored.
                            VisibilityParameterValue = p.GetInternalCurrent(0);
                            pFound = true;
                        }
                        if (pFound)
                            break;
                    }
                }
                if (pFound)
                    break;
            }
        }
    }
}
