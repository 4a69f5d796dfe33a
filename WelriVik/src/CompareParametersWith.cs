/*
 * Chooses the reference a parameter comparison uses: nothing, DDF data, or user values.
 */
namespace WelriVik
{
	public enum CompareParametersWith
	{
		Nothing,
		DDF,
		User,
	}
}
