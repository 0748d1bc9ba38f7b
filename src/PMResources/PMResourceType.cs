// PMResourcesManager's texture stores and its load/fail callback.
public enum PMResourceType
{
	bubbles,
	resources
}

public delegate void ResourceLoaded(PMResourceType type, string tag);
