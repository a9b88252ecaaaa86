/*
 * Builds the single GL program from ShaderSource's two shaders and exposes its uniforms as
 * write-only properties, each of which pushes its value at once through a cached uniform location.
 * Picking a texture goes through the presets table, which turns a TexturePreset into the shader's
 * texture_mode and vertex_mode numbers and, for some presets, an embedded image. Images are loaded
 * lazily with BindImage and cached by name as GL textures along with their aspect ratio. The
 * setters take effect only while this program is the one in use, and only the constructor calls
 * UseProgram.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using OpenTK;
using OpenTK.Graphics.ES30;

using AstralGamingMat.Properties;

namespace AstralGamingMat
{
    /// <summary>
    /// The one shader program that every overlay draws with: ShaderSource's vertex and fragment
    /// shaders, kept in use, with a property per uniform. Create it with the GL context current.
    /// </summary>
    public class ShaderProgram
    {
        /// <summary>
        /// Texture modes and vertex modes are the numbers that ShaderSource's shaders switch on.
        /// </summary>
        public enum TexturePreset { Null, SolidColor, Blank, Grass, Dirt, Stone, Water, Fire, Magic, Threat, Measure, Sky, Cobble, Viewport, SplashColor, Splash }

        /// <summary>
        /// One row of the presets table. When image is null, SetTexture leaves whatever texture is
        /// already bound untouched and the shader draws from its mode numbers alone.
        /// </summary>
        private class PresetMode
        {
            public int texture_mode;
            public int vertex_mode;
            public string image;

            public PresetMode(int texture, int vertex, string image_name)
            {
                texture_mode = texture;
                vertex_mode = vertex;
                image = image_name;
            }
        }

        /// <summary>
        /// Every TexturePreset has an entry, so presets[preset] only throws KeyNotFoundException
        /// for a value cast from outside the enum. For example, Measure sets texture mode 7 and
        /// vertex mode 4 and binds nothing, while Splash sets 9 and 2 and binds "splash".
        /// </summary>
        private static readonly Dictionary<TexturePreset, PresetMode> presets = new Dictionary<TexturePreset, PresetMode>
        {
            { TexturePreset.Null, new PresetMode(-1, 0, null) },
            { TexturePreset.SolidColor, new PresetMode(0, 0, null) },
            { TexturePreset.Blank, new PresetMode(1, 0, "blank") },
            { TexturePreset.Grass, new PresetMode(1, 0, "grass") },
            { TexturePreset.Dirt, new PresetMode(1, 0, "dirt") },
            { TexturePreset.Stone, new PresetMode(1, 0, "stone") },
            { TexturePreset.Water, new PresetMode(2, 0, "water") },
            { TexturePreset.Fire, new PresetMode(3, 0, null) },
            { TexturePreset.Magic, new PresetMode(4, 0, null) },
            { TexturePreset.Threat, new PresetMode(5, 0, null) },
            { TexturePreset.Measure, new PresetMode(7, 4, null) },
            { TexturePreset.Sky, new PresetMode(8, 0, null) },
            { TexturePreset.Cobble, new PresetMode(11, 0, "cobble") },
            { TexturePreset.Viewport, new PresetMode(0, 2, null) },
            { TexturePreset.SplashColor, new PresetMode(10, 2, null) },
            { TexturePreset.Splash, new PresetMode(9, 2, "splash") },
        };

        public static readonly Vector4 Black = new Vector4(0, 0, 0, 1);

        /// <summary>
        /// The uniforms cache also keeps -1 for names the linker dropped, so they are looked up
        /// only once. GL silently ignores uniform calls at location -1.
        /// </summary>
        private int program;
        private Dictionary<string, int> uniforms = new Dictionary<string, int>();
        /// <summary>
        /// GL textures by image name, each loaded on its first use, with its width over height.
        /// </summary>
        private Dictionary<string, int> textures = new Dictionary<string, int>();
        private Dictionary<string, float> texture_aspects = new Dictionary<string, float>();

        public ShaderProgram()
        {
            int vertex = Compile(ShaderType.VertexShader, ShaderSource.vertex);
            int fragment = Compile(ShaderType.FragmentShader, ShaderSource.fragment);

            program = GL.CreateProgram();
            GL.AttachShader(program, vertex);
            GL.AttachShader(program, fragment);
            // ShaderRenderObject feeds the attributes at these locations.
            GL.BindAttribLocation(program, 0, "in_position");
            GL.BindAttribLocation(program, 1, "in_uv");
            GL.BindAttribLocation(program, 2, "origin_offset");
            GL.BindAttribLocation(program, 3, "viz");
            // Attribute bindings take effect only at link time, so they must come before this
            // call.
            GL.LinkProgram(program);

            int linked;
            GL.GetProgram(program, GetProgramParameterName.LinkStatus, out linked);
            if (linked == 0)
            {
                throw new InvalidOperationException("Shader link failed: " + GL.GetProgramInfoLog(program));
            }
            // Once the program is linked it no longer needs the shader objects, and deleting them
            // here only frees them when they are detached.
            GL.DeleteShader(vertex);
            GL.DeleteShader(fragment);

            // glUniform writes to the program in use, so the program must be made current before
            // the defaults below are set. The defaults are identity matrices, a white colour and
            // the untextured SolidColor mode.
            GL.UseProgram(program);
            modelMatrix = Matrix4.Identity;
            projection_matrix = Matrix4.Identity;
            view_matrix = Matrix4.Identity;
            color = Vector4.One;
            SetTexture(TexturePreset.SolidColor);
        }

        private static int Compile(ShaderType type, string source)
        {
            int shader = GL.CreateShader(type);
            GL.ShaderSource(shader, source);
            GL.CompileShader(shader);

            int compiled;
            GL.GetShader(shader, ShaderParameter.CompileStatus, out compiled);
            if (compiled == 0)
            {
                throw new InvalidOperationException(type + " compile failed: " + GL.GetShaderInfoLog(shader));
            }
            return shader;
        }

        /// <summary>
        /// Looks a location up in GL on the first use of a name and serves later calls from the
        /// dictionary.
        /// </summary>
        private int Location(string name)
        {
            int location;
            if (!uniforms.TryGetValue(name, out location))
            {
                location = GL.GetUniformLocation(program, name);
                uniforms[name] = location;
            }
            return location;
        }

        private void SetInt(string name, int value)
        {
            GL.Uniform1(Location(name), value);
        }

        private void SetFloat(string name, float value)
        {
            GL.Uniform1(Location(name), value);
        }

        private void SetMatrix(string name, Matrix4 value)
        {
            GL.UniformMatrix4(Location(name), false, ref value);
        }

        private void SetVector(string name, Vector4 value)
        {
            GL.Uniform4(Location(name), value);
        }

        /// <summary>
        /// These properties have no getters, because the values live only in GL. Every assignment
        /// costs one GL call, even when the value is unchanged.
        /// </summary>
        public Vector4 color { set { SetVector("basic_color", value); } }
        public Vector4 wire_color { set { SetVector("wire_color", value); } }
        public Matrix4 modelMatrix { set { SetMatrix("model_matrix", value); } }
        public Matrix4 projection_matrix { set { SetMatrix("projection_matrix", value); } }
        public Matrix4 view_matrix { set { SetMatrix("view_matrix", value); } }
        /// <summary>
        /// Seconds since start; the procedural textures, the pulse and the splash fade run on it.
        /// </summary>
        public float time { set { SetFloat("time", value); } }
        public float fade_start_time { set { SetFloat("fade_start_time", value); } }
        public float view_aspect { set { SetFloat("view_aspect", value); } }
        public float wire_cutoff { set { SetFloat("wire_cutoff", value); } }
        public int wire_mode { set { SetInt("wire_mode", value); } }
        public int splat_mode { set { SetInt("splat_mode", value); } }

        /// <summary>
        /// Uses the vertex mode stored with the preset, such as 2 for Viewport.
        /// </summary>
        public void SetTexture(TexturePreset preset)
        {
            SetTexture(preset, presets[preset].vertex_mode);
        }

        /// <summary>
        /// Keeps the preset's texture mode and image but replaces its vertex mode. For example,
        /// SetTexture(TexturePreset.Grass, 2) draws the grass image with vertex mode 2.
        /// </summary>
        public void SetTexture(TexturePreset preset, int vertex_mode)
        {
            PresetMode mode = presets[preset];
            SetInt("texture_mode", mode.texture_mode);
            SetInt("vertex_mode", vertex_mode);
            if (mode.image != null)
            {
                BindImage(mode.image);
            }
        }

        /// <summary>
        /// Draws the named image from Properties.Resources, tinted by the colour.
        /// </summary>
        public void SetTexture(string image_name, int vertex_mode)
        {
            // Texture mode 1 is the same plain image mode that Blank, Grass, Dirt and Stone use.
            SetInt("texture_mode", 1);
            SetInt("vertex_mode", vertex_mode);
            BindImage(image_name);
        }

        /// <summary>
        /// On the first use of a name, the bitmap is read from the assembly, uploaded, measured and
        /// disposed. Later calls only rebind the cached texture and resend its aspect ratio. The
        /// texture is cached only after LoadTexture returns, so if loading throws, nothing is
        /// cached.
        /// </summary>
        private void BindImage(string image_name)
        {
            int texture;
            if (!textures.TryGetValue(image_name, out texture))
            {
                using (Bitmap image = Resources.GetImage(image_name))
                {
                    texture = LoadTexture(image);
                    // The cast keeps the division fractional, so a 300 by 200 image gives 1.5
                    // rather than 1.
                    texture_aspects[image_name] = (float)image.Width / image.Height;
                }
                textures[image_name] = texture;
            }
            GL.BindTexture(TextureTarget.Texture2D, texture);
            SetFloat("texture_aspect", texture_aspects[image_name]);
        }

        /// <summary>
        /// Uploads the bitmap as a new GL texture, its bottom row at v = 0, and leaves it bound.
        /// </summary>
        public static int LoadTexture(Bitmap image)
        {
            int texture = GL.GenTexture();
            // Binding first makes TexImage2D and the TexParameter calls below act on this new
            // texture, and it stays bound after the method returns.
            GL.BindTexture(TextureTarget.Texture2D, texture);

            // Format32bppArgb gives 4 bytes per pixel, stored in memory as blue, green, red,
            // alpha. That order is why the upload below passes BgraExt.
            BitmapData data = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            byte[] pixels = new byte[data.Stride * data.Height];
            Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
            image.UnlockBits(data);
            GL.TexImage2D(TextureTarget2d.Texture2D, 0, TextureComponentCount.Rgba, image.Width, image.Height, 0, (OpenTK.Graphics.ES30.PixelFormat)All.BgraExt, PixelType.UnsignedByte, FlipRows(pixels, data.Stride));

            // No mipmaps are generated, so the minification filter must not be a mipmap filter or
            // the texture would be incomplete. Repeat wrapping tiles the image when UVs go past 0
            // to 1.
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)TextureWrapMode.Repeat);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)TextureWrapMode.Repeat);
            return texture;
        }

        /// <summary>
        /// The rows in the other order: bitmaps run top down, GL's pixels bottom up.
        /// </summary>
        public static byte[] FlipRows(byte[] pixels, int stride)
        {
            byte[] flipped = new byte[pixels.Length];
            // The row count is the byte length divided by the stride. Row r goes to the r-th slot
            // from the end: with 3 rows of stride 8, row 0 (bytes 0 to 7) lands at bytes 16 to 23
            // and row 2 lands at bytes 0 to 7.
            for (int row = 0; row < pixels.Length / stride; row++)
            {
                Array.Copy(pixels, row * stride, flipped, pixels.Length - (row + 1) * stride, stride);
            }
            return flipped;
        }
    }
}
