// Stand-in for the Facebook Unity SDK's types (Facebook.Unity): the access token, the callback results (raw JSON as
// the SDK gives it, and an error text), HttpMethod and the delegates; Facebook.MiniJSON hands on to System.Text.Json.
namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }

        internal AccessToken(string tokenString, string userId)
        {
            TokenString = tokenString;
            UserId = userId;
        }
    }

    public interface IResult
    {
        string RawResult { get; }
        string Error { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IAppRequestResult : IResult
    {
    }

    public interface IShareResult : IResult
    {
    }

    internal sealed class Result : ILoginResult, IGraphResult, IAppRequestResult, IShareResult
    {
        public string RawResult { get; private set; }
        public string Error { get; private set; }

        public Result(object raw, string error)
        {
            RawResult = StandIns.JsonValues.Write(raw);
            Error = error;
        }

        public override string ToString()
        {
            return RawResult;
        }
    }
}

namespace Facebook.MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            return StandIns.JsonValues.Read(json);
        }
    }
}
