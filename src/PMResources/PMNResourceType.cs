// What a PMResources.PMResource holds and where it is loaded from.
namespace PMResources
{
	public enum PMNResourceType
	{
		bubbles,
		resources
	}

	public enum PMNResourcePlace
	{
		url,
		path
	}
}
