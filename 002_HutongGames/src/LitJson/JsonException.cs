/*
 * JSON error exception with the three usual constructors: no arguments, a message, or a message
 * with an inner exception.
 */
using System;

namespace LitJson
{
	public class JsonException : ApplicationException
	{
		public JsonException()
		{
		}

		public JsonException(string message) : base(message)
		{
		}

		public JsonException(string message, Exception inner_exception) : base(message, inner_exception)
		{
		}
	}
}
