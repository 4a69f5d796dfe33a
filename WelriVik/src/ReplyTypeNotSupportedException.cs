/*
 * Exception type with a parameterless constructor, carrying no message or extra data of its own.
 */
using System;

namespace WelriVik
{
	public class ReplyTypeNotSupportedException : Exception
	{
		public ReplyTypeNotSupportedException()
		{
		}
	}
}
