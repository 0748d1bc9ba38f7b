// The logged-in Facebook user, as FacebookProvider reads it from the graph ("me?fields=id,name").
public class PMFacebookInfo
{
    public string id;
    public string name;
}
