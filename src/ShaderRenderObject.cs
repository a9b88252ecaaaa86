using System;
using System.Linq;
using OpenTK;
using OpenTK.Graphics.ES30;

namespace AstralGamingMat
{
    public class ShaderRenderObject : IDisposable
    {
        int vao, vertex_vbo, uv_vbo;
        int instance_origin_vbo, visibility_vbo, line_vao;
        int vertex_count, instance_count;

        bool _disposed;

        public int InstanceCount
        {
            get
            {
                return instance_count;
            }
        }
        public ShaderRenderObject(Vector3[] vertices)
        {
            // All-zero UVs keep attribute 1 the same length as the vertices, so shaders reading it
            // never run past the buffer.
            Vector2[] dummy_uv = new Vector2[vertices.Length];

            Build(vertices, dummy_uv);
        }

        public ShaderRenderObject(Vector3[] vertices, Vector2[] uv_coords)
        {
            Build(vertices, uv_coords);
        }

        private void Build(Vector3[] vertices, Vector2[] uv_coords)
        {
            vao = GL.GenVertexArray();
            GL.BindVertexArray(vao);

            vertex_vbo = GL.GenBuffer();
            GL.EnableVertexAttribArray(0);
            GL.BindBuffer(BufferTarget.ArrayBuffer, vertex_vbo);
            GL.BufferData(BufferTarget.ArrayBuffer, new IntPtr(vertices.Length * Vector3.SizeInBytes), vertices, BufferUsageHint.StaticDraw);
            GL.VertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, Vector3.SizeInBytes, 0);

            uv_vbo = GL.GenBuffer();
            GL.EnableVertexAttribArray(1);
            GL.BindBuffer(BufferTarget.ArrayBuffer, uv_vbo);
            GL.BufferData(BufferTarget.ArrayBuffer, new IntPtr(uv_coords.Length * Vector2.SizeInBytes), uv_coords, BufferUsageHint.StaticDraw);

            GL.VertexAttribPointer(1, 2, VertexAttribPointerType.Float, false, Vector2.SizeInBytes, 0);

            //temporary initial data for instance update.
            Vector3 origin = Vector3.Zero;
            instance_origin_vbo = GL.GenBuffer();
            GL.EnableVertexAttribArray(2);
            GL.BindBuffer(BufferTarget.ArrayBuffer, instance_origin_vbo);
            // A one-element buffer keeps attributes 2 and 3 valid with instance_count 1 until
            // SetInstances supplies real data.
            GL.BufferData(BufferTarget.ArrayBuffer, new IntPtr(Vector3.SizeInBytes), ref origin, BufferUsageHint.DynamicDraw);
            GL.VertexAttribPointer(2, 3, VertexAttribPointerType.Float, false, Vector3.SizeInBytes, 0);
            // Divisor 1 advances the origin once per instance rather than per vertex, so each copy
            // of the geometry is offset by its own origin.
            GL.VertexAttribDivisor(2, 1);

            //temporary initial data for instance update.
            float visible = 1.0f;
            visibility_vbo = GL.GenBuffer();
            GL.EnableVertexAttribArray(3);
            GL.BindBuffer(BufferTarget.ArrayBuffer, visibility_vbo);
            GL.BufferData(BufferTarget.ArrayBuffer, new IntPtr(sizeof(float)), ref visible, BufferUsageHint.DynamicDraw);
            GL.VertexAttribPointer(3, 1, VertexAttribPointerType.Float, false, sizeof(float), 0);
            GL.VertexAttribDivisor(3, 1);

            //create a secondary vao that reuses the vertex origins and visibility for connecting lines to trace the path objects created.
            line_vao = GL.GenVertexArray();
            GL.BindVertexArray(line_vao);
            GL.EnableVertexAttribArray(0);
            GL.BindBuffer(BufferTarget.ArrayBuffer, instance_origin_vbo);
            // Attribute 0 here reads the instance origins as per-vertex positions, with no
            // divisor, so the line walks through every origin in order.
            GL.VertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, Vector3.SizeInBytes, 0);
            GL.EnableVertexAttribArray(3);
            GL.BindBuffer(BufferTarget.ArrayBuffer, visibility_vbo);
            GL.VertexAttribPointer(3, 1, VertexAttribPointerType.Float, false, sizeof(float), 0);
            // Divisor 0 here, as for the origins, so each point in the strip reads its own
            // visibility value.
            GL.VertexAttribDivisor(3, 0);

            //leave primary vao as default bound object. caller should update this rendering object before rendering. 
            GL.BindVertexArray(0);

            GL.BindBuffer(BufferTarget.ArrayBuffer, 0);

            vertex_count = vertices.Count();
            instance_count = 1;
        }

        /// <summary>
        /// Both arrays are expected to have the same length; instance_count follows origins only,
        /// so a shorter visibility array leaves instances reading beyond its data.
        /// </summary>
        public void SetInstances(Vector3[] origins, float[] visibility)
        {
            GL.BindBuffer(BufferTarget.ArrayBuffer, instance_origin_vbo);
            // BufferData reallocates the store each call, so the instance count may grow or shrink
            // freely.
            GL.BufferData(BufferTarget.ArrayBuffer, new IntPtr(origins.Length * Vector3.SizeInBytes), origins, BufferUsageHint.DynamicDraw);

            GL.BindBuffer(BufferTarget.ArrayBuffer, visibility_vbo);
            GL.BufferData(BufferTarget.ArrayBuffer, new IntPtr(visibility.Length * sizeof(float)), visibility, BufferUsageHint.DynamicDraw);

            GL.BindBuffer(BufferTarget.ArrayBuffer, 0);

            // An empty origins array gives zero instances, which makes Draw and DrawConnectingLine
            // draw nothing.
            instance_count = origins.Count();
        }

        public void Draw(PrimitiveType primitive)
        {
            GL.BindVertexArray(vao);
            GL.DrawArraysInstanced(primitive, 0, vertex_count, instance_count);

            // Unbinding after each draw keeps later VAO state changes elsewhere from altering this
            // object's bindings.
            GL.BindVertexArray(0);
        }

        public void Draw(PrimitiveType primitive, int first_vertex)
        {
            // Out-of-range starts are ignored rather than passed to GL; for 6 vertices and
            // first_vertex 2, 4 vertices are drawn per instance.
            if(first_vertex < 0 || first_vertex >= vertex_count)
            {
                return;
            }

            GL.BindVertexArray(vao);
            GL.DrawArraysInstanced(primitive, first_vertex, vertex_count - first_vertex, instance_count);

            GL.BindVertexArray(0);
        }

        //The connecting line object is a bit finicky and is only meant to be used by the scene (to draw lines to connect points in a scene object for a path that object follows)
        // It ignores uv coords and utilizes the instance origins and visibility flags for the points to create the connecting line. The number of "permanent vertices" for such a 
        // Scene Object is the pervue of the caller (e.g. scene object designer) and would need to rely on a secondary representation and is best handled by the scene object.

        public void DrawConnectingLine()
        {
            GL.BindVertexArray(line_vao);
            // Each instance origin becomes one strip vertex here; a single origin yields no
            // visible segment.
            GL.DrawArraysInstanced(PrimitiveType.LineStrip, 0, instance_count, 1);

            GL.BindVertexArray(0);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// GL objects are deleted only on explicit Dispose, since a finalizer thread would lack the
        /// GL context.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    //Free the VAOs and VBOs.
                    GL.DeleteVertexArray(vao);
                    GL.DeleteBuffer(vertex_vbo);
                    GL.DeleteBuffer(uv_vbo);

                    GL.DeleteBuffer(instance_origin_vbo);
                    GL.DeleteBuffer(visibility_vbo);

                    GL.DeleteVertexArray(line_vao);

                    // Zeroed handles and counts make any later draw call use the default objects
                    // with zero instances.
                    vao = 0;
                    vertex_vbo = 0;
                    uv_vbo = 0;
                    instance_origin_vbo = 0;
                    visibility_vbo = 0;
                    line_vao = 0;
                    vertex_count = 0;
                    instance_count = 0;
                }
            }
            _disposed = true;
        }
    }
}
