// Stand-in for the Parse SDK's ParseException (the game's server is absent): the fault of a query that matches no object.
using System;

namespace Parse
{
	public class ParseException : Exception
	{
		public enum ErrorCode
		{
			ObjectNotFound = 101
		}

		public ErrorCode Code { get; private set; }

		public ParseException(ErrorCode code, string message) : base(message)
		{
			Code = code;
		}
	}
}
