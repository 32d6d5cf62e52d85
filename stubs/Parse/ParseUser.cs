// Stand-in for the Parse SDK's ParseUser (the game's server is absent): a user object of the class "_User".
namespace Parse
{
	public class ParseUser : ParseObject
	{
		internal const string UserClass = "_User";

		internal ParseUser() : base(UserClass)
		{
		}
	}
}
