using System;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using OpenTK;
using Xunit;

using MenuChoice = AstralGamingMat.RadialMenuOverlay.MenuChoice;

// GL contexts and WinForms windows belong to the thread that made them: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AstralGamingMat.Tests
{
    /// <summary>
    /// Starts MainWindow as Program does, on a free web port, with its GL context current on the
    /// test's thread, and drives it through its own mouse handlers.
    /// </summary>
    static class TestWindow
    {
        /// <summary>
        /// Runs the test on a new window, closing it (and its web server) afterwards.
        /// </summary>
        public static void With(Action<MainWindow> test)
        {
            MainWindow window = Open();
            try
            {
                test(window);
            }
            finally
            {
                window.Close();
            }
        }

        private static MainWindow Open()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            MainWindow.WebPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            MainWindow window = new MainWindow();
            window.Show();
            // A frame takes longer than the timer's interval on a software renderer, so with the
            // timer running DoEvents would never find the queue empty.
            window.redraw_timer.Stop();
            Application.DoEvents();
            return window;
        }

        public static MouseEventArgs Mouse(MouseButtons button, Point p, int delta = 0)
        {
            return new MouseEventArgs(button, 1, p.X, p.Y, delta);
        }

        public static void Click(MainWindow window, MouseButtons button, Point p)
        {
            window.OnGLMouseMove(null, Mouse(MouseButtons.None, p));
            window.OnGLMouseDown(null, Mouse(button, p));
            window.OnGLMouseUp(null, Mouse(button, p));
        }

        /// <summary>
        /// Opens the radial menu at the middle of the window and clicks halfway out in the wedge
        /// of the choice.
        /// </summary>
        public static void Choose(MainWindow window, MenuChoice choice)
        {
            MenuChoice[] options = window.tool == MainWindow.Tool.Paint ? MainWindow.PaintMenu : MainWindow.MainMenu;
            Point centre = new Point(window.ClientSize.Width / 2, window.ClientSize.Height / 2);
            double theta = (Array.IndexOf(options, choice) + 0.5) * 2 * Math.PI / options.Length;
            Click(window, MouseButtons.Right, centre);
            Assert.True(window.menu_open);
            Click(window, MouseButtons.Left, new Point(centre.X + (int)(100 * Math.Cos(theta)), centre.Y - (int)(100 * Math.Sin(theta))));
            Assert.False(window.menu_open);
        }

        /// <summary>
        /// The pixel of the window over a cell's centre.
        /// </summary>
        public static Point PixelOf(MainWindow window, GameMatPosition cell)
        {
            Size size = window.ClientSize;
            Vector3 c = cell.CartesianCenter(window.mat_type);
            float across = window.view_height * size.Width / size.Height;
            Vector2 camera = window.camera_center;
            return new Point((int)Math.Round(((c.X - camera.X) / across + 0.5f) * size.Width), (int)Math.Round((0.5f - (c.Y - camera.Y) / window.view_height) * size.Height));
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public static GameMatPosition[] Cells(object owner, string name)
        {
            return Field<GameMatRenderPrimative>(owner, name).Positions.ToArray();
        }
    }
}
