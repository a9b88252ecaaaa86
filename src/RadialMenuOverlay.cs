/*
 * Builds and draws a circular pop-up menu in screen space: Build lays out one ring-shaped wedge
 * per entry of the options array, plus an icon square and an icon circle placed inside each wedge,
 * all stretched vertically by the screen aspect ratio. Render tints every wedge, highlighting the
 * one under the pick point and greying Blank entries, then draws each entry's icon or a plain blue
 * square for entries without one. ChoiceFromVector maps a pick point back to an entry using the
 * same menuOrder, radii and aspect that Build stored, so Build must run before Render or
 * ChoiceFromVector. Each Build call disposes the previous render objects through Clear before
 * creating new ones.
 */
using System;
using OpenTK;
using OpenTK.Graphics.ES30;

namespace AstralGamingMat
{
    /// <summary>
    /// Wedge i covers the angular span from i/n to (i+1)/n of a full turn, counterclockwise from
    /// the +X axis, where n is the number of options.
    /// </summary>
    class RadialMenuOverlay
    {
        /// <summary>
        /// Number of steps to break menu area into
        /// </summary>
        private int wedge_steps = 18;

        /// <summary>
        /// Percent of the wedge space to fill in
        /// </summary>
        private const float wedge_tweek = 0.5f;

        /// <summary>
        /// These three starting values are overwritten on every Build call; they only hold before
        /// the first Build.
        /// </summary>
        private float gap_size = 0.025f;
        private float min_radius = 0.05f;
        private float max_radius = 0.6f;

        /// <summary>
        /// The max radius if considered in pixels
        /// </summary>
        private float max_pixel_radius = 200f;

        /// <summary>
        /// square_size is the half-width of an icon, and square_offset is the fraction of
        /// max_radius at which each icon is centred along its wedge's middle direction.
        /// </summary>
        private float square_size = 1;
        private float square_offset = 0.7f;

        /// <summary>
        /// Index order is significant: the same array is read by Build for geometry, by Render for
        /// colours and icons, and by ChoiceFromVector for hit testing.
        /// </summary>
        private MenuChoice[] menuOrder;

        /// <summary>
        /// Because this reads menuOrder, it fails until Build has stored an options array.
        /// </summary>
        private int wedge_count { 
            get
            {
                return menuOrder.Length;
            }
        }

        /// <summary>
        /// Organize a mesh to show off all radial menu options as a set of wedges
        /// </summary>
        private ShaderRenderObject[] wedges = null;
        /// <summary>
        /// These arrays are parallel to wedges and menuOrder: squares hold the icon quads, and
        /// circles hold the round icons used for paint textures.
        /// </summary>
        private ShaderRenderObject[] squares = null;
        private ShaderRenderObject[] circles = null;

        /// <summary>
        /// The Y components of all geometry are multiplied by this ratio, and ChoiceFromVector
        /// divides it back out.
        /// </summary>
        private float aspect;

        /// <summary>
        /// Build a set of wedges over the given area
        /// </summary>
        /// <param name="width">This is the pixel width of the screen</param>
        /// <param name="height">This is the pixel height of the screen</param>
        public void Build(float width, float height, Vector3 center, MenuChoice[] options)
        {
            menuOrder = options;

            // With the viewport spanning 2 units across its width, this makes the outer radius 200
            // pixels. For example, a width of 1000 gives max_radius 0.4, min_radius 0.03 and
            // gap_size 0.015.
            max_radius = max_pixel_radius * 2 / width;

            min_radius = max_radius * 0.075f;

            gap_size = min_radius * 0.5f;

            // The floor of 10 stops icons growing when there are few options. With 6 options and
            // max_radius 0.4 the half-width is 1.5*0.4/10 = 0.06; with 20 options it is 0.03.
            square_size = 1.5f * max_radius / Math.Max(10, wedge_count);

            aspect = width / height;

            // This must run while wedges, squares and circles still refer to the previous objects,
            // because the next lines replace those arrays.
            Clear();

            // the depth is set to 0 because it should be projected directly onto the camera field, and shouldn't be moved
            // by any camera shifts
            float i_depth = 0;

            wedges = new ShaderRenderObject[wedge_count];
            squares = new ShaderRenderObject[wedge_count];
            circles = new ShaderRenderObject[wedge_count];

            Vector3[] verts;

            // for each wedge
            for (int i = 0; i < wedge_count; i++)
            {
                // Vertices alternate inner and outer points along the arc, which is the layout the
                // TriangleStrip draw in Render expects.
                verts = new Vector3[2 * wedge_steps];

                // get the angle we want to build wedge around
                double theta = (i + 0.5f) / wedge_count * 2.0f * Math.PI;
                // build this offset to the center of the wedge
                Vector3 i_offset = new Vector3((float)Math.Cos(theta), (float)Math.Sin(theta) * aspect, 0);

                // for each swing step
                for (int j = 0; j < wedge_steps; j++)
                {
                    // build the angle of the vertex point
                    double alpha = theta + ((float)j / (wedge_steps - 1) - 0.5f) * (2 * Math.PI / wedge_count);

                    // build the points for off the edges of the wedge
                    Vector2 vector_offset = new Vector2((float)Math.Cos(alpha), (float)Math.Sin(alpha) * aspect) * (min_radius - gap_size);
                    // Each wedge's inner and outer edges are set gap_size in from min_radius and
                    // max_radius. The whole wedge is then pushed gap_size outward along its centre
                    // direction, which opens visible gaps between neighbouring wedges.
                    verts[2 * j] = new Vector3(vector_offset.X, vector_offset.Y, i_depth) + center + i_offset * gap_size;

                    vector_offset = new Vector2((float)Math.Cos(alpha), (float)Math.Sin(alpha) * aspect) * (max_radius - gap_size);
                    verts[2 * j + 1] = new Vector3(vector_offset.X, vector_offset.Y, i_depth) + center + i_offset * gap_size;
                }

                // The icon quad is listed corner by corner in counterclockwise order so a
                // TriangleFan covers it. It sits at depth -1, unlike the wedges at depth 0.
                Vector3[] square_verts = new Vector3[4];
                square_verts[0] = new Vector3(-square_size, -square_size * aspect, -1) + i_offset * max_radius * square_offset + center;
                square_verts[1] = new Vector3(square_size, -square_size * aspect, -1) + i_offset * max_radius * square_offset + center;
                square_verts[2] = new Vector3(square_size, square_size * aspect, -1) + i_offset * max_radius * square_offset + center;
                square_verts[3] = new Vector3(-square_size, square_size * aspect, -1) + i_offset * max_radius * square_offset + center;

                Vector2[] square_uvs = new Vector2[4];
                square_uvs[0] = new Vector2(0, 0);
                square_uvs[1] = new Vector2(1, 0);
                square_uvs[2] = new Vector2(1, 1);
                square_uvs[3] = new Vector2(0, 1);


                // circles take a lot of steps since i want them to take up a decent portion of the overlay
                Vector3[] circle_verts = new Vector3[wedge_steps + 2];
                // Vertex 0 is the fan centre. The loop below adds wedge_steps+1 rim points, and
                // the last one repeats the first at angle 2π so the fan and the outline close.
                Vector2[] circle_uvs = new Vector2[wedge_steps + 2];
                circle_verts[0] = i_offset * max_radius * square_offset + center;
                circle_uvs[0] = new Vector2(0.5f, 0.5f);

                for (int sp = 0; sp <= wedge_steps; sp++)
                {
                    Vector2 this_step = new Vector2((float)Math.Cos(sp * 2 * Math.PI / wedge_steps), (float)Math.Sin(sp * 2 * Math.PI / wedge_steps));
                    circle_verts[sp + 1] = new Vector3(this_step.X * square_size, this_step.Y * square_size * aspect, -1) + i_offset * max_radius * square_offset + center;
                    // Rim UVs lie on a circle of radius 0.5 around the texture centre, so the
                    // texture's inscribed disc is mapped onto the icon.
                    circle_uvs[sp + 1] = this_step * 0.5f + circle_uvs[0];
                }

                wedges[i] = new ShaderRenderObject(verts);
                squares[i] = new ShaderRenderObject(square_verts, square_uvs);
                circles[i] = new ShaderRenderObject(circle_verts, circle_uvs);
            }
        }

        /// <summary>
        /// Draw the menu, highlighting the wedge under the pick point
        /// </summary>
        /// <param name="pick_vector">In Menu viewport coordinates</param>
        public void Render(ShaderProgram shader, Vector2 pick_vector)
        {
            shader.SetTexture(ShaderProgram.TexturePreset.Viewport);
            // The hovered choice is computed once and compared by value, so if several wedges hold
            // the same choice, all of them are highlighted.
            MenuChoice menu = ChoiceFromVector(pick_vector);

            Vector4 this_color;
            Vector4 selected_color = new Vector4(1, 0.0f, 0.5f, 0.8f);
            Vector4 blank_color = new Vector4(0.25f, 0.25f, 0.25f, 0.8f);
            for (int i = 0; i < wedge_count; i++)
            {
                this_color = new Vector4(1, 1, 1, 0.8f);
                if (menu == menuOrder[i])
                {
                    // if the current wedge is the selected wedge, change its color
                    this_color = selected_color;
                }
                // This test comes after the selection test, so a Blank wedge stays grey even while
                // it is hovered.
                if (menuOrder[i] == MenuChoice.Blank)
                {
                    // blank wedges are always greyed out
                    this_color = blank_color;
                }
                
                shader.color = this_color;

                wedges[i].Draw(PrimitiveType.TriangleStrip);
            }

            for (int i = 0; i < wedge_count; i++)
            {
                bool paint_type = false;
                // Images are drawn untinted; without this they took the colour left by the last
                // wedge, the blue square or the black outline drawn before them.
                shader.color = new Vector4(1, 1, 1, 1);

                // Choices not listed here, such as Arc, Null and None, fall to the default and get
                // a solid blue square instead of an icon.
                switch (menuOrder[i])
                {
                    case MenuChoice.Measure:
                        shader.SetTexture("icons_ruler", 2);
                        break;
                    case MenuChoice.Paint:
                        shader.SetTexture("icons_brush", 2);
                        break;
                    case MenuChoice.Threat:
                        shader.SetTexture("icons_threat", 2);
                        break;
                    case MenuChoice.LineOfSight:
                        shader.SetTexture("icons_light", 2);
                        break;
                    case MenuChoice.View:
                        shader.SetTexture("icons_view", 2);
                        break;
                    case MenuChoice.Radius:
                    case MenuChoice.Area:
                        shader.SetTexture("icons_radius", 2);
                        break;
                    case MenuChoice.Cone:
                        shader.SetTexture("icons_cone", 2);
                        break;

                    case MenuChoice.FileNew:
                        shader.SetTexture("icons_new", 2);
                        break;
                    case MenuChoice.FileOpen:
                        shader.SetTexture("icons_open", 2);
                        break;
                    case MenuChoice.FileSave:
                        shader.SetTexture("icons_save", 2);
                        break;
                    case MenuChoice.Options1:
                    case MenuChoice.Options2:
                    case MenuChoice.Options3:
                        shader.SetTexture("icons_options", 2);
                        break;

                    case MenuChoice.ToggleHex:
                        shader.SetTexture("icons_hex", 2);
                        break;
                    case MenuChoice.ToggleGrid:
                        shader.SetTexture("icons_grid", 2);
                        break;

                    case MenuChoice.Maximize:
                        shader.SetTexture("icons_maximize", 2);
                        break;
                    case MenuChoice.Help:
                        shader.SetTexture("icons_help", 2);
                        break;

                    case MenuChoice.ExitProgram:
                        shader.SetTexture("icons_close", 2);
                        break;

                    case MenuChoice.Blank:
                        shader.SetTexture("icons_blank", 2);
                        break;

                    case MenuChoice.PaintErase:
                        shader.SetTexture("icons_erase", 2);
                        break;

                    case MenuChoice.PaintDone:
                        shader.SetTexture("icons_finish", 2);
                        break;

                    case MenuChoice.PaintBlank:
                        // The Paint terrain choices use the map texture presets themselves, so the
                        // icon previews the terrain. They are flagged so that they are drawn as
                        // outlined circles.
                        shader.SetTexture(ShaderProgram.TexturePreset.Blank, 2);
                        paint_type = true;
                        break;
                    case MenuChoice.PaintGrass:
                        shader.SetTexture(ShaderProgram.TexturePreset.Grass, 2);
                        paint_type = true;
                        break;
                    case MenuChoice.PaintWater:
                        shader.SetTexture(ShaderProgram.TexturePreset.Water, 2);
                        paint_type = true;
                        break;
                    case MenuChoice.PaintFire:
                        shader.SetTexture(ShaderProgram.TexturePreset.Fire, 2);
                        paint_type = true;
                        break;
                    case MenuChoice.PaintDirt:
                        shader.SetTexture(ShaderProgram.TexturePreset.Dirt, 2);
                        paint_type = true;
                        break;
                    case MenuChoice.PaintStone:
                        shader.SetTexture(ShaderProgram.TexturePreset.Stone, 2);
                        paint_type = true;
                        break;
                    case MenuChoice.PaintSky:
                        shader.SetTexture(ShaderProgram.TexturePreset.Sky, 2);
                        paint_type = true;
                        break;
                    case MenuChoice.PaintCobble:
                        shader.SetTexture(ShaderProgram.TexturePreset.Cobble, 2);
                        paint_type = true;
                        break;
                    case MenuChoice.PaintMagic:
                        shader.SetTexture(ShaderProgram.TexturePreset.Magic, 2);
                        paint_type = true;
                        break;

                    default:
                        shader.SetTexture(ShaderProgram.TexturePreset.SolidColor, 2);
                        // Being set after the white reset above, this colour applies only to this
                        // square.
                        shader.color = new Vector4(0,0,1,1);
                        break;
                }
                // Paint terrain icons are drawn as a filled circle and then outlined in black.
                // Every other choice uses the textured square.
                if (paint_type)
                {
                    circles[i].Draw(PrimitiveType.TriangleFan);

                    // add a circle outline to distinguish map types
                    shader.SetTexture(ShaderProgram.TexturePreset.SolidColor, 2);
                    shader.color = ShaderProgram.Black;
                    // The line width is restored to 1 right after the outline so later line
                    // drawing is not thickened.
                    GL.LineWidth(3);
                    circles[i].Draw(PrimitiveType.LineStrip, 1);
                    GL.LineWidth(1);
                }
                else
                {
                    squares[i].Draw(PrimitiveType.TriangleFan);
                }
            }
        }

        /// <summary>
        /// Null is returned for points inside the inner radius and for out-of-range indices, and
        /// None for points at or beyond the outer radius. Neither is treated as a menu entry.
        /// </summary>
        public enum MenuChoice
        {
            Null,
            None,
            Blank,

            Measure,
            Paint,

            Radius,
            Cone,
            LineOfSight,
            Threat,
            View,
            Arc,
            Area,

            FileNew,
            FileOpen,
            FileSave,
            Options1,
            Options2,
            Options3,

            ToggleGrid,
            ToggleHex,
            Maximize,

            Help,
            ExitProgram,

            PaintErase,
            PaintBlank,
            PaintStone,
            PaintDirt,
            PaintGrass,
            PaintWater,
            PaintCobble,
            PaintFire,
            PaintMagic,
            PaintSky,

            PaintDone,
        }

        /// <summary>
        /// Find the menu choice under the given pick point
        /// </summary>
        /// <param name="pick_vector">In Menu viewport coordinates</param>
        public MenuChoice ChoiceFromVector(Vector2 pick_vector)
        {
            // This undoes the vertical aspect stretch applied in Build, so the point can be tested
            // against circular radii. Without it, wedges would be picked wrongly whenever width
            // differs from height.
            pick_vector.Y /= aspect;

            if (pick_vector.Length <= min_radius)
            {
                return MenuChoice.Null;
            }

            if (pick_vector.Length >= max_radius)
            {
                return MenuChoice.None;
            }

            // Acos only yields 0 to π. The Y test below mirrors points in the lower half into π to
            // 2π, giving a full counterclockwise angle from +X.
            double angle = Math.Acos(Vector2.Dot(pick_vector.Normalized(), Vector2.UnitX));

            if (pick_vector.Y < 0)
            {
                angle = 2 * Math.PI - angle;
            }

            // Example with 6 wedges: an angle of 100° (1.745 rad) gives floor(6*1.745/6.283) =
            // floor(1.67) = 1, the wedge centred at 90°. The modulo maps an angle of exactly 2π,
            // which would give 6, back to 0.
            int wedge_index = (int)Math.Floor(wedge_count * angle / (2 * Math.PI)) % wedge_count;

            if ((wedge_index >= 0) && (wedge_index < wedge_count))
                return menuOrder[wedge_index];
            else
                return MenuChoice.Null;
        }

        /// <summary>
        /// Only the GPU objects are disposed here. The arrays stay non-null, so Clear must be
        /// followed by Build, which replaces them, before any Render.
        /// </summary>
        private void Clear()
        {
            if (wedges != null)
            {
                for (int i = 0; i < wedges.Length; i++)
                {
                    wedges[i].Dispose();
                }
            }
            if (squares != null)
            {
                for (int i = 0; i < squares.Length; i++)
                {
                    squares[i].Dispose();
                }
            }
            if (circles != null)
            {
                for (int i = 0; i < circles.Length; i++)
                {
                    circles[i].Dispose();
                }
            }
        }
    }
}
