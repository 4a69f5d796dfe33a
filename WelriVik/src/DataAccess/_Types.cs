/*
 * Declares an obsolete key-to-row lookup and an internal column set that gives field names, values
 * by index and a warning.
 */
using System;

namespace DataAccess
{
	[Obsolete("Use DataTableStreamLookup instead")]
	public interface IDataTableLookup
	{
		Row LookupRow(string key);
	}

	internal interface IColumnSet
	{
		string[] GetFields();
		string GetValue(int idx);
		string Warning { get; }
	}
}
