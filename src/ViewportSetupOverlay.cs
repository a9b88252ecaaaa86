/*
 * Draws a translucent overlay from one vertex buffer: a quad spanning -1 to 1 and, from the fifth
 * vertex on, a fan around the top-right corner covering a band Gap wide along the right and top
 * edges. Build must run before Render.
 */
using OpenTK;
using OpenTK.Graphics.ES30;

namespace AstralGamingMat
{
    class ViewportSetupOverlay
    {
        ShaderRenderObject hud;

        /// <summary>
        /// In vertex units, so 0.2 is a tenth of the -1 to 1 span; read only by Build.
        /// </summary>
        public static float Gap = 0.2f;

        public void Build()
        {
            Vector3[] verts =
            {
                new Vector3(-1.0f, -1.0f, -0.1f),
                new Vector3(1.0f, -1.0f, -0.1f),
                new Vector3(1.0f, 1.0f, -0.1f),
                new Vector3(-1.0f, 1.0f, -0.1f),
                new Vector3(1.0f, 1.0f, -0.1f),
                new Vector3(1.0f, -1.0f, -0.1f),

                new Vector3(1.0f - Gap, -1.0f, -0.1f),
                new Vector3(1.0f - Gap, 1.0f - Gap, -0.1f),
                new Vector3(-1.0f, 1.0f - Gap, -0.1f),
                new Vector3(-1.0f, 1.0f, -0.1f),
            };

            hud = new ShaderRenderObject(verts);
        }

        public void Render(ShaderProgram shader)
        {
            shader.SetTexture(ShaderProgram.TexturePreset.Viewport);
            shader.color = new Vector4(0.0f, 0.0f, 1.0f, 0.1f);
            hud.Draw(PrimitiveType.TriangleFan);

            shader.color = new Vector4(1.0f, 0.0f, 0.0f, 0.25f);
            hud.Draw(PrimitiveType.TriangleFan, 4);
        }
    }
}
