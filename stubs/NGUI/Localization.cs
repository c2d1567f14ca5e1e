// Stand-in for NGUI's Localization. There is no text table, so every key reads as itself.
public static class Localization
{
	public static string language = "English";

	public static string Get(string key)
	{
		return key;
	}
}
