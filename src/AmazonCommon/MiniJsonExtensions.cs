using System.Collections;
using System.Collections.Generic;

namespace AmazonCommon {
/// <summary>
/// This class contains extensions for Hashtable, ArrayList, and Dictionary which allow you
/// to more easily convert them to and from Json.
/// </summary>
public static class MiniJsonExtensions {
	
	/// <summary>
	/// Converts a Hashtable to a Json string.
	/// </summary>
	/// <returns>The correctly formatted json string.</returns>
	public static string toJson(this Hashtable obj) {
		// Only Hashtable and string- or double-valued dictionaries get an overload. Other types
		// must be converted first.
		return AmazonMiniJSON.jsonEncode(obj);
	}
	
	/// <summary>
	/// Converts a Dictionary to a Json string.
	/// </summary>
	/// <returns>The correctly formatted json string.</returns>
	public static string toJson(this Dictionary<string, string> obj) {
		return AmazonMiniJSON.jsonEncode(obj);
	}
	
	/// <summary>
	/// Converts a Dictionary to a Json string.
	/// </summary>
	/// <returns>The correctly formatted json string.</returns>
	public static string toJson(this Dictionary<string, double> obj) {
		return AmazonMiniJSON.jsonEncode(obj);
	}
	
	/// <summary>
	/// Converts a Json string to an ArrayList.
	/// </summary>
	/// <returns>The ArrayList.</returns>
	public static ArrayList arrayListFromJson(this string json) {
		// Returns null when the top-level JSON value is not an array, because of the "as" cast.
		return AmazonMiniJSON.jsonDecode(json) as ArrayList;
	}
	
	/// <summary>
	/// Converts a Json string to a Hashtable.
	/// </summary>
	/// <returns>The Hashtable.</returns>
	public static Hashtable hashtableFromJson(this string json) {
		// Returns null when the top-level JSON value is not an object, so callers must check
		// before indexing.
		return AmazonMiniJSON.jsonDecode(json) as Hashtable;
	}
}
}
