// Stand-in for the Parse SDK's ParseQuery (the game's server is absent): equality constraints over the stored objects of one class.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseQuery<T> where T : ParseObject
	{
		private readonly string className;
		private readonly Dictionary<string, object> equals;

		internal ParseQuery(string className, Dictionary<string, object> equals)
		{
			this.className = className;
			this.equals = equals;
		}

		public ParseQuery<T> WhereEqualTo(string key, object value)
		{
			Dictionary<string, object> more = new Dictionary<string, object>(equals);
			more[key] = value;
			return new ParseQuery<T>(className, more);
		}

		// Faults with ObjectNotFound when no object matches.
		public Task<T> FirstAsync()
		{
			try
			{
				T found = First();
				if (found == null)
				{
					return Task.FromException<T>(new ParseException(ParseException.ErrorCode.ObjectNotFound, "No " + className + " object matches the query"));
				}
				return Task.FromResult(found);
			}
			catch (Exception e)
			{
				return Task.FromException<T>(e);
			}
		}

		// The first stored object that matches, or null.
		internal T First()
		{
			foreach (ParseObject candidate in ParseObject.LoadAll(className))
			{
				if (Matches(candidate))
				{
					return (T)candidate;
				}
			}
			return null;
		}

		private bool Matches(ParseObject candidate)
		{
			foreach (KeyValuePair<string, object> pair in equals)
			{
				object value;
				if (!candidate.TryGetValue(pair.Key, out value) || !Equals(value, pair.Value))
				{
					return false;
				}
			}
			return true;
		}
	}
}
