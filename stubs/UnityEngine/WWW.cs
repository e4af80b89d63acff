// Stand-in for the Unity engine's WWW: reads a file: or http: URL at once; error on failure.
using System;
using System.IO;
using System.Net.Http;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        private static readonly HttpClient s_Http = new HttpClient();

        public WWW(string url)
        {
            try
            {
                Uri uri = new Uri(url);
                bytes = uri.IsFile ? File.ReadAllBytes(uri.LocalPath) : s_Http.GetByteArrayAsync(uri).Result;
            }
            catch (Exception e)
            {
                error = e.GetBaseException().Message;
            }
        }

        public string error { get; private set; }

        public byte[] bytes { get; private set; }

        public Texture2D texture
        {
            get
            {
                if (bytes == null)
                    return null;
                Texture2D result = new Texture2D(2, 2);
                result.LoadImage(bytes);
                return result;
            }
        }

        public Texture2D textureNonReadable
        {
            // This gives the same readable texture as texture, whereas Unity's textureNonReadable
            // gives a texture whose pixels cannot be read back.
            get { return texture; }
        }

        public void Dispose()
        {
        }
    }
}
