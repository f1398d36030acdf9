// Stand-in for the Unity engine's renderers, particles, sound and assets. Nothing is drawn or
// heard: a renderer keeps its state, a mesh is a unit quad scaled by its transform, a texture
// knows its size and is blank, a particle system lives on for its particles' lifetime once it
// stops looping.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.IO.Hashing;
using System.Text;

namespace UnityEngine
{
    public class Material
    {
        public Color color = Color.white;
        public Texture2D mainTexture;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();

        public Bounds bounds
        {
            // Unity takes a renderer's bounds from its mesh in world space; this stub uses the
            // transform's position and local scale instead, so a parent's scale is ignored.
            get { return new Bounds(transform.position, transform.localScale); }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        public float emissionRate = 10;
        public float startLifetime = 5;
        private bool _loop = true;
        private float _stoppedAt;

        public bool loop
        {
            get { return _loop; }
            set
            {
                // Turning loop off here counts as stopping the system at once; in Unity a
                // non-looping system keeps emitting until its duration ends.
                if (_loop && !value)
                {
                    _stoppedAt = Time.time;
                }
                _loop = value;
            }
        }

        public bool IsAlive()
        {
            return _loop || Time.time < _stoppedAt + startLifetime;
        }
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool mute;
        public bool loop;
        public float volume = 1;
        public bool isPlaying;

        public void Play()
        {
            isPlaying = clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class AudioClip : Object
    {
    }

    public class Font : Object
    {
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class Texture2D : Object
    {
        private static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        public int width;
        public int height;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        // Reads the size from a PNG header; the pixels are not kept.
        public bool LoadImage(byte[] data)
        {
            // Any data that is not PNG, JPG included, gives false in this stub, unlike Unity,
            // which also decodes JPG.
            if (data == null || data.Length < 24 || !data.AsSpan(0, 8).SequenceEqual(Signature))
            {
                return false;
            }
            width = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16));
            height = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20));
            return true;
        }

        // No renderer: the pixels stay blank.
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        // A valid PNG of the texture's size, every pixel blank.
        public byte[] EncodeToPNG()
        {
            MemoryStream png = new MemoryStream();
            png.Write(Signature, 0, Signature.Length);
            byte[] header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            MemoryStream pixels = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(pixels, CompressionLevel.Fastest, true))
            {
                zlib.Write(new byte[height * (width * 4 + 1)]);
            }
            WriteChunk(png, "IDAT", pixels.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteChunk(Stream png, string type, byte[] data)
        {
            byte[] chunk = new byte[data.Length + 12];
            BinaryPrimitives.WriteInt32BigEndian(chunk, data.Length);
            Encoding.ASCII.GetBytes(type).CopyTo(chunk, 4);
            data.CopyTo(chunk, 8);
            BinaryPrimitives.WriteUInt32BigEndian(chunk.AsSpan(data.Length + 8), Crc32.HashToUInt32(chunk.AsSpan(4, data.Length + 4)));
            png.Write(chunk, 0, chunk.Length);
        }
    }
}
