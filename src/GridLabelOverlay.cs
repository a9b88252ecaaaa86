using System;
using System.Drawing;
using OpenTK;
using OpenTK.Graphics.ES30;

namespace AstralGamingMat
{
    /// <summary>
    /// Text on the mat: the text is drawn into a bitmap with System.Drawing whenever it changes,
    /// and shown as a textured square centred at the position, tinted by color.
    /// </summary>
    class GridLabelOverlay
    {
        public Vector4 color = Vector4.One;
        public string Text = "";

        /// <summary>
        /// Raised above the cells and templates so the text is not hidden under them.
        /// </summary>
        private float labelHeight = 0.3f;
        private ShaderRenderObject square;
        private int texture;
        private string drawn_text;

        /// <summary>
        /// The square is size cells across.
        /// </summary>
        public void Build(float size)
        {
            float half = size / 2;
            Vector3[] verts =
            {
                new Vector3(-half, -half, labelHeight),
                new Vector3(half, -half, labelHeight),
                new Vector3(half, half, labelHeight),
                new Vector3(-half, half, labelHeight),
            };
            Vector2[] coords =
            {
                new Vector2(0, 0),
                new Vector2(1, 0),
                new Vector2(1, 1),
                new Vector2(0, 1),
            };
            square = new ShaderRenderObject(verts, coords);
        }

        /// <summary>
        /// Draws the text in the upper half of the square, above the position, shrunk to fit, in
        /// white over a black shadow so that the tint shows over any cell.
        /// </summary>
        private void DrawText()
        {
            if (texture != 0)
            {
                GL.DeleteTexture(texture);
            }
            using (Bitmap image = new Bitmap(256, 256))
            using (Graphics g = Graphics.FromImage(image))
            using (StringFormat format = new StringFormat())
            {
                RectangleF area = new RectangleF(0, 0, image.Width, image.Height / 2);
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                g.Clear(System.Drawing.Color.Transparent);
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

                float font_size = 64;
                using (Font font = new Font(FontFamily.GenericSansSerif, font_size, FontStyle.Bold, GraphicsUnit.Pixel))
                {
                    SizeF text_size = g.MeasureString(Text, font);
                    font_size *= Math.Min(1, Math.Min(area.Width / text_size.Width, area.Height / text_size.Height));
                }
                using (Font font = new Font(FontFamily.GenericSansSerif, font_size, FontStyle.Bold, GraphicsUnit.Pixel))
                {
                    g.DrawString(Text, font, Brushes.Black, new RectangleF(area.X + 3, area.Y + 3, area.Width, area.Height), format);
                    g.DrawString(Text, font, Brushes.White, area, format);
                }
                texture = ShaderProgram.LoadTexture(image);
            }
            drawn_text = Text;
        }

        public void Render(ShaderProgram shader, Vector3 position)
        {
            if (string.IsNullOrEmpty(Text))
            {
                return;
            }
            // Texture mode 1 with vertex mode 1: world position with the square's own UVs.
            shader.SetTexture(ShaderProgram.TexturePreset.Blank, 1);
            if (Text != drawn_text)
            {
                DrawText();
            }
            GL.BindTexture(TextureTarget.Texture2D, texture);
            shader.color = color;
            square.SetInstances(new Vector3[] { position }, new float[] { 1 });
            square.Draw(PrimitiveType.TriangleFan);
        }
    }
}
