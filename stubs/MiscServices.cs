// Stand-in for Unity: WWW (local files only, no network), AndroidJavaClass (no device: calls go to the console), GUIContent, StaticBatchingUtility, and namespaces that src only imports.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class GUIContent
    {
        public string text { get; set; } = "";
        public string tooltip { get; set; } = "";
        public Texture image { get; set; }
    }

    public static class StaticBatchingUtility
    {
        /// <summary>Nothing is drawn, so there is nothing to batch.</summary>
        public static void Combine(GameObject staticBatchRoot) { }
    }

    /// <summary>No Android device here: each static call is written to the console.</summary>
    public class AndroidJavaClass : IDisposable
    {
        readonly string className;

        public AndroidJavaClass(string className) { this.className = className; }

        public void CallStatic(string methodName, params object[] args)
        {
            var parts = Array.ConvertAll(args ?? new object[0], a => a is string s ? "\"" + s + "\"" : a?.ToString() ?? "null");
            Console.WriteLine("[android] " + className + "." + methodName + "(" + string.Join(", ", parts) + ")");
        }

        /// <summary>No Java object behind it to release.</summary>
        public void Dispose() { }
    }

    /// <summary>
    /// The old web request, read at once: file:// URLs and plain paths read the file; any other URL
    /// fails with the error "no network". It is done as soon as it is made, so a coroutine that yields it goes on.
    /// </summary>
    [Obsolete("Use UnityWebRequest")]
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly byte[] data;

        public WWW(string url)
        {
            this.url = url;
            if (string.IsNullOrEmpty(url))
            {
                error = "malformed URL";
                return;
            }
            int scheme = url.IndexOf("://", StringComparison.Ordinal);
            string path = url;
            if (scheme >= 0)
            {
                if (!url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    error = "no network";
                    return;
                }
                path = Uri.TryCreate(url, UriKind.Absolute, out var uri) ? uri.LocalPath : Uri.UnescapeDataString(url.Substring(7));
            }
            try
            {
                data = File.ReadAllBytes(path);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                error = "Cannot open file " + path + ": " + e.Message;
            }
        }

        public string url { get; }
        public string error { get; }
        public override bool keepWaiting { get { return false; } }

        public string text
        {
            get
            {
                if (data == null) return "";
                int bom = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, bom, data.Length - bom);
            }
        }

        /// <summary>A new texture of the image's size (PNG or JPEG); data that is no image gives Unity's 8x8 error texture.</summary>
        public Texture2D texture
        {
            get
            {
                if (!ImageSize(data, out int w, out int h)) w = h = 8;
                return new Texture2D(w, h);
            }
        }

        public void Dispose() { }

        /// <summary>'+' stands for a space, as in Unity: "Fish+%26+Chips" gives "Fish &amp; Chips".</summary>
        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }

        static bool ImageSize(byte[] b, out int width, out int height)
        {
            width = height = 0;
            if (b == null) return false;
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
            {
                width = b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19];
                height = b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23];
                return width > 0 && height > 0;
            }
            if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8) return false;
            int i = 2;
            while (i + 8 < b.Length)
            {
                if (b[i] != 0xFF) return false;
                int marker = b[i + 1];
                if (marker == 0xFF)
                {
                    i++;
                    continue;
                }
                // Start of frame (any kind but the DHT, JPG and DAC markers that share the range).
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    height = b[i + 5] << 8 | b[i + 6];
                    width = b[i + 7] << 8 | b[i + 8];
                    return width > 0 && height > 0;
                }
                i += 2 + (b[i + 2] << 8 | b[i + 3]);
            }
            return false;
        }
    }
}

namespace UnityEngine.Networking
{
    // Only imported by src. A namespace needs a type to exist outside its own assembly.
    internal static class NamespaceMarker { }
}

namespace UnityEngine.Analytics
{
    // Only imported by src. A namespace needs a type to exist outside its own assembly.
    internal static class NamespaceMarker { }
}

namespace UnityEngine.Serialization
{
    // Only imported by src. A namespace needs a type to exist outside its own assembly.
    internal static class NamespaceMarker { }
}
