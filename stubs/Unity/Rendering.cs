// Stand-in for UnityEngine (the Unity engine): rendering, audio, animation, camera and collider types.
// They hold their values and do nothing visible. A placeholder Mesh takes the name of the object it was
// found on, so a tile's mesh shows its value.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, Vector2> textureOffsets = new Dictionary<string, Vector2>();

        public void SetTextureOffset(string propertyName, Vector2 offset)
        {
            textureOffsets[propertyName] = offset;
        }
    }

    public class Renderer : Component
    {
        Material ownMaterial;

        public Material sharedMaterial;

        // the renderer's own copy of its material, made on first use
        public Material material
        {
            get
            {
                if (ReferenceEquals(ownMaterial, null))
                {
                    ownMaterial = new Material();
                    ownMaterial.name = sharedMaterial == null ? name : sharedMaterial.name + " (Instance)";
                    sharedMaterial = ownMaterial;
                }
                return ownMaterial;
            }
            set { ownMaterial = value; sharedMaterial = value; }
        }

        internal override void ResetForClone(GameObject newOwner)
        {
            base.ResetForClone(newOwner);
            ownMaterial = null;
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        Mesh currentMesh;

        // a placeholder mesh named after this object is made on first read
        public Mesh sharedMesh
        {
            get
            {
                if (ReferenceEquals(currentMesh, null))
                {
                    currentMesh = new Mesh();
                    currentMesh.name = name;
                }
                return currentMesh;
            }
            set { currentMesh = value; }
        }

        public Mesh mesh
        {
            get { return sharedMesh; }
            set { sharedMesh = value; }
        }

        internal override void ResetForClone(GameObject newOwner)
        {
            base.ResetForClone(newOwner);
            if (!ReferenceEquals(currentMesh, null) && currentMesh.name == name) currentMesh = null;
        }
    }

    public enum TextureFormat { RGB24 = 3 }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height)
        {
            Resize(width, height);
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        void Resize(int newWidth, int newHeight)
        {
            width = newWidth;
            height = newHeight;
            pixels = new Color[newWidth * newHeight];
        }

        public Color[] GetPixels()
        {
            return (Color[])pixels.Clone();
        }

        // reads the screen: there is nothing drawn, the pixels stay as they are
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }

        // takes the size from a PNG header; other data gives a 1x1 texture
        public bool LoadImage(byte[] data)
        {
            bool png = data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G';
            if (!png)
            {
                Resize(1, 1);
                return false;
            }
            Resize(BigEndian(data, 16), BigEndian(data, 20));
            return true;
        }

        static int BigEndian(byte[] data, int offset)
        {
            return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
        }
    }

    public class Font : Object { }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public void Play()
        {
        }
    }

    public class AnimationClip : Object
    {
        public float length;
    }

    public class AnimationState
    {
        internal AnimationClip clip;
        public float time;
    }

    public class Animation : Behaviour
    {
        Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        internal AnimationClip clip;

        public AnimationState this[string name]
        {
            get
            {
                states.TryGetValue(name, out AnimationState state);
                return state;
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            states[newName] = new AnimationState { clip = clip };
        }

        // plays the default clip
        public bool Play()
        {
            return clip != null;
        }

        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null) return false;
            clip = state.clip;
            state.time = 0f;
            return true;
        }

        public void Sample() { }

        internal override void ResetForClone(GameObject newOwner)
        {
            base.ResetForClone(newOwner);
            states = new Dictionary<string, AnimationState>(states);
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
    }

    public class BoxCollider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider2D : Behaviour { }
}
