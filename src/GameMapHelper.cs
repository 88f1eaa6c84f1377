/*
 * Converts a pointer position to tile coordinates on a given layer, where even layers are shifted
 * half a tile against odd ones.
 */
using UnityEngine;


public class GameMapHelper
{
    #region Public Constants

    public const int LEVEL_WIDTH            = 12;
    public const int LEVEL_HEIGHT           = 6;

    public const int TILE_WIDTH             = 64;
    public const int HALF_TILE_WIDTH        = 32;

    public const int LAYERS_MAX_COUNT       = 32;
    
    #endregion

    #region Public Static Functions

    public static void GetTileCoordUnderCursor( ref int x, ref int y, Vector3 position, int layerIndex )
    {
        bool offset = ( layerIndex % 2 == 0 );

        // Example: x 100 gives (100-32)/64 = 1 on layer 0 but (100-64)/64 = 0 on layer 1.
        x = ( ( int ) position.x - ( offset ? HALF_TILE_WIDTH : TILE_WIDTH ) ) / TILE_WIDTH;
        y = ( ( int ) position.y - ( offset ? HALF_TILE_WIDTH : TILE_WIDTH ) ) / TILE_WIDTH;
    }
    #endregion
}
