/*
 * Enums for door kinds and for square or hex mat grids.
 */
namespace AstralGamingMat
{
    public enum GameMatDoor { None, Standard, Secret }
    public enum GameMatType { Square, Hex }
}
