/*
 * Paints and erases floor cells through the window's paint menus and mouse handlers, and checks
 * that a page saved to a file opens again to the same floor. It also checks that opening a file
 * that does not parse throws and leaves the page's floor as it was.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

using MenuChoice = AstralGamingMat.RadialMenuOverlay.MenuChoice;
using TexturePreset = AstralGamingMat.ShaderProgram.TexturePreset;

namespace AstralGamingMat.Tests
{
    public class PaintTests
    {
        static GameMatPosition P(int i, int j)
        {
            return new GameMatPosition(i, j);
        }

        [Fact]
        public void GrassPaintedAndErasedInTheWindow()
        {
            TestWindow.With(window =>
            {
                TestWindow.Choose(window, MenuChoice.Paint);
                TestWindow.Choose(window, MenuChoice.PaintGrass);
                // Pressing, dragging over two more cells and releasing paints three cells. Moving
                // on to (3, 0) with no button held paints nothing, so the count stays 3.
                window.OnGLMouseDown(null, TestWindow.Mouse(MouseButtons.Left, TestWindow.PixelOf(window, P(0, 0))));
                window.OnGLMouseMove(null, TestWindow.Mouse(MouseButtons.Left, TestWindow.PixelOf(window, P(1, 0))));
                window.OnGLMouseMove(null, TestWindow.Mouse(MouseButtons.Left, TestWindow.PixelOf(window, P(2, 0))));
                window.OnGLMouseUp(null, TestWindow.Mouse(MouseButtons.Left, TestWindow.PixelOf(window, P(2, 0))));
                window.OnGLMouseMove(null, TestWindow.Mouse(MouseButtons.None, TestWindow.PixelOf(window, P(3, 0))));

                Assert.Equal(3, window.page.Floor.Count);
                Assert.Equal(TexturePreset.Grass, window.page.Floor[P(1, 0)].Texture);

                TestWindow.Choose(window, MenuChoice.PaintErase);
                // An erase click removes only that cell's entry.
                TestWindow.Click(window, MouseButtons.Left, TestWindow.PixelOf(window, P(1, 0)));
                Assert.False(window.page.Floor.ContainsKey(P(1, 0)));
                Assert.Equal(2, window.page.Floor.Count);

                TestWindow.Choose(window, MenuChoice.PaintDone);
                Assert.Equal(MainWindow.Tool.None, window.tool);
            });
        }

        [Fact]
        public void SavedPageOpensTheSameAndAFileThatIsNotAPageChangesNothing()
        {
            string path = Path.GetTempFileName();
            try
            {
                GameMatPage page = new GameMatPage();
                // The second argument is the Z checked below. Cobble's 0.25 shows that it survives
                // the round trip.
                page.Floor[P(-3, 2)] = new GameMatPositionDetail(TexturePreset.Water, 0, 1);
                page.Floor[P(4, 0)] = new GameMatPositionDetail(TexturePreset.Cobble, 0.25f, 1);
                page.Save(path);

                GameMatPage opened = new GameMatPage();
                // The cell placed here beforehand is gone after Open, so opening replaces the
                // floor rather than merging into it.
                opened.Floor[P(9, 9)] = new GameMatPositionDetail(TexturePreset.Fire, 0, 1);
                opened.Open(path);
                Assert.Equal(2, opened.Floor.Count);
                Assert.Equal(TexturePreset.Water, opened.Floor[P(-3, 2)].Texture);
                Assert.Equal(TexturePreset.Cobble, opened.Floor[P(4, 0)].Texture);
                Assert.Equal(0.25f, opened.Floor[P(4, 0)].Z);

                File.WriteAllText(path, "-3 2 Water 0\nthis is not a page\n");
                // The first line parses but the second does not. Nothing is applied, not even the
                // first line: the floor still holds the two cells opened before.
                Assert.Throws<FormatException>(() => opened.Open(path));
                Assert.Equal(2, opened.Floor.Count);
                Assert.Equal(TexturePreset.Cobble, opened.Floor[P(4, 0)].Texture);
            }
            finally
            {
                // The temporary file is removed even when an assertion fails.
                File.Delete(path);
            }
        }
    }
}
