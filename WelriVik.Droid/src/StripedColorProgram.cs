/*
 * Shader program that draws a line in alternating coloured and empty sections. Besides
 * aPositionXY, each vertex carries aTexCoord, which is interpolated along the line into vTexCoord,
 * and the uNumLineSections uniform sets how many sections that coordinate range is cut into.
 */
using OpenTK.Graphics.ES30;

namespace WelriVik
{
    class StripedColorProgram : PositionXYProgram
    {
        public StripedColorProgram()
        {
            InitialiseProgram(mVertexShaderSrc, mFragmentShaderSrc);
        }

        /// <summary>
        /// The uniform is a float because the shader multiplies by it and takes mod of the result.
        /// </summary>
        public int NumLineSectionsHandle
        {
            get { return GL.GetUniformLocation(ProgramHandle, "uNumLineSections"); }
        }

        public int TexCoordHandle
        {
            get { return GL.GetAttribLocation(ProgramHandle, "aTexCoord"); }
        }

        private static string mVertexShaderSrc =
            "uniform mat4 uMVPMatrix;            \n" +
            "uniform float uDepth;               \n" +
            "attribute vec2 aPositionXY;         \n" +
            "attribute float aTexCoord;          \n" +
            "varying float vTexCoord;            \n" +
            "void main()                         \n" +
            "{                                   \n" +
            "   vTexCoord = aTexCoord;           \n" +
            "   gl_Position = uMVPMatrix * vec4( \n" +
            "      aPositionXY.x,                \n" +
            "      aPositionXY.y,                \n" +
            "      uDepth,                       \n" +
            "      1);                           \n" +
            "}                                   \n";

        /// <summary>
        /// Multiplies the interpolated coordinate by the section count and floors it; even sections
        /// get uColor, odd ones (0,0,0,0). With uNumLineSections 4, vTexCoord 0.1 gives 0.4,
        /// section 0, coloured; 0.3 gives 1.2, section 1, blank; so coordinates 0 to 1 yield four
        /// sections, two of each.
        /// </summary>
        private static string mFragmentShaderSrc =
            "precision mediump float;                             \n" +
            "uniform vec4 uColor;                                 \n" +
            "uniform float uNumLineSections;                      \n" +
            "varying float vTexCoord;                             \n" +
            "void main()                                          \n" +
            "{                                                    \n" +
            "   float texSection;                                 \n" +
            "   texSection = floor(vTexCoord * uNumLineSections); \n" +
            "   if (mod(texSection, 2.0) < 1.0) {                 \n" +
            "      gl_FragColor = uColor;                         \n" +
            "   } else {                                          \n" + 
            "      gl_FragColor = vec4(0.0, 0.0, 0.0, 0.0);       \n" +
            "   }                                                 \n" +
            "}                                                    \n";
    }
}
