/*
 * Holds compile-time names for three configuration assets, each as a bare name and as that name
 * joined with a shared extension.
 */
using UnityEngine;

namespace BRANODEX
{
    public class 
    Constants
    {
        /// <summary>
        /// Appended to each base name below, so changing it renames all three file-name constants
        /// at once.
        /// </summary>
        private const string assetExtension = ".asset";

        public const string pluginsConfigName = "PluginsConfig";
        public const string pluginsConfigNameWithExtension =
            pluginsConfigName + assetExtension;

        public const string scriptingDefinesName = "ScriptingDefines";
        public const string scriptingDefinesNameWithExtension =
            scriptingDefinesName + assetExtension;

        public const string editorConfigName = "EditorConfig";
        public const string editorConfigNameWithExtension =
            editorConfigName + assetExtension;
    }
}
