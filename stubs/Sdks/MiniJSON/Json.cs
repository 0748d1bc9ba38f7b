// Stand-in for the MiniJSON library (namespace MiniJSON): Deserialize hands on to System.Text.Json.
namespace MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            return StandIns.JsonValues.Read(json);
        }
    }
}
