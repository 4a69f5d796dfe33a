/*
 * Declares two evaluator contracts: one answers format queries by sub-index (current value,
 * limits, boundary, symbol) and index lookups; the other reads and writes parameters addressed by
 * group, number and modifier.
 */
namespace WelriVik
{
	public interface IParamFormatEvaluator
	{
		int GetCurrentValue(int subIndex);

		int GetMax(int subIndex);

		int GetMin(int subIndex);

		int GetBoundary(int subIndex);

		int GetSymbol(int subIndex);

		string Lookup(int lookupIndex);

		int GetAbsResult(int val);

		int DriveCode { get; }

		string DriveDescription { get; }
	}

	public interface IParamEvaluator
	{
		int ParamValue(int group, int param, string modifier);

		void SetParamValue(int group, int param, string modifier, int value);

		void SetParamValue(int group, int param, string modifier, string value);

		bool IsKw();

		int DriveCode { get; }
		int DriveSubCode { get; }
	}
}
