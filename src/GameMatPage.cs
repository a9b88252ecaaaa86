/*
 * Holds one page of a gaming mat: a floor map from grid position to cell detail, plus a list of
 * decoration assets. Save writes each floor cell as one space-separated text line in invariant
 * culture. Open parses such lines into a new map before replacing the floor. Only texture and Z
 * survive the round trip, and Visibility comes back as 1.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace AstralGamingMat
{
    /// <summary>
    /// State for one floor cell. A cell built without a preset keeps the Null texture.
    /// </summary>
    public class GameMatPositionDetail
    {
        public ShaderProgram.TexturePreset Texture = ShaderProgram.TexturePreset.Null;
        public float Z;
        public GameMatDoor Door;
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
            Floor.Clear();
            Decorations.Clear();
        }

        /// <summary>
        /// Writes the floor as plain text, one line a cell: i, j, the preset's name and Z.
        /// </summary>
        public void Save(string path)
        {
            using (StreamWriter writer = new StreamWriter(path))
            {
                foreach (KeyValuePair<GameMatPosition, GameMatPositionDetail> cell in Floor)
                {
                    // A cell at I 3, J -2 with Z 0.5 writes "3 -2" then the preset name then
                    // "0.5". Invariant culture keeps the dot decimal so that Open's invariant
                    // parse reads it back.
                    writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}", cell.Key.I, cell.Key.J, cell.Value.Texture, cell.Value.Z));
                }
            }
        }

        /// <summary>
        /// Replaces the floor with a saved one. The whole file is read first, so a file that isn't
        /// a page throws and leaves the floor as it was.
        /// </summary>
        public void Open(string path)
        {
            Dictionary<GameMatPosition, GameMatPositionDetail> floor = new Dictionary<GameMatPosition, GameMatPositionDetail>();
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split(' ');
                // A blank line, or a doubled space, splits into other than four parts and throws.
                if (parts.Length != 4)
                {
                    throw new FormatException("Not a page line: " + line);
                }
                GameMatPosition position = new GameMatPosition(int.Parse(parts[0], CultureInfo.InvariantCulture), int.Parse(parts[1], CultureInfo.InvariantCulture));
                // This parse is case-sensitive and also accepts a numeric value.
                ShaderProgram.TexturePreset texture = (ShaderProgram.TexturePreset)Enum.Parse(typeof(ShaderProgram.TexturePreset), parts[2]);
                // If a position appears twice, the later line wins.
                floor[position] = new GameMatPositionDetail(texture, float.Parse(parts[3], CultureInfo.InvariantCulture), 1);
            }
            // Decorations are left untouched by Open.
            Floor.Clear();
            foreach (KeyValuePair<GameMatPosition, GameMatPositionDetail> cell in floor)
            {
                Floor.Add(cell.Key, cell.Value);
            }
        }
    }
}
