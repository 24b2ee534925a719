// Stand-in for the Chartboost SDK: only its namespace is named by the code (a using directive).
namespace ChartboostSDK
{
	public static class NamespaceMarker { }
}
