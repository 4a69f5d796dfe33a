/*
 * Shader program that draws 2D vertex positions in one flat colour: the vertex shader puts each
 * aPositionXY point at depth uDepth with w of 1 and multiplies it by uMVPMatrix, and the fragment
 * shader writes uColor to every pixel.
 */
using OpenTK.Graphics.ES30;

namespace WelriVik
{
    class SolidColorProgram : PositionXYProgram
    {
        /// <summary>
        /// Compiles and links on construction, so a GL context must be current; the static source
        /// fields are initialised before any constructor runs.
        /// </summary>
        public SolidColorProgram()
        {
            InitialiseProgram(mVertexShaderSrc, mFragmentShaderSrc);
        }

        private static string mVertexShaderSrc =
            "uniform mat4 uMVPMatrix;            \n" +
            "uniform float uDepth;               \n" +
            "attribute vec2 aPositionXY;         \n" +
            "void main()                         \n" +
            "{                                   \n" +
            "   gl_Position = uMVPMatrix * vec4( \n" +
            "      aPositionXY.x,                \n" +
            "      aPositionXY.y,                \n" +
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
