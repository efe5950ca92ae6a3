// Build flags: this is the Google Play build, with prices in RMB
public class _Globals
{
	public static bool isGoogleBuild = true;
	public static bool isNookBuild = false;
	public static bool isKindleBuild = false;
}
