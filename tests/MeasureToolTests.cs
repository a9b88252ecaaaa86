/*
 * Drives the measure tool through the window's mouse handlers and directly, and reads the distance
 * it shows from its private label. The cases cover placing and dragging markers, redrawing the
 * distance when the mat type changes, and the hue arithmetic behind the marker colour.
 */
using System.Drawing;
using System.Windows.Forms;
using OpenTK;
using Xunit;

namespace AstralGamingMat.Tests
{
    public class MeasureToolTests
    {
        static string Label(MeasureToolOverlay measure)
        {
            // The label is read by field name, so the name must match the overlay's field.
            return TestWindow.Field<GridLabelOverlay>(measure, "label").Text;
        }

        [Fact]
        public void MarkersPlacedAndDraggedInTheWindowShowTheDistanceInFeet()
        {
            TestWindow.With(window =>
            {
                TestWindow.Choose(window, RadialMenuOverlay.MenuChoice.Measure);
                TestWindow.Click(window, MouseButtons.Left, TestWindow.PixelOf(window, new GameMatPosition(0, 0)));
                // Three clicks place three markers along j = 0. Six steps at 5 ft each show "30".
                TestWindow.Click(window, MouseButtons.Left, TestWindow.PixelOf(window, new GameMatPosition(3, 0)));
                TestWindow.Click(window, MouseButtons.Left, TestWindow.PixelOf(window, new GameMatPosition(6, 0)));
                Assert.Equal(3, window.measure.Count);
                Assert.Equal("30", Label(window.measure));

                // Drag the middle marker to (1, 2): 3 steps to it and 5 on to the last.
                window.OnGLMouseDown(null, TestWindow.Mouse(MouseButtons.Left, TestWindow.PixelOf(window, new GameMatPosition(3, 0))));
                window.OnGLMouseMove(null, TestWindow.Mouse(MouseButtons.Left, TestWindow.PixelOf(window, new GameMatPosition(2, 1))));
                window.OnGLMouseMove(null, TestWindow.Mouse(MouseButtons.Left, TestWindow.PixelOf(window, new GameMatPosition(1, 2))));
                window.OnGLMouseUp(null, TestWindow.Mouse(MouseButtons.Left, TestWindow.PixelOf(window, new GameMatPosition(1, 2))));
                Assert.Equal(3, window.measure.Count);
                Assert.Equal("40", Label(window.measure));

                // Released: moving on moves nothing.
                Assert.False(window.measure.MoveActiveTo(new GameMatPosition(5, 5)));
            });
        }

        [Fact]
        public void SwitchingTheMatShowsADistanceOnlyForAMeasuredPath()
        {
            TestWindow.With(window =>
            {
                TestWindow.Choose(window, RadialMenuOverlay.MenuChoice.ToggleHex);
                // The first toggle makes the mat square. With no markers, the label stays empty.
                Assert.Equal("", Label(window.measure));

                window.measure.Add(new GameMatPosition(0, 0), false);
                window.measure.Add(new GameMatPosition(2, 2), false);
                // The second toggle goes back to hex, where (0,0) to (2,2) is 4 steps, 20 ft. On
                // square it would be 15 ft.
                TestWindow.Choose(window, RadialMenuOverlay.MenuChoice.ToggleHex);
                Assert.Equal("20", Label(window.measure));
            });
        }

        [Fact]
        public void DistanceColourAndPickingRules()
        {
            TestWindow.With(window =>
            {
                MeasureToolOverlay measure = new MeasureToolOverlay();
                measure.Build();
                // A fresh overlay has no active marker, so there is nothing to move.
                Assert.False(measure.MoveActiveTo(new GameMatPosition(1, 1)));

                measure.Add(new GameMatPosition(0, 0), false);
                measure.Add(new GameMatPosition(2, 2), false);
                // Markers added with false leave none active, so there is still nothing to move.
                Assert.False(measure.MoveActiveTo(new GameMatPosition(1, 1)));
                measure.ShowDistance(GameMatType.Hex);
                Assert.Equal("20", Label(measure));
                measure.ShowDistance(GameMatType.Square);
                Assert.Equal("15", Label(measure));

                // Yellow at 60 degrees; six steps up is green, in the next sector.
                Assert.Equal(new Vector4(1, 1, 0, 1), measure.HSV2RGB());
                for (int k = 0; k < 6; k++)
                {
                    // A call with 120 and one with -1 each move the hue 10 degrees: 60 + 6 × 10 =
                    // 120.
                    measure.ShiftColor(120);
                }
                Assert.Equal(new Vector4(0, 1, 0, 1), measure.HSV2RGB());

                // Thirteen steps down from 120 pass 0 and wrap to 350: red with a little blue.
                for (int k = 0; k < 13; k++)
                {
                    measure.ShiftColor(-1);
                }
                // 350 lies in the last sector, so red is full, green is 0 and blue is (360 - 350)
                // / 60 = 1/6.
                Vector4 c = measure.HSV2RGB();
                Assert.Equal(1, c.X);
                Assert.Equal(0, c.Y);
                Assert.Equal(1 / 6f, c.Z, 4);
            });
        }
    }
}
