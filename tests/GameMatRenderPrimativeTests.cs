/*
 * Checks the instance list of a render primitive with nothing drawn: what an empty list reports,
 * the index bounds of SetInstancePosition, lookup among duplicates, that Positions hands out a
 * separate list, and the summed step count between consecutive instances.
 */
using Xunit;

namespace AstralGamingMat.Tests
{
    public class GameMatRenderPrimativeTests
    {
        [Fact]
        public void InstanceListRules()
        {
            GameMatRenderPrimative cells = new GameMatRenderPrimative();
            // An empty list reports Origin as its end, rather than failing.
            Assert.Equal(GameMatPosition.Origin, cells.EndPosition());
            cells.AddInstance(new GameMatPosition(0, 0), 0);
            cells.AddInstances(new[] { new GameMatPosition(2, 0), new GameMatPosition(2, 0), new GameMatPosition(4, 3) }, 0.5f);

            // -1 is "nothing picked", and past the end is no instance either.
            Assert.False(cells.SetInstancePosition(-1, new GameMatPosition(9, 9)));
            Assert.False(cells.SetInstancePosition(4, new GameMatPosition(9, 9)));

            // Of the two (2, 0) entries at indexes 1 and 2, the later index is returned.
            Assert.Equal(2, cells.FindLastInstance(new GameMatPosition(2, 0)));
            Assert.Equal(-1, cells.FindLastInstance(new GameMatPosition(9, 9)));

            var positions = cells.Positions;
            positions.RemoveAt(0);
            // Removing from the returned list leaves the count at 4, so edits to it don't reach
            // the primitive.
            Assert.Equal(4, cells.InstanceCount);

            // The legs are (0,0)→(2,0), (2,0)→(2,0) and (2,0)→(4,3). The last costs (2 + 3 + 5) /
            // 2 = 5 on hex, and 1 + 2 + 1 = 4 on square.
            Assert.Equal(2 + 0 + 5, cells.DistanceBetweenInstances(GameMatType.Hex));
            Assert.Equal(2 + 0 + 4, cells.DistanceBetweenInstances(GameMatType.Square));

            Assert.True(cells.SetInstancePosition(3, new GameMatPosition(2, 3)));
            Assert.Equal(new GameMatPosition(2, 3), cells.EndPosition());
        }
    }
}
