// Stand-in for the Android Native plugin's SA_Singleton (the plugin is absent): one shared instance of each manager.
public class SA_Singleton<T> where T : class, new()
{
	private static T single;

	public static T instance
	{
		get
		{
			if (single == null)
			{
				single = new T();
			}
			return single;
		}
	}
}
