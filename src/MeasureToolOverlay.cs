using System;
using System.Collections.Generic;
using OpenTK;

namespace AstralGamingMat
{
    /// <summary>
    /// Draws a measured path as a chain of picked centre markers, a translucent line through the
    /// grid cells between them, and a distance label at the last marker. Build must run before any
    /// other member, since every field it creates is used without a null check.
    /// </summary>
    class MeasureToolOverlay
    {
        GameMatRenderPrimative measure;
        GameMatRenderPrimative lines;
        GridLabelOverlay label;
        /// <summary>
        /// Recomputed from hsv_color on every read, so a hue shift reaches lines and markers on the
        /// next Render without any other update.
        /// </summary>
        private Vector4 rgb_color { get { return HSV2RGB(); } }
        /// <summary>
        /// Index of the marker that MoveActiveTo moves; -1 means no marker is selected.
        /// </summary>
        private int picked = -1;
        /// <summary>
        /// Starts true so the first Render builds the line path; after that only a successful
        /// MoveActiveTo sets it again.
        /// </summary>
        private bool rebuild_lines = true;
        private float measureHeight = 0.05f;
        private float lineHeight = 0.04f;
        /// <summary>
        /// Hue is in degrees in X, saturation and value in Y and Z; 60 with full saturation and
        /// value gives yellow (1, 1, 0).
        /// </summary>
        private Vector4 hsv_color = new Vector4(60, 1, 1, 1);

        public int Count { get { return measure.InstanceCount; } }

        /// <summary>
        /// Each step between instances is scaled by 5 to give feet, so 6 steps shows "30".
        /// </summary>
        public void ShowDistance(GameMatType t)
        {
            label.Text = (5 * measure.DistanceBetweenInstances(t)).ToString();
        }

        /// <summary>
        /// Generate the mesh for this measure tool. Note that the tool is built as a mesh, rather than as a list of verticies
        /// This is so that lines can be generated for the overall drawing path. Since the line for the measure tool will either
        /// count as a straight line, or as a curve, all corners will count as curves. As a result, we need to have a list of points
        /// to generate curves from. A list of verticies would no longer allow that
        /// </summary>
        public void Build()
        {
            measure = new GameMatRenderPrimative();
            measure.Texture = ShaderProgram.TexturePreset.Measure;
            measure.Build();

            lines = new GameMatRenderPrimative();
            lines.Color = rgb_color;
            lines.Texture = ShaderProgram.TexturePreset.SolidColor;
            lines.Build();

            label = new GridLabelOverlay();
            label.color = rgb_color;
            label.Build(2f);
        }

        public void Clear()
        {
            measure.ClearInstances();
            lines.ClearInstances();
            label.Text = "";
        }

        public void Render(GameMatType mat_type, ShaderProgram shader)
        {
            if (rebuild_lines)
            {
                RebuildLines(mat_type);
            }

            lines.Color = rgb_color;
            // Color is reassigned from rgb_color just above on every frame, so this alpha of 0.5
            // never carries over between frames.
            lines.Color.W = 0.5f;
            lines.Render(mat_type, shader);

            measure.Color = rgb_color;
            measure.Render(mat_type, shader);

            measure.RenderConnectingLine(mat_type, shader, 5f);

            // The label follows the last marker, so it sits wherever the path currently ends.
            label.Render(shader, measure.EndPosition().CartesianCenter(mat_type));
        }

        public void Add(GameMatPosition p, bool do_pick)
        {
            measure.AddInstance(p, measureHeight);
            if (do_pick)
            {
                // Only the newest marker can be picked here; with do_pick false the earlier
                // selection stays.
                picked = measure.InstanceCount - 1;
            }
        }

        public bool MoveActiveTo(GameMatPosition p)
        {
            // With nothing picked, picked is -1, and the result of SetInstancePosition decides
            // whether the lines are rebuilt.
            var r = measure.SetInstancePosition(picked, p);
            if (r)
            {
                rebuild_lines = true;
            }
            return r;
        }

        /// <summary>
        /// Find a measure tool center that is near the given position, select it if found
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public bool Pick(GameMatPosition p)
        {
            // The last matching instance is chosen, so when markers overlap the most recently
            // added one wins.
            picked = measure.FindLastInstance(p);
            return picked >= 0; // if nothing was picked, return false
        }

        /// <summary>
        /// Unpick the currently selected point
        /// </summary>
        public void Unpick()
        {
            picked = -1;
        }

        private void RebuildLines(GameMatType mat_type)
        {
            // RemoveAt below changes this list, so the first position must be read before the
            // loop.
            List<GameMatPosition> positions = measure.Positions;
            List<GameMatPosition> line_positions = new List<GameMatPosition>();

            // With no markers, the early return leaves rebuild_lines true, so the rebuild is tried
            // again on the next frame.
            if (positions.Count == 0)
            {
                return;
            }

            GameMatPosition last = positions[0];
            positions.RemoveAt(0);

            // build lines
            foreach (GameMatPosition center in positions)
            {
                // Each segment is split into 50 points, so three markers give two segments and 100
                // line instances.
                line_positions.AddRange(GameMatPosition.BuildLine(mat_type, last, center, 50));
                last = center;
            }

            // Old instances are cleared first, otherwise each rebuild would add a second copy of
            // the path.
            lines.ClearInstances();

            lines.AddInstances(line_positions, lineHeight);

            rebuild_lines = false;
        }

        /// <summary>
        /// Shift the hue of the tool color
        /// </summary>
        public void ShiftColor(float delta)
        {
            // Each call moves the hue by 10 degrees in the direction of delta's sign, whatever its
            // size. Adding 360 first keeps the result non-negative before the modulo, so 0 stepped
            // down gives 350. A delta of zero leaves the hue unchanged.
            hsv_color.X = (hsv_color.X + 360 + 10 * Math.Sign(delta)) % 360;
            // The line and marker colours are read fresh in Render, but the label stores its own
            // copy and has to be updated here.
            label.color = rgb_color;
        }

        /// <summary>
        /// Standard HSV to RGB conversion with hue in degrees; the result is always opaque.
        /// </summary>
        public Vector4 HSV2RGB()
        {
            float r, g, b;
            float h = hsv_color.X;
            float s = hsv_color.Y;
            float v = hsv_color.Z;
            if (s == 0)
            {
                r = v;
                g = v;
                b = v;
            }
            else
            {
                h = h / 60.0f;
                // i picks the 60-degree sector of the hue; hue stays below 360, so i is 0 to 5.
                int i = (int)Math.Floor(h);
                // f is how far into the sector the hue lies; at hue 90, i is 1 and f is 0.5.
                float f = h - i;
                float p = v * (1 - s);
                float q = v * (1 - s * f);
                float t = v * (1 - s * (1 - f));
                switch (i)
                {
                    case 0:
                        {
                            r = v;
                            g = t;
                            b = p;
                            break;
                        }
                    case 1:
                        {
                            r = q;
                            g = v;
                            b = p;
                            break;
                        }
                    case 2:
                        {
                            r = p;
                            g = v;
                            b = t;
                            break;
                        }
                    case 3:
                        {
                            r = p;
                            g = q;
                            b = v;
                            break;
                        }
                    case 4:
                        {
                            r = t;
                            g = p;
                            b = v;
                            break;
                        }
                    // Sector 5 covers hues from 300 up to 360.
                    default: // case 5:
                        {
                            r = v;
                            g = p;
                            b = q;
                            break;
                        }
                }
            }
            return new Vector4(r, g, b, 1);
        }

    }
}
