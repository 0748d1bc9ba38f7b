// Stand-in for the Amazon plugins' AmazonMiniJSON (namespace AmazonCommon): JSON to Hashtable/ArrayList/double and
// back, handed on to System.Text.Json.
namespace AmazonCommon
{
    public static class AmazonMiniJSON
    {
        public static object jsonDecode(string json)
        {
            return StandIns.JsonValues.ReadLegacy(json);
        }

        public static string jsonEncode(object json)
        {
            return StandIns.JsonValues.Write(json);
        }
    }
}
