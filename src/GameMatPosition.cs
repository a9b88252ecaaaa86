using System;
using System.Collections.Generic;
using OpenTK;

namespace AstralGamingMat
{
    /// <summary>
    /// One cell of the mat. On a square mat (i, j) is the cell's centre; on a hex mat the i axis
    /// points at 0 degrees and the j axis at 60, so adjacent centres are 1 unit apart on both.
    /// </summary>
    public struct GameMatPosition : IEquatable<GameMatPosition>
    {
        private static readonly float hex_row = (float)(Math.Sqrt(3.0) / 2.0);

        public static readonly GameMatPosition Origin = new GameMatPosition(0, 0);

        public int I;
        public int J;

        public GameMatPosition(int i, int j)
        {
            I = i;
            J = j;
        }

        public Vector3 CartesianCenter(GameMatType mat_type)
        {
            if (mat_type == GameMatType.Hex)
            {
                return new Vector3(I + J * 0.5f, J * hex_row, 0);
            }
            return new Vector3(I, J, 0);
        }

        /// <summary>
        /// The cell whose centre is nearest to the point; on hex the axial coordinates are
        /// rounded as cube coordinates, fixing the one that moved furthest.
        /// </summary>
        public static GameMatPosition GetFromCartesian(GameMatType mat_type, Vector2 point)
        {
            if (mat_type == GameMatType.Square)
            {
                return new GameMatPosition((int)Math.Round(point.X), (int)Math.Round(point.Y));
            }

            double j = point.Y / hex_row;
            double i = point.X - j * 0.5;
            double k = -i - j;

            double ri = Math.Round(i);
            double rj = Math.Round(j);
            double rk = Math.Round(k);

            double di = Math.Abs(ri - i);
            double dj = Math.Abs(rj - j);
            double dk = Math.Abs(rk - k);

            if (di > dj && di > dk)
            {
                ri = -rj - rk;
            }
            else if (dj > dk)
            {
                rj = -ri - rk;
            }
            return new GameMatPosition((int)ri, (int)rj);
        }

        /// <summary>
        /// Steps between two cells. On square every second diagonal step counts double, so (1, 1)
        /// is 1 and (2, 2) is 3.
        /// </summary>
        public static int Distance(GameMatType mat_type, GameMatPosition a, GameMatPosition b)
        {
            int di = Math.Abs(a.I - b.I);
            int dj = Math.Abs(a.J - b.J);
            if (mat_type == GameMatType.Hex)
            {
                return (di + dj + Math.Abs((a.I - b.I) + (a.J - b.J))) / 2;
            }
            return Math.Max(di, dj) + Math.Min(di, dj) / 2;
        }

        /// <summary>
        /// True when this cell lies within n steps of the even-sized footprint at the origin: the
        /// three mutually adjacent hexes (0,0), (1,0), (0,1), or the 2 x 2 block of squares.
        /// </summary>
        public bool WithinSkewedArea(GameMatType mat_type, int n)
        {
            int nearest = Math.Min(Distance(mat_type, this, Origin), Math.Min(Distance(mat_type, this, new GameMatPosition(1, 0)), Distance(mat_type, this, new GameMatPosition(0, 1))));
            if (mat_type == GameMatType.Square)
            {
                nearest = Math.Min(nearest, Distance(mat_type, this, new GameMatPosition(1, 1)));
            }
            return nearest <= n;
        }

        /// <summary>
        /// The n cells under the straight line from a's centre to b's, in order; the first is a
        /// (when n is above 1) and the last is b.
        /// </summary>
        public static IEnumerable<GameMatPosition> BuildLine(GameMatType mat_type, GameMatPosition a, GameMatPosition b, int n)
        {
            Vector3 start = a.CartesianCenter(mat_type);
            Vector3 end = b.CartesianCenter(mat_type);
            // A tiny nudge keeps points that fall exactly on a cell edge from flipping between
            // the two cells along the line.
            Vector2 nudge = new Vector2(1e-4f, 2e-4f);
            for (int k = 1; k <= n; k++)
            {
                float t = (n == 1) ? 1 : (float)(k - 1) / (n - 1);
                if (k == n)
                {
                    yield return b;
                }
                else
                {
                    yield return GetFromCartesian(mat_type, Vector3.Lerp(start, end, t).Xy + nudge);
                }
            }
        }

        public bool Equals(GameMatPosition other)
        {
            return I == other.I && J == other.J;
        }

        public override bool Equals(object obj)
        {
            return obj is GameMatPosition && Equals((GameMatPosition)obj);
        }

        public override int GetHashCode()
        {
            return (I * 397) ^ J;
        }

        public static bool operator ==(GameMatPosition a, GameMatPosition b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(GameMatPosition a, GameMatPosition b)
        {
            return !a.Equals(b);
        }
    }
}
