// Stand-in for Unity 4's UnityEngine (not Unity): downloads, asset bundles, text assets and Resources.
// A stand-in asset file is a prefab when its first line reads "GameObject: TypeA, TypeB" (an
// object outside the scene, named after the file, with those scripts); any other bytes are a TextAsset.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] _bytes;

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            _bytes = bytes;
        }

        public string text { get { return Encoding.UTF8.GetString(_bytes); } }
        public byte[] bytes { get { return _bytes; } }
    }

    /// <summary>Holds the one asset that its file stands for.</summary>
    public class AssetBundle : Object
    {
        readonly Object _mainAsset;

        internal AssetBundle(Object mainAsset)
        {
            _mainAsset = mainAsset;
        }

        public Object mainAsset { get { return _mainAsset; } }

        public Object[] LoadAll() { return new[] { _mainAsset }; }

        /// <summary>Releases the bundle; with true, what was loaded from it is destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                _mainAsset.destroyNow();
            }
            destroyed = true;
        }

        /// <summary>Reads a stand-in asset file.</summary>
        internal static Object readAsset(string name, byte[] bytes)
        {
            const string tag = "GameObject:";
            string first = Encoding.UTF8.GetString(bytes).Split('\n')[0].Trim();
            if (!first.StartsWith(tag))
            {
                return new TextAsset(name, bytes);
            }
            GameObject go = new GameObject(name, false);
            foreach (string type in first.Substring(tag.Length).Split(','))
            {
                if (type.Trim().Length > 0)
                {
                    go.AddComponent(type.Trim());
                }
            }
            return go;
        }
    }

    /// <summary>
    /// Loads a url: file:// reads the local file, http:// fetches the page. It is done at once for
    /// a file, and when the fetch ends for a page.
    /// </summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient _client = new HttpClient();

        byte[] _bytes;
        string _error;
        long _downloaded;
        long _total;
        volatile bool _done;
        AssetBundle _assetBundle;

        public WWW(string url)
        {
            this.url = url;
            if (!url.StartsWith("file://"))
            {
                Task.Run(fetch);
                return;
            }
            string path = url.Substring("file:///".Length);
            path = Path.IsPathRooted(path) ? path : "/" + path;
            if (File.Exists(path))
            {
                _bytes = File.ReadAllBytes(path);
                _downloaded = _total = _bytes.Length;
            }
            else
            {
                _error = "Couldn't open file " + path;
            }
            _done = true;
        }

        async Task fetch()
        {
            try
            {
                using (HttpResponseMessage response = await _client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                        return;
                    }
                    _total = response.Content.Headers.ContentLength ?? 0;
                    MemoryStream data = new MemoryStream();
                    Stream stream = await response.Content.ReadAsStreamAsync();
                    byte[] buffer = new byte[8192];
                    int n;
                    while ((n = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        data.Write(buffer, 0, n);
                        Interlocked.Add(ref _downloaded, n);
                    }
                    _bytes = data.ToArray();
                }
            }
            catch (Exception e)
            {
                _error = e.Message;
            }
            finally
            {
                _done = true;
            }
        }

        public string url { get; private set; }
        public bool isDone { get { return _done; } }
        public string error { get { return _done ? _error : null; } }
        public int bytesDownloaded { get { return (int)Interlocked.Read(ref _downloaded); } }
        public byte[] bytes { get { return _done && _bytes != null ? _bytes : new byte[0]; } }

        public float progress
        {
            get { return _done ? 1 : _total > 0 ? (float)bytesDownloaded / _total : 0; }
        }

        /// <summary>The bundle of the loaded file; none for an empty file or a failed load.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (ReferenceEquals(_assetBundle, null) && bytes.Length > 0 && _error == null)
                {
                    string file = url.Substring(url.LastIndexOf('/') + 1);
                    _assetBundle = new AssetBundle(AssetBundle.readAsset(Path.GetFileNameWithoutExtension(file), _bytes));
                }
                return _assetBundle;
            }
        }

        public void Dispose()
        {
            _bytes = null;
        }
    }

    public static class Resources
    {
        /// <summary>Reads the asset file &lt;dataPath&gt;/Resources/&lt;path&gt;.&lt;any extension&gt;; null if there is none.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(Application.dataPath, "Resources", path);
            string dir = Path.GetDirectoryName(file);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            foreach (string found in Directory.GetFiles(dir, Path.GetFileName(file) + ".*"))
            {
                return AssetBundle.readAsset(Path.GetFileName(path), File.ReadAllBytes(found)) as T;
            }
            return null;
        }
    }
}
