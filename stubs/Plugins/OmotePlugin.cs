// Stand-in of the banner-ad plug-in: showing a banner prints "Ad shown", removing it prints "Ad removed"; conversions are printed.
using System;

public class AdViewPromise
{
	bool removed;

	public void remove()
	{
		if (removed) return;
		removed = true;
		Console.WriteLine("Ad removed");
	}
}

public static class OmotePlugin
{
	public static AdViewPromise ShowAdAutoSize(string adType, string position, int arg1, int arg2)
	{
		Console.WriteLine("Ad shown: " + adType + " " + position + " " + arg1 + " " + arg2);
		return new AdViewPromise();
	}

	public static void SendConversion(string userId) { Console.WriteLine("OmotePlugin: SendConversion " + userId); }
	public static void DeleteAppViewerId() { Console.WriteLine("OmotePlugin: DeleteAppViewerId"); }
}
