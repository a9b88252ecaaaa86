/*
 * Drives the area overlay two ways: through a real test window, by choosing tools from the radial
 * menu and feeding it mouse events, and directly on a fresh overlay built by WithOverlay. Cells
 * are read back from the overlay's area and threat primitives through TestWindow.Cells, so each
 * assertion checks which grid positions the overlay would draw. The expected counts are worked
 * from the hex and square distance rules pinned down in GameMatPositionTests.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using OpenTK;
using Xunit;

namespace AstralGamingMat.Tests
{
    public class AreaOverlayTests
    {
        /// <summary>
        /// Shorthand for a grid position from its two coordinates, so that expected cell lists stay
        /// short.
        /// </summary>
        static GameMatPosition P(int i, int j)
        {
            return new GameMatPosition(i, j);
        }

        /// <summary>
        /// Cells of the main template. The field is named by a string, so it must stay in step with
        /// the overlay's field name.
        /// </summary>
        static GameMatPosition[] Area(AreaOverlay area)
        {
            return TestWindow.Cells(area, "areaPrimative");
        }

        /// <summary>
        /// Cells of the ring a creature threatens in threat mode, kept apart from the cells its
        /// body covers.
        /// </summary>
        static GameMatPosition[] Threat(AreaOverlay area)
        {
            return TestWindow.Cells(area, "threatPrimative");
        }

        /// <summary>
        /// Runs the check with the window's GL context current, on a new overlay of that mat type.
        /// </summary>
        static void WithOverlay(GameMatType type, Action<AreaOverlay> check)
        {
            TestWindow.With(window =>
            {
                AreaOverlay area = new AreaOverlay();
                // The mat type is set before Initialize, so the overlay is built for this grid
                // from the start.
                area.gameMatType = type;
                area.Initialize();
                check(area);
            });
        }

        [Fact]
        public void ThreatChosenInTheWindowGrowsWithTheWheel()
        {
            TestWindow.With(window =>
            {
                TestWindow.Choose(window, RadialMenuOverlay.MenuChoice.Threat);
                // Choosing Threat makes it the current tool and starts at Medium with 5 ft of
                // reach. The status puts the size and the reach on two lines, joined by CRLF.
                Assert.Equal(AreaType.Threat, window.area.CurrentTool);
                Assert.Equal("Medium\r\n5 ft", window.area.Status);

                // One wheel notch (delta 120) steps the size up one category. The reach follows
                // it, from 5 ft to 10 ft.
                window.OnGLMouseWheel(null, TestWindow.Mouse(MouseButtons.None, new System.Drawing.Point(100, 100), 120));
                Assert.Equal("Large\r\n10 ft", window.area.Status);

                // Another tool puts the template away.
                TestWindow.Choose(window, RadialMenuOverlay.MenuChoice.Measure);
                Assert.Equal("", window.area.Status);
            });
        }

        [Fact]
        public void ConeChosenInTheWindowStartsAtEachPressAndCoversTheCellAimedAt()
        {
            TestWindow.With(window =>
            {
                TestWindow.Choose(window, RadialMenuOverlay.MenuChoice.Cone);
                // A press inside the cell the cursor already stands in still moves the cone there.
                GameMatPosition start = P(2, 0);
                TestWindow.Click(window, MouseButtons.Left, TestWindow.PixelOf(window, start));
                // In OpenTK's row-vector layout, Row3.Xyz is the translation, so the cone's apex
                // must sit on the hex centre of the pressed cell.
                Assert.Equal(start.CartesianCenter(GameMatType.Hex), TestWindow.Field<Matrix4>(window.area, "_transform").Row3.Xyz);

                // 79 degrees from the start and 15 ft away: the cone turns to the nearest direction
                // and covers it.
                GameMatPosition aim = P(1, 3);
                window.OnGLMouseMove(null, TestWindow.Mouse(MouseButtons.None, TestWindow.PixelOf(window, aim)));
                Matrix4 transform = TestWindow.Field<Matrix4>(window.area, "_transform");
                // Each template cell is carried through the transform into mat space and mapped
                // back to a cell. The aimed cell must be one of the results.
                Assert.Contains(aim, Area(window.area).Select(p => GameMatPosition.GetFromCartesian(GameMatType.Hex, Vector3.TransformPosition(p.CartesianCenter(GameMatType.Hex), transform).Xy)));
            });
        }

        [Fact]
        public void RadiusAndConeCells()
        {
            WithOverlay(GameMatType.Hex, area =>
            {
                // With the default radius of 3 steps, the hex disc holds 1 + 6 + 12 + 18 = 37
                // cells.
                Assert.Equal(37, Area(area).Length);
                // A step of -10 stops at radius 0, which leaves only the origin.
                area.IncrementRadius(-10, false);
                Assert.Equal(new[] { P(0, 0) }, Area(area));
                Assert.Equal("0 ft", area.Status);
                // Three steps up return the radius to 3, so the cone below is built at that size.
                area.IncrementRadius(3, false);

                // The cone is built in the first 60 degree wedge, and the transform turns it.
                area.CurrentTool = AreaType.Cone;
                // The wedge i, j >= 0 with i + j <= 3 holds 1 + 2 + 3 + 4 = 10 cells.
                Assert.Equal(10, Area(area).Length);
                Assert.All(Area(area), p => Assert.True(p.I >= 0 && p.J >= 0 && p.I + p.J <= 3));
            });
            WithOverlay(GameMatType.Square, area =>
            {
                // Every second diagonal counts double: no (2, 2) corner beyond (1, 1), and no (3, 2).
                Assert.Equal(37, Area(area).Length);
                // (2, 2) costs 1 + 2 = 3 and stays in. (3, 2) costs 3 for its two diagonals plus 1
                // straight, which is 4, so it drops out. Counting every cell within 3 also gives
                // 37: 49 - 16 + 4.
                Assert.Contains(P(2, 2), Area(area));
                Assert.DoesNotContain(P(3, 2), Area(area));
            });
        }

        [Fact]
        public void ThreatOnSquareForMediumWithAndWithoutReach()
        {
            WithOverlay(GameMatType.Square, area =>
            {
                area.CurrentTool = AreaType.Threat;
                // A Medium body fills one square, and its threat is the 8 neighbours.
                Assert.Equal(new[] { P(0, 0) }, Area(area));
                Assert.Equal(8, Threat(area).Length);
                Assert.All(Threat(area), p => Assert.Equal(1, GameMatPosition.Distance(GameMatType.Square, p, P(0, 0))));

                // With reach, the adjacent ring is dropped and cells two squares out are
                // threatened, the (2, 2) corner among them.
                area.ToggleReach();
                Assert.DoesNotContain(P(1, 0), Threat(area));
                Assert.DoesNotContain(P(1, 1), Threat(area));
                Assert.Contains(P(2, 0), Threat(area));
                Assert.Contains(P(2, 2), Threat(area));
            });
        }

        [Fact]
        public void ThreatOnHexSizesAndTheirLimits()
        {
            WithOverlay(GameMatType.Hex, area =>
            {
                area.CurrentTool = AreaType.Threat;
                // One step up makes the creature Large. On hex it covers three cells, the same
                // footprint WithinSkewedArea(0) gives. The cells are sorted so the comparison does
                // not depend on build order.
                area.IncrementRadius(1, false);
                Assert.Equal(new[] { P(0, 0), P(0, 1), P(1, 0) }, Area(area).OrderBy(p => p.I).ThenBy(p => p.J));
                // 10 ft of reach: the two rings around the body.
                Assert.All(Threat(area), p => Assert.True(p.WithinSkewedArea(GameMatType.Hex, 2) && !p.WithinSkewedArea(GameMatType.Hex, 0)));

                // Six steps up in all end at Colossal, with 15 ft of reach shown.
                for (int k = 0; k < 5; k++)
                {
                    area.IncrementRadius(1, false);
                }
                Assert.Equal("Colossal\r\n15 ft", area.Status);
                // With true, the steps change the reach and not the size. Steps of -1 and then -5
                // take the reach from 15 ft down to 5 ft.
                area.IncrementRadius(-1, true);
                area.IncrementRadius(-5, true);
                Assert.Equal("Colossal\r\n5 ft", area.Status);
            });
        }

        [Fact]
        public void PreciseConeOnHexHoldsOnlyCellsWithin30DegreesOfTheAim()
        {
            WithOverlay(GameMatType.Hex, area =>
            {
                // The start and stop points are set directly, so the cone aims along +x from the
                // origin.
                area.startPoint = Vector3.Zero;
                area.stopPoint = new Vector3(5, 0, 0);
                area.CurrentTool = AreaType.Cone;
                area.Precise = true;

                GameMatPosition[] cells = Area(area);
                // (3, 0) lies on the axis. The centre of (2, 1) sits at (2.5, 0.87), about 19
                // degrees off, so it is kept. The centre of (0, 3) sits at 60 degrees, so it is
                // left out.
                Assert.Contains(P(3, 0), cells);
                Assert.Contains(P(2, 1), cells);
                Assert.DoesNotContain(P(0, 3), cells);
                Assert.All(cells.Where(p => p != P(0, 0)), p =>
                {
                    Vector3 c = p.CartesianCenter(GameMatType.Hex);
                    // The 1e-3 margin allows for float rounding at a centre exactly 30 degrees
                    // off.
                    Assert.True(Math.Abs(Math.Atan2(c.Y, c.X)) <= Math.PI / 6 + 1e-3);
                });
            });
        }
    }
}
