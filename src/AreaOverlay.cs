/*
 * Builds and draws a translucent overlay of mat cells showing a radius, cone, arc or creature
 * threat area on a hex or square grid. Build clears both render primitives and refills them with
 * cell offsets around the grid origin: area cells go in one and threat cells in the other.
 * ComputeTransformMatrix then moves that shape onto the start or stop cell and, for the coarse
 * cone and arc, rotates it, storing the matrix that Render uses as the model matrix. Setters for
 * the tool, size, reach and precise mode trigger these rebuilds, so Initialize must run first
 * because Build works on the primitives it creates.
 */
using System;
using System.Collections.Generic;

using OpenTK;

namespace AstralGamingMat
{
    /// <summary>
    /// None has no Build case and gives an empty Status, so it shows nothing.
    /// </summary>
    public enum AreaType { Radius, Cone, Arc, Threat, None };

    class AreaOverlay
    {
        // Overlay display settings

        private float overlayHeight = 0.2f;

        // Tool state properties

        private AreaType _currentTool;
        private bool _precise;
        /// <summary>
        /// Size of the radius, cone and arc in cells, never below zero; Status reports five feet
        /// per cell, so 3 reads as 15 ft.
        /// </summary>
        private int radius = 3;
        /// <summary>
        /// Threat reach in cells, zero or more; Status shows (threat_radius + 1) * 5, so 0 reads as
        /// 5 ft.
        /// </summary>
        private int threat_radius;
        /// <summary>
        /// Creature size from 1 to 5 as named by creatureSizeName; IncrementRadius keeps it in that
        /// range.
        /// </summary>
        private int creature_type = 1;
        /// <summary>
        /// When set, the threat shape doubles its outer reach and leaves a hole of unthreatened
        /// cells next to the creature.
        /// </summary>
        private bool reachWeapon;

        private Vector3 _startPoint = Vector3.Zero;
        private Vector3 _stopPoint = Vector3.UnitY;
        /// <summary>
        /// Cell of the last computed transform; ComputeTransformMatrix compares against it to skip
        /// work while the pointer stays in one cell.
        /// </summary>
        private GameMatPosition _stopPos = GameMatPosition.Origin;
        /// <summary>
        /// Model matrix for both primitives, set by ComputeTransformMatrix and applied by Render.
        /// </summary>
        private Matrix4 _transform = Matrix4.Identity;

        // Drawing objects

        private GameMatRenderPrimative areaPrimative;
        private GameMatRenderPrimative threatPrimative;

        /// <summary>
        /// Changing this field rebuilds nothing by itself; Build and ComputeTransformMatrix read it
        /// on their next call.
        /// </summary>
        public GameMatType gameMatType = GameMatType.Hex;

        // Interface properties

        public AreaType CurrentTool
        {
            get
            {
                return _currentTool;
            }
            set
            {
                _currentTool = value;
                // Rebuilds the cells, but the transform is not recomputed until a point is set or
                // Precise changes.
                Build();
            }
        }

        public bool Precise
        {
            get
            {
                return _precise;
            }
            set
            {
                _precise = value;
                // Forced so the cone and arc switch between per-aim cells and the rotated fixed
                // shape even when the stop cell is unchanged.
                ComputeTransformMatrix(true);
            }
        }

        public string Status
        {
            get
            {
                string retString = "";
                switch (CurrentTool)
                {
                    case AreaType.Radius:
                    case AreaType.Cone:
                    case AreaType.Arc:
                        int range_feet = radius * 5;
                        retString = range_feet.ToString() + " ft";
                        break;
                    case AreaType.Threat:
                        // Threat puts the size name on its own line above the reach.
                        retString = creatureSizeName() + "\r\n" + ((threat_radius + 1) * 5).ToString() + " ft";
                        break;
                    default:
                        break;
                }
                return retString;
            }
        }

        public Vector3 startPoint
        {
            get
            {
                return _startPoint;
            }
            set
            {
                _startPoint = value;
                // The cone and arc are anchored at the start, so a new start is forced through
                // even when the stop cell is the same.
                ComputeTransformMatrix(true);
            }
        }

        public Vector3 stopPoint
        {
            get
            {
                return _stopPoint;
            }
            set
            {
                _stopPoint = value;
                // Not forced, so moving within the same stop cell does nothing.
                ComputeTransformMatrix(false);
            }
        }

        // Methods

        public void Initialize()
        {
            // Area cells are solid red at half alpha; the threat primitive gets no colour here and
            // draws with the threat texture.
            areaPrimative = new GameMatRenderPrimative();
            areaPrimative.Color = new Vector4(1.0f, 0.0f, 0.0f, 0.5f);
            areaPrimative.Texture = ShaderProgram.TexturePreset.SolidColor;
            areaPrimative.Build();

            threatPrimative = new GameMatRenderPrimative();
            threatPrimative.Texture = ShaderProgram.TexturePreset.Threat;
            threatPrimative.Build();

            // Fills the primitives for the current tool.
            Build();
        }

        public void Clear()
        {
            areaPrimative.ClearInstances();
            threatPrimative.ClearInstances();
        }

        /// <summary>
        /// Steps the size of the current tool by delta and rebuilds. For Threat, a plain step
        /// changes the creature size and resets threat_radius to that size's default, while
        /// control_key steps threat_radius directly; other tools step radius.
        /// </summary>
        public void IncrementRadius(int delta, bool control_key)
        {
            bool creature_type_ok;
            switch (CurrentTool)
            {
                case AreaType.Threat:
                    if (control_key == false)
                    {
                        creature_type_ok = true;
                        creature_type += delta;
                        if (creature_type > 5)
                        {
                            creature_type = 5;
                            creature_type_ok = false;
                        }
                        if (creature_type < 1)
                        {
                            creature_type = 1;
                            creature_type_ok = false;
                        }
                        // When the size was clamped at 1 or 5, threat_radius is left alone,
                        // keeping any manual reach. Hex defaults are size / 2 (Medium 0, Large 1,
                        // Huge 1, Gargantuan 2, Colossal 2); square ones are size - 1 (0 to 4).
                        if (creature_type_ok)
                        {
                            if (gameMatType == GameMatType.Hex)
                            {
                                threat_radius = creature_type / 2;
                            }
                            else
                            {
                                threat_radius = creature_type - 1;
                            }
                        }
                    }
                    else
                    {
                        threat_radius += delta;
                        if (threat_radius < 0)
                        {
                            threat_radius = 0;
                        }
                    }
                    break;
                default:
                    radius += delta;
                    if (radius < 0)
                    {
                        radius = 0;
                    }
                    break;
            }
            Build();
        }

        public void Build()
        {
            // Clears first so instances from the previous shape do not stay drawn.
            Clear();

            switch (CurrentTool)
            {
                case AreaType.Radius:
                    BuildRadius();
                    break;
                case AreaType.Threat:
                    BuildThreat();
                    break;
                case AreaType.Cone:
                    // BuildSpread takes a half-angle: precise cones use 30 degrees on hex and 45
                    // on square, so 60 and 90 in all; the precise arc uses 60, so 120 in all.
                    if (Precise)
                    {
                        if (gameMatType == GameMatType.Hex)
                        {
                            BuildSpread(Math.PI / 6);
                        }
                        else
                        {
                            BuildSpread(Math.PI / 4);
                        }
                    }
                    else
                    {
                        BuildCone();
                    }
                    break;
                case AreaType.Arc:
                    if (Precise)
                    {
                        BuildSpread(Math.PI / 3);
                    }
                    else
                    {
                        BuildArc();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Collects cells around the origin whose direction lies within theta of the aim from the
        /// start cell to the stop cell, so the shape already points the right way and needs only a
        /// translation.
        /// </summary>
        private void BuildSpread(double theta)
        {
            GameMatPosition startGMPos = GameMatPosition.GetFromCartesian(gameMatType, startPoint.Xy);
            GameMatPosition stopGMPos = GameMatPosition.GetFromCartesian(gameMatType, stopPoint.Xy);

            // Directions are compared in whole thousandths of the cosine: for theta = PI / 3 the
            // threshold is 500, so a cell with dot product 0.4999 (499) is left out.
            double threshold = (int)(Math.Cos(theta) * 1000.0);

            Vector3 aimVector3 = (stopGMPos.CartesianCenter(gameMatType) - startGMPos.CartesianCenter(gameMatType));
            Vector3 aimNormal = aimVector3.Normalized();

            List<GameMatPosition> matPositions = new List<GameMatPosition>(10);

            for (int i = -radius; i <= radius; i++)
            {
                for (int j = -radius; j <= radius; j++)
                {
                    // The origin skips the angle test, since normalizing its zero vector would
                    // give no direction.
                    if (i == 0 && j == 0)
                    {
                        matPositions.Add(GameMatPosition.Origin);
                        continue;
                    }

                    GameMatPosition newGMP = new GameMatPosition(i, j);
                    Vector3 newNorm = newGMP.CartesianCenter(gameMatType).Normalized();

                    // A cell must lie within radius by grid distance and within the angle.
                    if (GameMatPosition.Distance(gameMatType, newGMP, GameMatPosition.Origin) <= radius && (int)(Vector3.Dot(newNorm, aimNormal) * 1000f) >= threshold)
                    {
                        matPositions.Add(newGMP);
                    }
                }
            }

            areaPrimative.AddInstances(matPositions, overlayHeight);
        }

        private void BuildRadius()
        {
            List<GameMatPosition> matPositions = new List<GameMatPosition>(10);

            for (int i = -radius; i <= radius; i++)
            {
                for (int j = -radius; j <= radius; j++)
                {
                    GameMatPosition newGMP = new GameMatPosition(i, j);
                    // Radius 0 keeps only the origin.
                    if (GameMatPosition.Distance(gameMatType, newGMP, GameMatPosition.Origin) <= radius)
                    {
                        matPositions.Add(newGMP);
                    }
                }
            }

            areaPrimative.AddInstances(matPositions, overlayHeight);
        }

        private void BuildThreat()
        {
            if (gameMatType == GameMatType.Hex)
            {
                BuildThreatHex();
            }
            else if (gameMatType == GameMatType.Square)
            {
                BuildThreatSquare();
            }
        }

        private void BuildThreatHex()
        {
            // inner is the footprint radius, donut the hole left by a reach weapon, outer the last
            // threatened ring. For Medium with threat_radius 0: inner 0, donut 0, outer 1, so the
            // origin is area and distance 1 is threat; with reach, donut 1 and outer 2, so only
            // distance 2 is threatened.
            int inner = creature_type / 2;
            int donut = reachWeapon ? (threat_radius + inner + 1) : 0;
            int outer = ((threat_radius + 1) * (reachWeapon ? 2 : 1)) + inner;

            List<GameMatPosition> matPositionsArea = new List<GameMatPosition>(10);
            List<GameMatPosition> matPositionsThreat = new List<GameMatPosition>(10);

            /// Medium
            ///   5 4 4 4 5    
            ///  4 3 3 3 4    
            /// 4 3 2 2 2 4   
            ///  4 2 1 2 4    
            ///   4 2 2 2 4   
            ///    4 3 3 4

            switch (creature_type)
            {
                case 2:
                case 4:
                    // Large and Gargantuan use WithinSkewedArea with every bound one lower, and
                    // the loops run to outer + 1 on the positive side; Large with threat_radius 0
                    // and no reach gives inner 0 and outer 1.
                    inner--;
                    donut--;
                    outer--;
                    for (int i = -outer; i <= outer + 1; i++)
                    {
                        for (int j = -outer; j <= outer + 1; j++)
                        {
                            GameMatPosition newGMP = new GameMatPosition(i, j);

                            if (newGMP.WithinSkewedArea(gameMatType, outer))
                            {
                                if (newGMP.WithinSkewedArea(gameMatType, inner))
                                {
                                    matPositionsArea.Add(newGMP);
                                }
                                else if (!newGMP.WithinSkewedArea(gameMatType, donut))
                                {
                                    matPositionsThreat.Add(newGMP);
                                }
                            }
                        }
                    }
                    break;

                default:
                    for (int i = -outer; i <= outer; i++)
                    {
                        for (int j = -outer; j <= outer; j++)
                        {
                            GameMatPosition newGMP = new GameMatPosition(i, j);

                            int newDist = GameMatPosition.Distance(gameMatType, newGMP, GameMatPosition.Origin);
                            if (newDist <= outer)
                            {
                                if (newDist <= inner)
                                {
                                    matPositionsArea.Add(newGMP);
                                }
                                else if (newDist > donut)
                                {
                                    matPositionsThreat.Add(newGMP);
                                }
                            }
                        }
                    }
                    break;
            }

            areaPrimative.AddInstances(matPositionsArea, overlayHeight);
            threatPrimative.AddInstances(matPositionsThreat, overlayHeight);
        }

        private void BuildThreatSquare()
        {
            // Square footprint half size: Medium and Large 1, Huge and Gargantuan 2, Colossal 3.
            // Bounds here are compared with <, so a cell is area when its distance is below inner.
            int inner = (creature_type + 1) / 2;
            int donut = reachWeapon ? (threat_radius + inner + 1) : 0;
            int outer = ((threat_radius + 1) * (reachWeapon ? 2 : 1)) + inner;

            List<GameMatPosition> matPositionsArea = new List<GameMatPosition>(10);
            List<GameMatPosition> matPositionsThreat = new List<GameMatPosition>(10);

            ///   4 3 3 4
            ///  4 2 2 2 4
            /// 3 2 1 1 2 3
            /// 3 2 1 1 2 3
            ///  4 2 2 2 4
            ///   4 3 3 4    

            for (int i = -outer; i <= outer + 1; i++)
            {
                for (int j = -outer; j <= outer + 1; j++)
                {
                    int testI = i;
                    int testJ = j;

                    // Even sizes have no centre cell, so positive coordinates are shifted down by
                    // one: for Large, (0,0), (1,0), (0,1) and (1,1) all test as the origin and
                    // form a two by two footprint.
                    if (creature_type == 2 || creature_type == 4)
                    {
                        if (i > 0)
                        {
                            testI = i - 1;
                        }
                        if (j > 0)
                        {
                            testJ = j - 1;
                        }
                    }

                    GameMatPosition newGMP = new GameMatPosition(i, j);
                    GameMatPosition testGMP = new GameMatPosition(testI, testJ);

                    int newDist, testDist;
                    testDist = newDist = GameMatPosition.Distance(gameMatType, testGMP, GameMatPosition.Origin);

                    // For sizes up to Huge, cells on the diagonals through the centre count one
                    // step nearer in the outer and donut tests, but not in the footprint test,
                    // which uses testDist.
                    if (Math.Abs(testI) == Math.Abs(testJ))
                    {
                        if (creature_type <= 3)
                        {
                            newDist--;
                        }
                    }

                    if (newDist < outer)
                    {
                        if (testDist < inner)
                        {
                            matPositionsArea.Add(newGMP);
                        }
                        else if (newDist >= donut)
                        {
                            matPositionsThreat.Add(newGMP);
                        }
                    }
                }
            }

            areaPrimative.AddInstances(matPositionsArea, overlayHeight);
            threatPrimative.AddInstances(matPositionsThreat, overlayHeight);
        }

        /// <summary>
        /// Builds the coarse cone as the quarter with both coordinates at least zero, in one fixed
        /// orientation; ComputeTransformMatrix rotates it toward the stop point.
        /// </summary>
        private void BuildCone()
        {
            List<GameMatPosition> matPositions = new List<GameMatPosition>(10);

            for (int i = 0; i <= radius; i++)
            {
                for (int j = 0; j <= radius; j++)
                {
                    GameMatPosition newGMP = new GameMatPosition(i, j);
                    int newDist = GameMatPosition.Distance(gameMatType, newGMP, GameMatPosition.Origin);
                    if (newDist <= radius)
                    {
                        matPositions.Add(newGMP);
                    }
                }
            }

            areaPrimative.AddInstances(matPositions, overlayHeight);
        }

        private void BuildArc()
        {
            List<GameMatPosition> matPositions = new List<GameMatPosition>(10);

            for (int i = -radius; i <= radius; i++)
            {
                for (int j = 0; j <= radius; j++)
                {
                    // Keeps j from 0 to radius with i + j also from 0 to radius; radius 1 gives
                    // (0,0), (1,0), (-1,1) and (0,1).
                    if (i + j >= 0 && i + j <= radius)
                    {
                        matPositions.Add(new GameMatPosition(i, j));
                    }
                }
            }

            areaPrimative.AddInstances(matPositions, overlayHeight);
        }

        public void ComputeTransformMatrix(bool force_build)
        {
            // Only recompute the transform if we have moved to a new location, or we're forcing a rebuild.

            GameMatPosition endCellPosition = GameMatPosition.GetFromCartesian(gameMatType, _stopPoint.Xy);
            if (endCellPosition == _stopPos && force_build == false)
            {
                return;
            }
            _stopPos = endCellPosition;

            Vector3 drawCenter;
            switch (CurrentTool)
            {
                case AreaType.Radius:
                case AreaType.Threat:
                    // Radius and Threat centre on the stop cell with no rotation.
                    drawCenter = GameMatPosition.GetFromCartesian(gameMatType, stopPoint.Xy).CartesianCenter(gameMatType);
                    _transform = Matrix4.CreateTranslation(drawCenter);
                    break;

                case AreaType.Cone:
                case AreaType.Arc:
                    // Cone and Arc are anchored on the centre of the start cell.
                    drawCenter = GameMatPosition.GetFromCartesian(gameMatType, startPoint.Xy).CartesianCenter(gameMatType);
                    if (Precise)
                    {
                        // Precise cells depend on the aim, so they are rebuilt on each new stop
                        // cell and only translated.
                        Build();
                        _transform = Matrix4.CreateTranslation(drawCenter);
                    }
                    else
                    {
                        // The coarse shape is fixed, so it is rebuilt only when forced and
                        // otherwise just turned.
                        if (force_build)
                        {
                            Build();
                        }
                        // Figure out the direction and angle to determine where our AOE is going.
                        Vector2 totalDirection = Vector2.Normalize(stopPoint.Xy - drawCenter.Xy);
                        // Acos gives 0 to 180 degrees, floored to whole degrees; a downward
                        // direction is mirrored to 180 to 360.
                        int totalNormal = (int)Math.Floor(Math.Acos(Vector2.Dot(totalDirection, Vector2.UnitX)) * 180.0 / Math.PI);
                        if (totalDirection.Y < 0)
                        {
                            totalNormal = 360 - totalNormal;
                        }

                        if (gameMatType == GameMatType.Hex)
                        {
                            int delta_hex = -30;
                            if (CurrentTool == AreaType.Arc)
                            {
                                delta_hex = -60;
                            }
                            // Snaps to the nearest 60 degree hex direction. The offset, half a
                            // step to round and the added 360 keep the value positive before
                            // integer division: 100 degrees for a cone gives 60.
                            totalNormal = 60 * ((totalNormal + delta_hex + 30 + 360) / 60);
                        }
                        else
                        {
                            int delta_square = -45;
                            if (CurrentTool == AreaType.Arc)
                            {
                                delta_square = -90;
                            }
                            // Same snap in 90 degree steps: a cone at 100 degrees gives (100 - 45
                            // + 45 + 360) / 90 = 5, so 450, which turns the same as 90; an arc at
                            // 100 gives 360, the same as 0.
                            totalNormal = 90 * ((totalNormal + delta_square + 45 + 360) / 90);
                        }

                        // With OpenTK's row-vector matrices this rotates the shape about its
                        // origin first and then moves it to the anchor.
                        _transform = Matrix4.CreateRotationZ((float)(totalNormal * Math.PI / 180.0)) * Matrix4.CreateTranslation(drawCenter);
                    }
                    break;

                default:
                    break;
            }
        }

        public void Render(ShaderProgram shader)
        {
            // Both primitives share the one transform; the identity is restored afterwards so
            // later draws are not moved.
            shader.modelMatrix = _transform;
            areaPrimative.Render(gameMatType, shader);
            threatPrimative.Render(gameMatType, shader);
            shader.modelMatrix = Matrix4.Identity;
        }

        string creatureSizeName()
        {
            string retString = "";
            // Values outside 1 to 5 give an empty name.
            switch (creature_type)
            {
                case 1:
                    retString = "Medium";
                    break;
                case 2:
                    retString = "Large";
                    break;
                case 3:
                    retString = "Huge";
                    break;
                case 4:
                    retString = "Gargantuan";
                    break;
                case 5:
                    retString = "Colossal";
                    break;
                default:
                    break;
            }
            return retString;
        }

        public void ToggleReach()
        {
            reachWeapon = !reachWeapon;
            // Only the cells change, so the transform is kept.
            Build();
        }

        internal void Stamp()
        {
        }
    }
}
