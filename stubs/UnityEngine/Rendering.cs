// Stand-in for the Unity engine, which can't be had here: materials, the camera and its plain
// renderer, textures and the JPEG writer, with only the members that the scripts and the start call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color { get; set; }
    }

    public class Renderer : Component
    {
        internal static readonly List<Renderer> s_Renderers = new List<Renderer>();

        public Renderer()
        {
            s_Renderers.Add(this);
        }

        public Material material { get; set; }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }

    public static class SystemInfo
    {
        public static int maxTextureSize
        {
            get { return 16384; }
        }
    }

    public enum RenderTextureFormat
    {
        ARGB32
    }

    public enum TextureFormat
    {
        RGB24
    }

    public class Camera : Component
    {
        public float fieldOfView { get; set; } = 60;

        public RenderTexture targetTexture { get; set; }

        /// <summary>
        /// The stand-in renderer: no meshes, lights or shading. It paints the skybox's colour, then
        /// each renderer's material colour as a square at the centre, one world unit across as seen
        /// from its distance with this field of view.
        /// </summary>
        public void Render()
        {
            var l_Texture = targetTexture;
            l_Texture.Fill(l_Texture.width, l_Texture.height, RenderSettings.skybox ? RenderSettings.skybox.color : new Color());
            foreach (var l_Renderer in Renderer.s_Renderers)
            {
                if (l_Renderer.gameObject && l_Renderer.material)
                {
                    var l_Distance = Vector3.Distance(l_Renderer.transform.position, transform.position);
                    var l_Side = Math.Min(l_Texture.height, l_Texture.height / (2 * l_Distance * Math.Tan(fieldOfView * Math.PI / 360)));
                    l_Texture.Fill((int)l_Side, (int)l_Side, l_Renderer.material.color);
                }
            }
        }
    }

    public class RenderTexture : Object
    {
        private byte[] m_Pixels;

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture active { get; set; }

        public int width { get; private set; }

        public int height { get; private set; }

        /// <summary>
        /// RGB, row after row; made again on the first use after Release.
        /// </summary>
        internal byte[] pixels
        {
            get { return m_Pixels ?? (m_Pixels = new byte[width * height * 3]); }
        }

        public void Release()
        {
            m_Pixels = null;
        }

        /// <summary>
        /// Paints a rectangle of that size at the centre, cut to the texture.
        /// </summary>
        internal void Fill(int p_Width, int p_Height, Color p_Color)
        {
            var l_Rgb = new[] { p_Color.r, p_Color.g, p_Color.b }.Select(c => (byte)(Math.Max(0, Math.Min(1, c)) * 255)).ToArray();
            int l_Left = Math.Max(0, (width - p_Width) / 2), l_Top = Math.Max(0, (height - p_Height) / 2);
            for (int l_Y = l_Top; l_Y < Math.Min(height, l_Top + p_Height); l_Y++)
            {
                for (int l_X = l_Left; l_X < Math.Min(width, l_Left + p_Width); l_X++)
                {
                    Array.Copy(l_Rgb, 0, pixels, (l_Y * width + l_X) * 3, 3);
                }
            }
        }
    }

    public class Texture2D : Object
    {
        private readonly byte[] m_Pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            m_Pixels = new byte[width * height * 3];
        }

        public int width { get; private set; }

        public int height { get; private set; }

        /// <summary>
        /// Copies that rect of RenderTexture.active here, its corner at (destX, destY).
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var l_Source = RenderTexture.active;
            for (int l_Row = 0; l_Row < (int)source.height; l_Row++)
            {
                Array.Copy(l_Source.pixels, (((int)source.y + l_Row) * l_Source.width + (int)source.x) * 3,
                    m_Pixels, ((destY + l_Row) * width + destX) * 3, (int)source.width * 3);
            }
        }

        public byte[] EncodeToJPG(int quality)
        {
            using (var l_Stream = new MemoryStream())
            {
                new ImageWriter().WriteJpg(m_Pixels, width, height, ColorComponents.RedGreenBlue, l_Stream, quality);
                return l_Stream.ToArray();
            }
        }
    }
}
