/*
 * Extends Program with a lookup of the aPositionXY attribute's location.
 */
using OpenTK.Graphics.ES30;

namespace WelriVik
{
    internal class PositionXYProgram : Program
    {
        public int PositionXYHandle
        {
            get { return GL.GetAttribLocation(ProgramHandle, "aPositionXY"); }
        }
    }
}
