// The HTTP method of a FacebookProvider graph request.
public enum HTTPMethod
{
    GET,
    POST
}
