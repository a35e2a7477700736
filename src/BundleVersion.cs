using UnityEngine;
/// <summary>
/// バージョン番号.
/// </summary>
public class BundleVersion
{
	public static string version = "1.0.2" ;
	/// <summary>
	/// Must increase with every Android release.
	/// </summary>
	public static int    android_version_code = 7 ; // Google Play Version Code
}
