/*
 * Exception type that carries only a message and is marked serializable.
 */
using System;

namespace PtxUtils
{
	[Serializable]
	public class SafetyCheckException : Exception
	{
		public SafetyCheckException(string message) : base(message)
		{
		}
	}
}
