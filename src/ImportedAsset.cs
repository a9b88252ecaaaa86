namespace AstralGamingMat
{
    /// <summary>
    /// A decoration placed on a page; nothing reads its members yet.
    /// </summary>
    public class ImportedAsset
    {
    }
}
