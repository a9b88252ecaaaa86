/*
 * Starts the main window and checks the frame it draws, read back through its JPEG screenshot. It
 * also checks that the shader program builds from its sources and raises an error when a source
 * fails to compile.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Xunit;

namespace AstralGamingMat.Tests
{
    public class MainWindowTests
    {
        /// <summary>
        /// The share of pixels as bright as the grid lines, well above the dark mat.
        /// </summary>
        static double BrightShare(MainWindow window)
        {
            using (Bitmap image = new Bitmap(new MemoryStream(window.ScreenJpeg())))
            {
                int bright = 0;
                // Every second pixel in each direction is sampled, so the count is divided by a
                // quarter of the pixel count.
                for (int x = 0; x < image.Width; x += 2)
                {
                    for (int y = 0; y < image.Height; y += 2)
                    {
                        bright += image.GetPixel(x, y).GetBrightness() > 0.45f ? 1 : 0;
                    }
                }
                return bright / (image.Width * image.Height / 4.0);
            }
        }

        [Fact]
        public void StartsAndDrawsTheHexGrid()
        {
            TestWindow.With(window =>
            {
                Assert.Equal(GameMatType.Hex, window.mat_type);
                // Past the splash.
                window.splash_start = -10;
                // Between 3% and 50% of the frame must be bright, enough to show grid lines but
                // not a bright mat.
                Assert.InRange(BrightShare(window), 0.03, 0.5);

                // The bright pixels are the grid's lines.
                window.show_grid = false;
                Assert.InRange(BrightShare(window), 0, 0.001);
            });
        }

        [Fact]
        public void ShaderSourcesCompileAndLinkAndFaultsAreReported()
        {
            TestWindow.With(window =>
            {
                string vertex = ShaderSource.vertex;
                try
                {
                    new ShaderProgram();
                    // The vertex is a vec3, so assigning it straight to gl_Position no longer
                    // type-checks and the shader fails to compile.
                    ShaderSource.vertex = vertex.Replace("gl_Position = vec4(vertex, 1);", "gl_Position = vertex;");
                    Assert.Throws<InvalidOperationException>(() => new ShaderProgram());
                }
                finally
                {
                    // The shared source is restored even when an assertion fails, so later windows
                    // still build working programs.
                    ShaderSource.vertex = vertex;
                }
            });
        }
    }
}
