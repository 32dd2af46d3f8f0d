// Stand-in for UnityEngine.Resources and TextAsset (Unity's engine is not available here): a
// prefab that the start registered for the path, else a TextAsset from Resources/<path>.* on disk.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>The folder that holds the files Resources.Load reads; found above the working directory when not set.</summary>
        public static string root;

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type type)
        {
            GameObject prefab = Engine.LoadPrefab(path);
            if (prefab != null && type.IsAssignableFrom(typeof(GameObject)))
            {
                return prefab;
            }
            string folder = FindRoot();
            string directory = folder == null ? null : Path.GetDirectoryName(Path.Combine(folder, path));
            if (directory == null || !Directory.Exists(directory) || !type.IsAssignableFrom(typeof(TextAsset)))
            {
                return null;
            }
            string file = Directory.GetFiles(directory, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault();
            return file == null ? null : new TextAsset { name = Path.GetFileName(path), bytes = File.ReadAllBytes(file) };
        }

        static string FindRoot()
        {
            if (root != null)
            {
                return root;
            }
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppDomain.CurrentDomain.BaseDirectory })
            {
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    string candidate = Path.Combine(d.FullName, "Resources");
                    if (Directory.Exists(candidate))
                    {
                        return candidate;
                    }
                }
            }
            return null;
        }
    }
}
