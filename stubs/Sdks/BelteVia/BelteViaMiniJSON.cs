// Stand-in for the BelteVia ad SDK's MiniJSON copy: Json.Deserialize gives Dictionary<string, object>,
// List<object>, string, long, double, bool or null; Json.Serialize writes those back. Both hand on to the shared
// System.Text.Json helper of the MiniJSON stand-ins (stubs/Sdks/MiniJSON/JsonValues.cs).
using StandIns;

namespace BelteViaMiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json) => JsonValues.Read(json);

        public static string Serialize(object obj) => JsonValues.Write(obj);
    }
}
