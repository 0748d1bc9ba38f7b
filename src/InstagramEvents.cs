/// <summary>
/// String constants naming the success and failure results of an Instagram post.
/// </summary>
public class InstagramEvents
{
	public const string POST_SUCCEEDED = "post_succeeded";
	public const string POST_FAILED = "post_failed";
}
