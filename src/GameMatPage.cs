using System.Collections.Generic;

namespace AstralGamingMat
{
    public class GameMatPositionDetail
    {
        /// <summary>
        /// Cells start with the Null preset; the constructor always overwrites it, so this default
        /// only matters if another constructor is added.
        /// </summary>
        public ShaderProgram.TexturePreset Texture = ShaderProgram.TexturePreset.Null;
        public float Z;
        public GameMatDoor Door;
        /// <summary>
        /// Kept per cell, separate from the Door object itself.
        /// </summary>
        public bool DoorVisited;
        public float Visibility = 0;
        public float LightLevel = 0;
        public bool Light = false;
        public GameMatPositionDetail(ShaderProgram.TexturePreset t, float z, float viz)
        {
            Texture = t;
            Z = z;
            Visibility = viz;
        }
    }
    public class GameMatPage
    {
        //position -> GameMatPositionDetail
        public Dictionary<GameMatPosition, GameMatPositionDetail> Floor;
        public List<ImportedAsset> Decorations;
        public GameMatPage()
        {
            Floor = new Dictionary<GameMatPosition,GameMatPositionDetail>();
            Decorations = new List<ImportedAsset>();
        }
        public void Clear()
        {
            // Clears both collections in place, so any code holding a reference to Floor or
            // Decorations sees the page emptied.
            Floor.Clear();
            Decorations.Clear();
        }
    }
}
