using System;
using System.Collections.Generic;
using System.Linq;
using OpenTK;
using OpenTK.Graphics.ES30;

namespace AstralGamingMat
{
    /// <summary>
    /// A list of mat cells drawn as copies of one cell shape, each at its cell centre raised by its
    /// own height. Build must run, with the GL context current, before Render.
    /// </summary>
    public class GameMatRenderPrimative
    {
        public ShaderProgram.TexturePreset Texture = ShaderProgram.TexturePreset.SolidColor;
        public Vector4 Color = Vector4.One;

        private ShaderRenderObject square_cell;
        private ShaderRenderObject hex_cell;
        private List<GameMatPosition> positions = new List<GameMatPosition>();
        private List<float> heights = new List<float>();

        public int InstanceCount { get { return positions.Count; } }

        /// <summary>
        /// A copy: changing it leaves the instances as they are.
        /// </summary>
        public List<GameMatPosition> Positions { get { return new List<GameMatPosition>(positions); } }

        /// <summary>
        /// Both cell shapes are triangle fans: the centre vertex first, then the rim, closing on
        /// its first rim vertex. The shader's single-pass wireframe needs that order, as it draws
        /// the lines where gl_VertexID is not 0.
        /// </summary>
        public void Build()
        {
            square_cell = new ShaderRenderObject(Fan(4, 0.5 * Math.Sqrt(2.0), Math.PI / 4));
            // Hex edges face the six neighbours at 0, 60, ... degrees, one unit away.
            hex_cell = new ShaderRenderObject(Fan(6, 1.0 / Math.Sqrt(3.0), Math.PI / 6));
        }

        private static Vector3[] Fan(int sides, double radius, double first_angle)
        {
            Vector3[] verts = new Vector3[sides + 2];
            verts[0] = Vector3.Zero;
            for (int k = 0; k <= sides; k++)
            {
                double angle = first_angle + k * 2 * Math.PI / sides;
                verts[k + 1] = new Vector3((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)), 0);
            }
            return verts;
        }

        public void AddInstance(GameMatPosition position, float height)
        {
            positions.Add(position);
            heights.Add(height);
        }

        public void AddInstances(IEnumerable<GameMatPosition> new_positions, float height)
        {
            foreach (GameMatPosition p in new_positions)
            {
                AddInstance(p, height);
            }
        }

        public void ClearInstances()
        {
            positions.Clear();
            heights.Clear();
        }

        /// <summary>
        /// Moves one instance; false when the index is out of range, such as -1 for "nothing
        /// picked".
        /// </summary>
        public bool SetInstancePosition(int index, GameMatPosition position)
        {
            if (index < 0 || index >= positions.Count)
            {
                return false;
            }
            positions[index] = position;
            return true;
        }

        /// <summary>
        /// The last instance at that cell, or -1 when there is none.
        /// </summary>
        public int FindLastInstance(GameMatPosition position)
        {
            return positions.LastIndexOf(position);
        }

        public GameMatPosition EndPosition()
        {
            return positions.Count == 0 ? GameMatPosition.Origin : positions[positions.Count - 1];
        }

        public int DistanceBetweenInstances(GameMatType mat_type)
        {
            int sum = 0;
            for (int k = 1; k < positions.Count; k++)
            {
                sum += GameMatPosition.Distance(mat_type, positions[k - 1], positions[k]);
            }
            return sum;
        }

        /// <summary>
        /// Hands the instance origins to the cell shape of the mat type and returns that shape.
        /// With distinct, an instance repeated at the same cell and height is handed on once: a
        /// measured path lists each cell several times, and stacked copies of a translucent
        /// colour would turn it opaque.
        /// </summary>
        private ShaderRenderObject Prepare(GameMatType mat_type, bool distinct)
        {
            ShaderRenderObject cell = (mat_type == GameMatType.Hex) ? hex_cell : square_cell;
            IEnumerable<Vector3> origins = positions.Select((p, k) => p.CartesianCenter(mat_type) + new Vector3(0, 0, heights[k]));
            Vector3[] instances = (distinct ? origins.Distinct() : origins).ToArray();
            cell.SetInstances(instances, Enumerable.Repeat(1.0f, instances.Length).ToArray());
            return cell;
        }

        public void Render(GameMatType mat_type, ShaderProgram shader)
        {
            if (positions.Count == 0)
            {
                return;
            }
            shader.SetTexture(Texture);
            shader.color = Color;
            Prepare(mat_type, true).Draw(PrimitiveType.TriangleFan);
        }

        /// <summary>
        /// A solid line of the given width through the instance origins, in order.
        /// </summary>
        public void RenderConnectingLine(GameMatType mat_type, ShaderProgram shader, float width)
        {
            if (positions.Count == 0)
            {
                return;
            }
            shader.SetTexture(ShaderProgram.TexturePreset.SolidColor);
            shader.color = Color;
            GL.LineWidth(width);
            Prepare(mat_type, false).DrawConnectingLine();
            GL.LineWidth(1);
        }
    }
}
