/*
 * Base class for an OpenGL ES shader program: a subclass passes its vertex and fragment shader
 * sources to InitialiseProgram, which compiles both and links them, keeping all three GL handles.
 * A handle of 0 marks a step that failed, and each later step runs only if the earlier ones
 * succeeded. Clean deletes the program and the shaders and resets the handles, and the handle
 * properties look up uniform locations by name on each read.
 */
using OpenTK.Graphics.ES30;

namespace WelriVik
{
    abstract class Program
	{
		private int mVertexShaderHandle = 0;
		private int mFragmentShaderHandle = 0;
		private int mProgramHandle =0;

		/// <summary>
		/// If the vertex shader compiles but the fragment shader does not, the vertex handle stays
		/// set until Clean, while ProgramHandle stays 0.
		/// </summary>
		protected void InitialiseProgram(string vertexShaderSource, string fragmentShaderSource)
        {
            mVertexShaderHandle = LoadShader(ShaderType.VertexShader, vertexShaderSource);
            if(mVertexShaderHandle != 0)
            {
                mFragmentShaderHandle = LoadShader(ShaderType.FragmentShader, fragmentShaderSource);
            }
            if (mVertexShaderHandle != 0 && mFragmentShaderHandle != 0)
            {
                mProgramHandle = CreateProgram(mVertexShaderHandle, mFragmentShaderHandle);
            }
        }

        protected static int CreateProgram(int vertexShaderHandle, int fragmentShaderHandle)
        {
            int programHandle = GL.CreateProgram();
            if (programHandle != 0)
            {
                GL.AttachShader(programHandle, vertexShaderHandle);
                GL.AttachShader(programHandle, fragmentShaderHandle);
                GL.LinkProgram(programHandle);
                int[] linkStatus = new int[]{ 0 };
                // A link failure deletes the program and returns 0 instead of a handle that cannot
                // be used.
                GL.GetProgram(programHandle, (All)ProgramParameter.LinkStatus, out linkStatus[0]);
                if (linkStatus[0] == 0)
                {
					GL.DeleteProgram(programHandle);
					programHandle = 0;
                }
            }
            return programHandle;
        }

        protected static int LoadShader(ShaderType shaderType, string shaderSource)
        {
			var shaderHandle = GL.CreateShader(shaderType); 
			if (shaderHandle != 0)
			{
				GL.ShaderSource(shaderHandle, 1, new string[1]{ shaderSource }, (int[])null);
				GL.CompileShader(shaderHandle);
				int[] compiled = new int[]{ 0 };
				GL.GetShader(shaderHandle, ShaderParameter.CompileStatus, out compiled[0]);
				// A compile failure deletes the shader and returns 0; the compile log is not read.
				if (compiled[0] == 0)
				{
					GL.DeleteShader(shaderHandle);
					shaderHandle = 0;
				}
			}
			return shaderHandle;
        }

		public void Clean()
		{
			if (mProgramHandle != 0)
			{
				GL.DeleteProgram(mProgramHandle);
				mProgramHandle = 0;
			}
			if (mFragmentShaderHandle != 0)
			{
				GL.DeleteShader(mFragmentShaderHandle);
				mFragmentShaderHandle = 0;
			}
			if (mVertexShaderHandle != 0)
			{
				GL.DeleteShader(mVertexShaderHandle);
				mVertexShaderHandle = 0;
			}
		}

		public int ProgramHandle { get { return mProgramHandle; } }
		/// <summary>
		/// Each read queries GL again, so the program's GL context must be current; a name that is
		/// not an active uniform gives -1.
		/// </summary>
		public int MVPMatrixHandle { get { return GL.GetUniformLocation(mProgramHandle, "uMVPMatrix"); } }
		public int ColorHandle { get { return GL.GetUniformLocation(mProgramHandle, "uColor"); } }
		public int DepthHandle { get { return GL.GetUniformLocation(mProgramHandle, "uDepth"); } }
	}	
}
