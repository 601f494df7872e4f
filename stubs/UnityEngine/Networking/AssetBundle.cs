// Stand-in for UnityEngine.AssetBundle, AssetBundleRequest, AssetBundleCreateRequest, AssetBundleManifest, Caching and Hash128.
// No real bundle is read. A bundle that is not on disk is not found (null). A bundle file on disk is read in the stand-in's
// plain text form, one entry a line ('#' starts a comment):
//   name <bundleName>                      the bundle's name (default: the file's name)
//   <Resources path>                       an asset, loaded with Resources.Load; its asset name is the path's last part
//   bundle <bundleName> <hash> [dep ...]   a manifest entry: the bundle holds the "AssetBundleManifest" asset
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();

        private readonly List<string> m_Paths = new List<string>();
        private AssetBundleManifest m_Manifest;

        private AssetBundle() { }

        public static AssetBundle LoadFromFile(string path) => LoadFromFile(path, 0u, 0ul);

        /// <summary>
        /// The crc and offset arguments are ignored in this stub: no checksum is checked and the
        /// file is always read from its start, unlike Unity, which checks a non-zero crc and starts
        /// reading at the given byte offset.
        /// </summary>
        public static AssetBundle LoadFromFile(string path, uint crc, ulong offset)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return Parse(File.ReadAllBytes(path), Path.GetFileName(path));
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => LoadFromFileAsync(path, 0u, 0ul);
        public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc, ulong offset)
            => AssetBundleCreateRequest.Later(() => LoadFromFile(path, crc, offset));

        public static AssetBundle LoadFromMemory(byte[] binary) => LoadFromMemory(binary, 0u);
        /// <summary>
        /// The crc argument is ignored in this stub, unlike Unity, which checks the data against a
        /// non-zero crc.
        /// </summary>
        public static AssetBundle LoadFromMemory(byte[] binary, uint crc)
        {
            if (binary == null || binary.Length == 0)
            {
                Debug.LogError("Failed to decompress data for the AssetBundle 'Memory'.");
                return null;
            }
            return Parse(binary, null);
        }

        private static AssetBundle Parse(byte[] bytes, string defaultName)
        {
            var bundle = new AssetBundle();
            string bundleName = defaultName;
            using (var reader = new StringReader(Encoding.UTF8.GetString(bytes)))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line[0] == '#') continue;
                    string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts[0] == "name" && parts.Length > 1) bundleName = parts[1];
                    else if (parts[0] == "bundle" && parts.Length > 1)
                    {
                        if (bundle.m_Manifest == null) bundle.m_Manifest = new AssetBundleManifest { name = "AssetBundleManifest" };
                        var deps = new string[Math.Max(0, parts.Length - 3)];
                        Array.Copy(parts, Math.Min(3, parts.Length), deps, 0, deps.Length);
                        bundle.m_Manifest.Add(parts[1], parts.Length > 2 ? Hash128.Parse(parts[2]) : new Hash128(), deps);
                    }
                    else bundle.m_Paths.Add(line);
                }
            }
            bundle.name = bundleName ?? string.Empty;
            foreach (AssetBundle other in s_Loaded)
            {
                if (other.name == bundle.name)
                {
                    Debug.LogError("The AssetBundle '" + bundle.name + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                    return null;
                }
            }
            s_Loaded.Add(bundle);
            return bundle;
        }

        private static string AssetName(string path)
        {
            string n = path.Replace('\\', '/');
            int slash = n.LastIndexOf('/');
            if (slash >= 0) n = n.Substring(slash + 1);
            int dot = n.LastIndexOf('.');
            return dot > 0 ? n.Substring(0, dot) : n;
        }

        private string Find(string assetName)
        {
            if (string.IsNullOrEmpty(assetName)) return null;
            string wanted = AssetName(assetName);
            foreach (string p in m_Paths)
                if (string.Equals(p, assetName, StringComparison.OrdinalIgnoreCase) || string.Equals(AssetName(p), wanted, StringComparison.OrdinalIgnoreCase))
                    return p;
            return null;
        }

        private static string ResourcesPath(string p)
        {
            int dot = p.LastIndexOf('.');
            return dot > p.LastIndexOf('/') ? p.Substring(0, dot) : p;
        }

        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;

        public Object LoadAsset(string name, Type type)
        {
            if (name == null) throw new NullReferenceException("The input asset name cannot be null.");
            if (m_Manifest != null && string.Equals(name, "AssetBundleManifest", StringComparison.OrdinalIgnoreCase)
                && type.IsAssignableFrom(typeof(AssetBundleManifest)))
                return m_Manifest;
            string path = Find(name);
            return path == null ? null : Resources.Load(ResourcesPath(path), type);
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            AssetBundle self = this;
            return AssetBundleRequest.Later(() => { Object a = self.LoadAsset(name, type); return a == null ? new Object[0] : new[] { a }; });
        }

        /// <summary>
        /// The argument is ignored in this stub: assets already loaded from the bundle stay alive,
        /// unlike Unity, where true destroys them too.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            s_Loaded.Remove(this);
            m_Destroyed = true;
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; private set; }

        internal static AssetBundleCreateRequest Later(Func<AssetBundle> load)
        {
            var r = new AssetBundleCreateRequest();
            NetFrames.NextFrame(() =>
            {
                r.assetBundle = load();
                r.Complete();
            });
            return r;
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        private Object[] m_All = new Object[0];

        public Object asset => m_All.Length > 0 ? m_All[0] : null;

        internal static AssetBundleRequest Later(Func<Object[]> load)
        {
            var r = new AssetBundleRequest();
            NetFrames.NextFrame(() =>
            {
                r.m_All = load();
                r.Complete();
            });
            return r;
        }
    }

    public class AssetBundleManifest : Object
    {
        private readonly List<string> m_Names = new List<string>();
        private readonly Dictionary<string, Hash128> m_Hashes = new Dictionary<string, Hash128>();
        private readonly Dictionary<string, string[]> m_Deps = new Dictionary<string, string[]>();

        internal AssetBundleManifest() { }

        internal void Add(string bundle, Hash128 hash, string[] deps)
        {
            if (!m_Hashes.ContainsKey(bundle)) m_Names.Add(bundle);
            m_Hashes[bundle] = hash;
            m_Deps[bundle] = deps;
        }

        public Hash128 GetAssetBundleHash(string assetBundleName)
            => assetBundleName != null && m_Hashes.TryGetValue(assetBundleName, out Hash128 h) ? h : new Hash128();
    }

    /// <summary>The bundle cache: nothing is ever cached here (no network, nothing downloaded).</summary>
    public static class Caching
    {
        public static int expirationDelay { get; set; } = 150 * 24 * 60 * 60;

        public static bool CleanCache() => true;
        public static bool IsVersionCached(string url, Hash128 hash) => false;
        public static bool MarkAsUsed(string url, Hash128 hash) => false;
    }

    [Serializable]
    public struct Hash128 : IComparable<Hash128>, IEquatable<Hash128>
    {
        private uint m_u32_0;
        private uint m_u32_1;
        private uint m_u32_2;
        private uint m_u32_3;

        public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3) { m_u32_0 = u32_0; m_u32_1 = u32_1; m_u32_2 = u32_2; m_u32_3 = u32_3; }

        // 32 hex digits, most significant word first; anything shorter is left-padded, anything unreadable gives the zero hash.
        public static Hash128 Parse(string hashString)
        {
            if (string.IsNullOrEmpty(hashString)) return new Hash128();
            string s = hashString.Trim();
            if (s.Length > 32) s = s.Substring(0, 32);
            s = s.PadLeft(32, '0');
            var w = new uint[4];
            for (int i = 0; i < 4; i++)
                if (!uint.TryParse(s.Substring(i * 8, 8), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out w[i])) return new Hash128();
            return new Hash128(w[0], w[1], w[2], w[3]);
        }

        public override string ToString() => m_u32_0.ToString("x8") + m_u32_1.ToString("x8") + m_u32_2.ToString("x8") + m_u32_3.ToString("x8");

        public int CompareTo(Hash128 rhs)
        {
            int c = m_u32_0.CompareTo(rhs.m_u32_0);
            if (c == 0) c = m_u32_1.CompareTo(rhs.m_u32_1);
            if (c == 0) c = m_u32_2.CompareTo(rhs.m_u32_2);
            if (c == 0) c = m_u32_3.CompareTo(rhs.m_u32_3);
            return c;
        }

        public bool Equals(Hash128 other) => CompareTo(other) == 0;
        public override bool Equals(object obj) => obj is Hash128 h && Equals(h);
        public override int GetHashCode() => HashCode.Combine(m_u32_0, m_u32_1, m_u32_2, m_u32_3);
    }
}
