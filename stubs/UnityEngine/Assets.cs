// Stand-in for the Unity engine's assets and value types: Texture2D (LoadImage reads a PNG's size and
// nothing else), Sprite, Rect, Vector2, AudioClip, and AudioSource, which writes what it would play.
using System;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        private static readonly byte[] s_PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        public int width { get; private set; }
        public int height { get; private set; }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Takes the size from a PNG's header; false, and the size kept, for other data.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || !data.AsSpan(0, 8).SequenceEqual(s_PngSignature))
                return false;
            width = ReadInt(data, 16);
            height = ReadInt(data, 20);
            return true;
        }

        private static int ReadInt(byte[] data, int offset)
        {
            return data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3];
        }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { rect = rect };
        }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name };
        }
    }

    public class AudioSource : Component
    {
        public void PlayOneShot(AudioClip clip)
        {
            Console.WriteLine("[audio] " + (clip == null ? "no clip" : clip.name));
        }
    }
}
