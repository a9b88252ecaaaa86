/*
 * Requests the window's web control on its local port: the page, the screenshot and the update
 * endpoint. It checks that an update moves the cursor cell and that malformed coordinates leave
 * the cursor where it was.
 */
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace AstralGamingMat.Tests
{
    public class WebControlTests
    {
        /// <summary>
        /// The server hands GL work to the window's thread, so the test pumps its messages while
        /// it waits.
        /// </summary>
        static byte[] Get(string path)
        {
            WebClient client = new WebClient();
            // With no proxy, the request goes straight to localhost.
            client.Proxy = null;
            Task<byte[]> request = client.DownloadDataTaskAsync("http://localhost:" + MainWindow.WebPort + path);
            while (!request.IsCompleted)
            {
                Application.DoEvents();
            }
            // The task has completed by now, so Result does not block; a failed request throws
            // here.
            return request.Result;
        }

        [Fact]
        public void PageScreenshotAndUpdateMoveTheRedCursor()
        {
            TestWindow.With(window =>
            {
                // The page is decoded as ISO-8859-1 only to search it for its title.
                Assert.Contains("Astral Gaming Mat Web Control", Encoding.GetEncoding("ISO-8859-1").GetString(Get("/")));

                using (Bitmap screen = new Bitmap(new MemoryStream(Get("/screen.jpg"))))
                {
                    // The screenshot has the same size as the window's client area.
                    Assert.Equal(window.ClientSize, screen.Size);
                }

                // x and y are fractions of the client width and height. The cursor moves to the
                // cell under (0.75 w, 0.25 h), and the response has an empty body.
                Assert.Empty(Get("/update?m=1&x=0.75&y=0.25"));
                GameMatPosition cell = window.CellAt(0.75f * window.ClientSize.Width, 0.25f * window.ClientSize.Height);
                Assert.Equal(new[] { cell }, window.cursor.Positions);

                // A non-number, a missing x and NaN each get an empty response too, and the cursor
                // stays on the earlier cell.
                Assert.Empty(Get("/update?m=1&x=abc&y=0.5"));
                Assert.Empty(Get("/update?m=1&y=0.5"));
                Assert.Empty(Get("/update?m=1&x=NaN&y=0.5"));
                Assert.Equal(new[] { cell }, window.cursor.Positions);
                Assert.NotEmpty(Get("/index.html"));
            });
        }
    }
}
