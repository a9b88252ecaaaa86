/*
 * Pans and zooms the camera in View mode through the window's mouse handlers. It then checks that
 * the other tools pick cells through the moved camera, and that a press on the mat takes the
 * keyboard focus back.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace AstralGamingMat.Tests
{
    public class ViewTests
    {
        [Fact]
        public void DraggingInViewMovesTheMatWithThePointerAndTheWheelZooms()
        {
            TestWindow.With(window =>
            {
                TestWindow.Choose(window, RadialMenuOverlay.MenuChoice.View);
                Point fixed_point = new Point(300, 200);
                Point start = new Point(500, 400);
                Point end = new Point(620, 330);
                // The drag moves (120, -70) pixels, so this is the cell under (180, 270) before
                // the drag. Afterwards it must sit under the fixed point.
                GameMatPosition dragged_cell = window.CellAt(fixed_point.X - (end.X - start.X), fixed_point.Y - (end.Y - start.Y));

                window.OnGLMouseDown(null, TestWindow.Mouse(MouseButtons.Left, start));
                // A move partway along shows that the steps of a drag add up to the whole
                // movement.
                window.OnGLMouseMove(null, TestWindow.Mouse(MouseButtons.Left, new Point(560, 380)));
                window.OnGLMouseMove(null, TestWindow.Mouse(MouseButtons.Left, end));
                window.OnGLMouseUp(null, TestWindow.Mouse(MouseButtons.Left, end));
                Assert.Equal(dragged_cell, window.CellAt(fixed_point.X, fixed_point.Y));

                // The height in world units that the window shows. Zooming in must shrink it.
                float span = window.WorldAt(0, 0).Y - window.WorldAt(0, window.ClientSize.Height).Y;
                window.OnGLMouseWheel(null, TestWindow.Mouse(MouseButtons.None, end, 120));
                Assert.True(window.WorldAt(0, 0).Y - window.WorldAt(0, window.ClientSize.Height).Y < span);

                // Leaving the mode keeps the camera: the tools hit the cells at the new position.
                TestWindow.Choose(window, RadialMenuOverlay.MenuChoice.Measure);
                TestWindow.Click(window, MouseButtons.Left, fixed_point);
                // The marker lands on the cell under the click as the moved camera sees it.
                Assert.Equal(window.CellAt(fixed_point.X, fixed_point.Y), TestWindow.Field<GameMatRenderPrimative>(window.measure, "measure").EndPosition());
            });
        }

        [Fact]
        public void APressOnTheMatTakesBackTheFocusThatTheWheelGoesTo()
        {
            TestWindow.With(window =>
            {
                // The control is read by field name, so the name must match the window's field.
                Control mat = TestWindow.Field<Control>(window, "gl_control");
                using (Form other = new Form())
                {
                    // A window that took the focus, as a closed dialog leaves it.
                    other.Show();
                    other.Focus();
                    // DoEvents lets the pending focus messages run before each check.
                    Application.DoEvents();
                    Assert.False(mat.Focused);

                    TestWindow.Click(window, MouseButtons.Left, new Point(300, 200));
                    Application.DoEvents();
                    Assert.True(mat.Focused);
                }
            });
        }
    }
}
