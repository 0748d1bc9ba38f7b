// The Resources asset "AndroidManifestDefinition": build settings that decide, among others, cloud saving.
using UnityEngine;

namespace PM.Settings
{
	public class AndroidManifestDefinition : ScriptableObject
	{
		public bool isUsingCloudSave;
	}
}
