/*
 * Sets a tile's transform matrix either to identity or to a 180-degree rotation that mirrors the
 * tile on one axis; a null tile is ignored.
 */
using UnityEngine;
using UnityEngine.Tilemaps;


public static class TileExtensions
{
    public static void ResetOrientation(this Tile tile)
    {
        if (tile == null) { return; }
        tile.transform = Matrix4x4.identity;
    }
    public static void FlipX(this Tile tile)
    {
        if (tile == null) { return; }
        // Each call replaces the whole matrix, so flips do not combine: FlipY after FlipX leaves
        // only the Y flip.
        Quaternion rotation = Quaternion.Euler(0, -180, 0);
        tile.transform = Matrix4x4.Rotate(rotation);
    }

    public static void FlipY(this Tile tile)
    {
        if (tile == null) { return; }
        Quaternion rotation = Quaternion.Euler(-180, 0, 0);
        tile.transform = Matrix4x4.Rotate(rotation);
    }
}
