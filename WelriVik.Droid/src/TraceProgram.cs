/*
 * Shader program that draws traces in one flat colour. It takes each vertex's X and Y as two
 * separate float attributes, aPositionX and aPositionY, so they can be fed from separate arrays.
 * It then places the point at depth uDepth, transforms it by uMVPMatrix and writes uColor.
 */
using OpenTK.Graphics.ES30;

namespace WelriVik
{
    class TraceProgram : Program
    {
        public TraceProgram()
        {
            InitialiseProgram(mVertexShaderSrc, mFragmentShaderSrc);
        }

        /// <summary>
        /// Looked up by name on each read; a name that is not an active attribute gives -1.
        /// </summary>
        public int PositionXHandle
        {
            get { return GL.GetAttribLocation(ProgramHandle, "aPositionX"); }
        }

        public int PositionYHandle
        {
            get { return GL.GetAttribLocation(ProgramHandle, "aPositionY"); }
        }

        private static string mVertexShaderSrc =
            "uniform mat4 uMVPMatrix;            \n" +
            "uniform float uDepth;               \n" +
            "attribute float aPositionX;         \n" +
            "attribute float aPositionY;         \n" +
            "void main()                         \n" +
            "{                                   \n" +
            "   gl_Position = uMVPMatrix * vec4( \n" +
            "      aPositionX,                   \n" +
            "      aPositionY,                   \n" +
            "      uDepth,                       \n" +
            "      1);                           \n" +
            "}                                   \n";

        private static string mFragmentShaderSrc =
            "precision mediump float;  \n" +
            "uniform vec4 uColor;      \n" +
            "void main()               \n" +
            "{                         \n" +
            "   gl_FragColor = uColor; \n" +
            "}                         \n";
    }
}
