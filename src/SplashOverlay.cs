/*
 * Draws a splash screen as one square covering clip space from -1 to 1: first filled with a wipe
 * color, then overlaid with a chosen texture. Build must run before Render, since Render draws the
 * square that Build creates.
 */
using OpenTK;
using OpenTK.Graphics.ES30;

namespace AstralGamingMat
{
    class SplashOverlay
    {
        private ShaderRenderObject square;

        public void Build()
        {
            // Corners go counter-clockwise, so a triangle fan covers the square, and each UV below
            // pins its corner to the texture's 0..1 range.
            Vector3[] verts = new Vector3[4];
            verts[0] = new Vector3(-1, -1, 1);
            verts[1] = new Vector3(1, -1, 1);
            verts[2] = new Vector3(1, 1, 1);
            verts[3] = new Vector3(-1, 1, 1);

            Vector2[] coords = new Vector2[4];
            coords[0] = new Vector2(0, 0);
            coords[1] = new Vector2(1, 0);
            coords[2] = new Vector2(1, 1);
            coords[3] = new Vector2(0, 1);



            square = new ShaderRenderObject(verts, coords);
        }

        public void Render(ShaderProgram shader, ShaderProgram.TexturePreset texture, Vector4 background_wipe_color)
        {
            shader.color = background_wipe_color;
            shader.SetTexture(ShaderProgram.TexturePreset.SplashColor);
            square.Draw(PrimitiveType.TriangleFan);

            // This pass is drawn second, so the texture lands over the background fill.
            shader.color = new Vector4(1, 1, 1, 1);
            shader.SetTexture(texture);
            square.Draw(PrimitiveType.TriangleFan);
        }
    }
}
