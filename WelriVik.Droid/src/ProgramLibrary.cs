/*
 * Lazily builds one instance of each shader program on first request, indexed by ProgramType, so
 * the enum values must stay 0, 1 and 2 to match the array slots; Clean releases them all, and a
 * later request builds them again.
 */
namespace WelriVik
{
    class ProgramLibrary
    {
		public enum ProgramType
		{
			SolidColor,
			StripedColor,
			Trace
		};

		private static Program[] mPrograms = null;

		private static void CreateProgramLibrary()
		{
			mPrograms = new Program[3];
			mPrograms[(int)ProgramType.SolidColor] = new SolidColorProgram();
			mPrograms[(int)ProgramType.StripedColor] = new StripedColorProgram();
			mPrograms[(int)ProgramType.Trace] = new TraceProgram();
		}

		public static Program GetProgram(ProgramType programType)
		{
			if (mPrograms == null)
			{
				CreateProgramLibrary();
			}
			return mPrograms[(int)programType];
		}

		public static void Clean()
		{
			if (mPrograms != null)
			{
				for (int i=0; i<mPrograms.Length; i++)
				{
					if (mPrograms[i] != null)
					{
						mPrograms[i].Clean();
						mPrograms[i] = null;
					}
				}
				mPrograms = null;
			}
		}
    }
}
