/*
 * Checks that menu choices reach the window's state, and how the radial menu maps a point to a
 * choice: the centre hole, the ring, the wedges around it, and the space outside. The mapping is
 * checked at two control aspect ratios.
 */
using OpenTK;
using Xunit;

using MenuChoice = AstralGamingMat.RadialMenuOverlay.MenuChoice;

namespace AstralGamingMat.Tests
{
    public class RadialMenuTests
    {
        [Fact]
        public void RightClickOpensTheMenuAndToggleHexSwitchesTheMat()
        {
            TestWindow.With(window =>
            {
                TestWindow.Choose(window, MenuChoice.ToggleHex);
                Assert.Equal(GameMatType.Square, window.mat_type);
                // Toggling the mat type updates the area overlay too, not only the window.
                Assert.Equal(GameMatType.Square, window.area.gameMatType);

                TestWindow.Choose(window, MenuChoice.ToggleGrid);
                Assert.False(window.show_grid);
            });
        }

        [Fact]
        public void ChoiceFromVectorFindsTheHoleTheRingAndTheWedges()
        {
            TestWindow.With(window =>
            {
                // On a square control 800 pixels wide the ring runs from 0.0375 to 0.5.
                RadialMenuOverlay menu = new RadialMenuOverlay();
                menu.Build(800, 800, Vector3.Zero, MainWindow.MainMenu);
                // (0.02, 0.01) is about 0.022 from the centre, inside the hole, so it gives Null.
                // (0.4, -0.4) is about 0.57 out, past the ring, so it gives None.
                Assert.Equal(MenuChoice.Null, menu.ChoiceFromVector(new Vector2(0.02f, 0.01f)));
                Assert.Equal(MenuChoice.None, menu.ChoiceFromVector(new Vector2(0.4f, -0.4f)));
                // Points near 0 and 180 degrees fall in the Measure and ToggleGrid wedges. (0.1,
                // 0.2) is about 0.22 out at 63 degrees, in the Radius wedge.
                Assert.Equal(MenuChoice.Measure, menu.ChoiceFromVector(new Vector2(0.3f, 0.01f)));
                Assert.Equal(MenuChoice.ToggleGrid, menu.ChoiceFromVector(new Vector2(-0.3f, -0.01f)));
                Assert.Equal(MenuChoice.Radius, menu.ChoiceFromVector(new Vector2(0.1f, 0.2f)));

                // Twice as wide: y is squeezed by the aspect, so the same point lies at 45 degrees.
                menu.Build(1600, 800, Vector3.Zero, MainWindow.MainMenu);
                Assert.Equal(MenuChoice.Paint, menu.ChoiceFromVector(new Vector2(0.1f, 0.2f)));
            });
        }
    }
}
