// Stand-in for the Unity engine: Resources.Load (assets the host registered, else text files from the build's Resources folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

        /// <summary>Called by Engine.RegisterResource.</summary>
        internal static void Register(string path, Object asset) => registered[path] = asset;
        internal static void Clear() => registered.Clear();

        public static Object Load(string path) => Load(path, typeof(Object));

        /// <summary>A registered asset of that type, else the text file Resources/path.* as a TextAsset, else null.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            Type type = systemTypeInstance ?? typeof(Object);
            if (registered.TryGetValue(path, out Object asset) && asset != null)
                return type.IsInstanceOfType(asset) ? asset : null;
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path.Replace('\\', '/'));
            string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            string file = Directory.GetFiles(dir, name + ".*").Where(f => Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta"))
                .OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
            return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = name };
        }
    }
}
