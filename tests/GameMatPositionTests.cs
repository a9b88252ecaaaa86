/*
 * Pins down the grid geometry: step counts on hex and square mats, the mapping from mat
 * coordinates back to cells, lines of cells between two positions, and the footprints of big
 * creatures. The expected values are worked counts on small coordinates, so a change to any of
 * these rules shows up as a specific wrong number.
 */
using System.Linq;
using OpenTK;
using Xunit;

namespace AstralGamingMat.Tests
{
    public class GameMatPositionTests
    {
        static GameMatPosition P(int i, int j)
        {
            return new GameMatPosition(i, j);
        }

        [Fact]
        public void DistanceCountsHexStepsAndEverySecondSquareDiagonalDouble()
        {
            // The hex results agree with (|di| + |dj| + |di + dj|) / 2. (1, -1) gives (1 + 1 + 0)
            // / 2 = 1. (1, 1) gives 2. From (-1, 2) to (2, 1), (3 + 1 + 2) / 2 = 3.
            Assert.Equal(1, GameMatPosition.Distance(GameMatType.Hex, P(0, 0), P(1, -1)));
            Assert.Equal(2, GameMatPosition.Distance(GameMatType.Hex, P(0, 0), P(1, 1)));
            Assert.Equal(3, GameMatPosition.Distance(GameMatType.Hex, P(-1, 2), P(2, 1)));

            // 5, 10, 5 feet along a square diagonal.
            Assert.Equal(1, GameMatPosition.Distance(GameMatType.Square, P(0, 0), P(1, 1)));
            // Two diagonals cost 1 + 2 = 3, and three cost 1 + 2 + 1 = 4. (2, 1) is one diagonal
            // plus one straight step, which is 2.
            Assert.Equal(3, GameMatPosition.Distance(GameMatType.Square, P(0, 0), P(-2, 2)));
            Assert.Equal(4, GameMatPosition.Distance(GameMatType.Square, P(3, 3), P(0, 0)));
            Assert.Equal(2, GameMatPosition.Distance(GameMatType.Square, P(0, 0), P(2, 1)));

            // A Medium creature's 8 neighbours are all one step away.
            for (int i = -1; i <= 1; i++)
            {
                for (int j = -1; j <= 1; j++)
                {
                    Assert.Equal((i == 0 && j == 0) ? 0 : 1, GameMatPosition.Distance(GameMatType.Square, P(0, 0), P(i, j)));
                }
            }
        }

        [Fact]
        public void GetFromCartesianInvertsCartesianCenterOnEitherSideOfACellEdge()
        {
            // On both mats, the edge lies half a unit out along x, so cells are one unit apart on
            // that axis.
            GameMatPosition cell = P(2, -3);
            foreach (GameMatType type in new[] { GameMatType.Hex, GameMatType.Square })
            {
                Vector2 c = cell.CartesianCenter(type).Xy;
                Assert.Equal(cell, GameMatPosition.GetFromCartesian(type, c));
                Assert.Equal(cell, GameMatPosition.GetFromCartesian(type, c + new Vector2(0.49f, 0)));
                Assert.Equal(P(3, -3), GameMatPosition.GetFromCartesian(type, c + new Vector2(0.51f, 0)));
            }

            // Hex: towards the j axis at 60 degrees, and just inside a corner.
            Vector2 hex = cell.CartesianCenter(GameMatType.Hex).Xy;
            // (0.26, 0.45) is just past halfway along the 60 degree direction, so it lands in the
            // j neighbour. 0.55 straight up is still inside the cell, below its top corner.
            // (-0.05, 0.6) lies beyond that corner, in the neighbour towards 120 degrees.
            Assert.Equal(P(2, -2), GameMatPosition.GetFromCartesian(GameMatType.Hex, hex + new Vector2(0.26f, 0.45f)));
            Assert.Equal(cell, GameMatPosition.GetFromCartesian(GameMatType.Hex, hex + new Vector2(0, 0.55f)));
            Assert.Equal(P(1, -2), GameMatPosition.GetFromCartesian(GameMatType.Hex, hex + new Vector2(-0.05f, 0.6f)));
        }

        [Fact]
        public void BuildLineGivesExactlyNCellsInOrderEndingOnTheLastCell()
        {
            // Six steps are stretched over 50 entries, so cells repeat. The line still starts and
            // ends on the endpoints, stays on j = 0 and never moves backwards in i.
            GameMatPosition[] line = GameMatPosition.BuildLine(GameMatType.Hex, P(0, 0), P(6, 0), 50).ToArray();
            Assert.Equal(50, line.Length);
            Assert.Equal(P(0, 0), line.First());
            Assert.Equal(P(6, 0), line.Last());
            Assert.All(line, p => Assert.Equal(0, p.J));
            Assert.True(line.Zip(line.Skip(1), (a, b) => a.I <= b.I).All(ordered => ordered));

            // On a square mat, 7 cells ending on (-3, 2) must also come out exactly, with the last
            // entry on the target cell.
            GameMatPosition[] diagonal = GameMatPosition.BuildLine(GameMatType.Square, P(0, 0), P(-3, 2), 7).ToArray();
            Assert.Equal(7, diagonal.Length);
            Assert.Equal(P(-3, 2), diagonal.Last());
        }

        [Fact]
        public void WithinSkewedAreaCoversTheLargeAndGargantuanFootprints()
        {
            // The 11 by 11 window from -5 to 5 is wide enough to hold every footprint counted
            // below.
            var cells = from i in Enumerable.Range(-5, 11) from j in Enumerable.Range(-5, 11) select P(i, j);
            // -1 gives no cells. Size 0 gives 3 cells on hex and 2 by 2 on square. Size 1 gives 12
            // cells on hex and 4 by 4 on square.
            Assert.Equal(0, cells.Count(p => p.WithinSkewedArea(GameMatType.Hex, -1)));
            Assert.Equal(3, cells.Count(p => p.WithinSkewedArea(GameMatType.Hex, 0)));
            Assert.Equal(12, cells.Count(p => p.WithinSkewedArea(GameMatType.Hex, 1)));
            Assert.Equal(4, cells.Count(p => p.WithinSkewedArea(GameMatType.Square, 0)));
            Assert.Equal(16, cells.Count(p => p.WithinSkewedArea(GameMatType.Square, 1)));
        }
    }
}
