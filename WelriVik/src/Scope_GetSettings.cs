/*
 * Scope get-settings message that cannot be serialized: getBytes always throws
 * NotSupportedException.
 */
using System;

namespace WelriVik
{
	public class Scope_GetSettings : scopeMessage
	{
		public override byte[] getBytes()
		{
			throw new NotSupportedException();
		}
	}
}
