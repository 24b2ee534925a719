// Stand-in for MiniJSON and Prime31's MiniJsonExtensions: the MiniJSON namespace (only named in
// using directives) and the Hashtable.toJson() extension, serialized through System.Text.Json.
using System.Collections;
using System.Text.Json;

namespace MiniJSON
{
	public static class NamespaceMarker { }
}

public static class MiniJsonExtensions
{
	public static string toJson(this Hashtable obj)
	{
		return JsonSerializer.Serialize(obj);
	}
}
