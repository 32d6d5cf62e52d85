// Stand-in for the Parse SDK's ParseFacebookUtils (the game's server is absent): one stored ParseUser a Facebook id.
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Parse
{
	public static class ParseFacebookUtils
	{
		public static Task<ParseUser> LogInAsync(string userId, string accessToken, DateTime expiration)
		{
			try
			{
				ParseUser user = ParseObject.GetQuery(ParseUser.UserClass).WhereEqualTo("facebookId", userId).First() as ParseUser;
				if (user == null)
				{
					user = new ParseUser();
					user["facebookId"] = userId;
				}
				user["accessToken"] = accessToken;
				user["expiration"] = expiration.ToString("o", CultureInfo.InvariantCulture);
				user.Write();
				return Task.FromResult(user);
			}
			catch (Exception e)
			{
				return Task.FromException<ParseUser>(e);
			}
		}
	}
}
