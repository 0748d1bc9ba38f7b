/*
 * Path helpers that cut a DirectoryInfo's full path at the platform separator, or take the file
 * name after either kind of slash.
 */
using System.IO;
using UnityEngine;
using System;

namespace PM.WSA
{
    public class Helper : MonoBehaviour
    {
        public static Char DirectorySeparatorChar
        {
            get
            {
                return Path.DirectorySeparatorChar;
            }
        }

        /// <summary>
        /// Drops the last path segment, e.g. C:\a\b\c gives C:\a\b; a path with no separator makes
        /// Substring throw.
        /// </summary>
        public static DirectoryInfo GetPath(DirectoryInfo directoryInfo)
        {
            String path = directoryInfo.FullName;
            path.Replace('/', '\\');
            path = path.Substring(0, path.LastIndexOf(Helper.DirectorySeparatorChar));
            return new DirectoryInfo(path);
        }

        /// <summary>
        /// Drops two segments the same way, so C:\a\b\c gives C:\a.
        /// </summary>
        public static DirectoryInfo GetParent(DirectoryInfo directoryInfo)
        {
            String path = directoryInfo.FullName;
            path.Replace('/', '\\');
            path = path.Substring(0, path.LastIndexOf(Helper.DirectorySeparatorChar));
            path = path.Substring(0, path.LastIndexOf(Helper.DirectorySeparatorChar));
            return new DirectoryInfo(path);
        }

        public static string GetFileName(string path)
        {
            // With neither slash present both indexes are -1, so the whole string is returned.
            return path.Substring(Mathf.Max(path.LastIndexOf('\\'), path.LastIndexOf('/')) + 1);
        }
    }
}
