/*
 * Holds one shared ApplicationConfiguration, which is created and loaded from disk the first time
 * the class is used; SaveChanges writes it back.
 */
namespace Com.Norritor.Cake.CakeApp.UI;

internal static class CAKEConfigurationManager
{
	static CAKEConfigurationManager()
	{
		ApplicationConfiguration = new ApplicationConfiguration();

		ApplicationConfiguration.Load();
	}

	public static ApplicationConfiguration ApplicationConfiguration { get; }

	public static void SaveChanges()
	{
		ApplicationConfiguration.Save();
	}
}
