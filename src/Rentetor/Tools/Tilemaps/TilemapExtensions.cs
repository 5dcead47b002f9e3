/*
 * Extension helpers for Unity tilemaps and grids. They enumerate occupied cells with their tiles
 * and transform matrices, convert between world and fractional cell coordinates, fade colours over
 * frames, and drive tile animations. Enumeration scans every cell inside the compressed bounds,
 * and the animation helpers use it to touch each occupied cell. The play-once routines set frame 0
 * and LoopOnce, show the tilemap, start one PlayAnim per animated cell, wait for all of them, then
 * pause and hide the tilemap. Coroutines are started through CoroutineHelper and tracked in pooled
 * lists.
 */
using System.Collections;
using System.Collections.Generic;
using Rentetor;
using Rentetor.Helpers.Coroutines;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace Rentetor.Tools.Tilemaps
{
	public static class TilemapExtensions
	{
		/// <summary>
		/// Snapshot of one occupied cell, holding its coordinates, the tile there typed as T, and
		/// the tilemap's transform matrix for that cell.
		/// </summary>
		public struct TilePosition<T> where T : TileBase
		{
			public Vector3Int cell;
			public T tile;
			public Matrix4x4 matrix;

			public override string ToString()
			{
				return string.Format("{0} {1}", cell, tile);
			}
		}

		public static IEnumerable<T> EnumerateTiles<T>(this Tilemap tilemap) where T : TileBase
		{
			foreach (TilePosition<TileBase> tilePosition in EnumerateTilePositions(tilemap))
			{
				// Cells whose tile is not a T are skipped, so a tilemap with no T tiles yields
				// nothing.
				if (tilePosition.tile is T tile)
				{
					yield return tile;
				}
			}
		}

		public static IEnumerable<TileBase> EnumerateTiles(this Tilemap tilemap)
		{
			return EnumerateTiles<TileBase>(tilemap);
		}

		public static IEnumerable<Vector3Int> EnumeratePositions(this Tilemap tilemap)
		{
			foreach (TilePosition<TileBase> tilePosition in EnumerateTilePositions(tilemap))
			{
				yield return tilePosition.cell;
			}
			yield break;
		}

		/// <summary>
		/// CompressBounds changes the tilemap's stored bounds so they fit only the occupied cells,
		/// and that keeps the scan off empty borders. The max values are exclusive, which is why
		/// the loops test with &lt;. For example, x 0..3, y 0..2 and z 0..1 check 6 cells, varying
		/// z fastest, then y, then x.
		/// </summary>
		public static IEnumerable<TilePosition<T>> EnumerateTilePositions<T>(this Tilemap tilemap) where T : TileBase
		{
			tilemap.CompressBounds();
			int xMin = tilemap.cellBounds.xMin;
			int xMax = tilemap.cellBounds.xMax;
			int yMin = tilemap.cellBounds.yMin;
			int yMax = tilemap.cellBounds.yMax;
			int zMin = tilemap.cellBounds.zMin;
			int zMax = tilemap.cellBounds.zMax;
			for (int x = xMin; x < xMax; ++x)
			{
				for (int y = yMin; y < yMax; ++y)
				{
					for (int z = zMin; z < zMax; ++z)
					{
						Vector3Int vector = new Vector3Int(x, y, z);
						T val = tilemap.GetTile<T>(vector);
						// GetTile<T> gives null for empty cells and for tiles that are not a T, so
						// both cases are skipped.
						if (val != null)
						{
							yield return tilemap.GetTilePosition(val, vector);
						}
					}
				}
			}
			yield break;
		}

		public static IEnumerable<TilePosition<TileBase>> EnumerateTilePositions(this Tilemap tilemap)
		{
			return EnumerateTilePositions<TileBase>(tilemap);
		}

		public static TilePosition<T> GetTilePosition<T>(this Tilemap tilemap, Vector3Int cell) where T : TileBase
		{
			T tile = tilemap.GetTile<T>(cell);
			return tilemap.GetTilePosition(tile, cell);
		}

		public static TilePosition<T> GetTilePosition<T>(this Tilemap tilemap, T tile, Vector3Int cell) where T : TileBase
		{
			Matrix4x4 transformMatrix = tilemap.GetTransformMatrix(cell);
			return new TilePosition<T>
			{
				cell = cell,
				tile = tile,
				matrix = transformMatrix
			};
		}

		/// <summary>
		/// When there is no grid, the world point is returned unchanged instead of being converted.
		/// </summary>
		public static Vector3 WorldToCellInterpolated(this GridLayout grid, Vector3 world)
		{
			if (grid.IsNull())
			{
				return world;
			}
			Vector3 vector = grid.WorldToLocal(world);
			return grid.LocalToCellInterpolated(vector);
		}

		public static Vector3 CellInterpolatedToWorld(this GridLayout grid, Vector3 cell)
		{
			if (grid.IsNull())
			{
				return cell;
			}
			Vector3 vector = grid.CellToLocalInterpolated(cell);
			return grid.LocalToWorld(vector);
		}

		/// <summary>
		/// This is a linear scan of the whole tilemap that returns the first cell, in enumeration
		/// order, whose tile equals tile.
		/// </summary>
		public static bool TryGetCoordinates<T>(this Tilemap tilemap, T tile, out Vector3Int coordinates) where T : TileBase
		{
			foreach (TilePosition<T> tilePosition in EnumerateTilePositions<T>(tilemap))
			{
				if (tilePosition.tile == tile)
				{
					coordinates = tilePosition.cell;
					return true;
				}
			}
			coordinates = default(Vector3Int);
			return false;
		}

		public static Vector3 GetElevatedPosition(this Tilemap tilemap, Vector3 groundPosition, int elevation)
		{
			// Raises y by a quarter unit per elevation level. For example, ground (2, 1, 0) at
			// elevation 3 gives (2, 1.75, 0).
			return new Vector3(groundPosition.x, groundPosition.y + 0.25f * elevation, groundPosition.z);
		}

		public static IEnumerator Lerp(this Tilemap tilemap, Vector3Int cell, Color target, float duration)
		{
			if (tilemap == null)
			{
				yield break;
			}
			float timer = 0f;
			// LockColor must be cleared first, or SetColor has no effect on this cell.
			tilemap.RemoveTileFlags(cell, TileFlags.LockColor);
			Color origin = tilemap.GetColor(cell);
			while (timer < duration)
			{
				Color color = Color.Lerp(origin, target, timer / duration);
				tilemap.SetColor(cell, color);
				// Yielding before advancing the timer means the first frame shows the origin
				// colour. The final SetColor always lands exactly on target, even if the duration
				// is zero or less.
				yield return null;
				timer += Time.deltaTime;
			}
			tilemap.SetColor(cell, target);
			yield break;
		}

		/// <summary>
		/// Fades the colour of the whole tilemap rather than one cell, using the same per-frame
		/// steps as the cell overload.
		/// </summary>
		public static IEnumerator Lerp(this Tilemap tilemap, Color target, float duration)
		{
			if (tilemap == null)
			{
				yield break;
			}
			float timer = 0f;
			Color origin = tilemap.color;
			while (timer < duration)
			{
				Color newColor = Color.Lerp(origin, target, timer / duration);
				tilemap.color = newColor;
				yield return null;
				timer += Time.deltaTime;
			}
			tilemap.color = target;
			yield break;
		}

		public static TileBase SafeGetTile(this Tilemap tilemap, Vector3Int cell)
		{
			if (tilemap.IsNull())
			{
				return null;
			}
			return tilemap.GetTile(cell);
		}

		public static void AddAnimationFlags(this Tilemap tilemap, TileAnimationFlags flags)
		{
			foreach (Vector3Int cell in tilemap.EnumeratePositions())
			{
				tilemap.AddTileAnimationFlags(cell, flags);
			}
		}

		public static void SetAnimationFlags(this Tilemap tilemap, TileAnimationFlags flags)
		{
			foreach (Vector3Int cell in tilemap.EnumeratePositions())
			{
				tilemap.SetTileAnimationFlags(cell, flags);
			}
		}

		public static void SetAnimationFlags(this List<Tilemap> tilemaps, TileAnimationFlags flags)
		{
			foreach (Tilemap tilemap in tilemaps)
			{
				tilemap.SetAnimationFlags(flags);
			}
		}

		public static void SetAnimationFrame(this Tilemap tilemap, int frame)
		{
			foreach (Vector3Int cell in tilemap.EnumeratePositions())
			{
				tilemap.SetAnimationFrame(cell, frame);
			}
			// The list overload below calls RefreshAllTiles again after this method's own refresh.
			tilemap.RefreshAllTiles();
		}

		public static void SetAnimationFrame(this List<Tilemap> tilemaps, int frame)
		{
			foreach (Tilemap tilemap in tilemaps)
			{
				tilemap.SetAnimationFrame(frame);
				tilemap.RefreshAllTiles();
			}
		}

		/// <summary>
		/// Restarts every cell at frame 0 and plays once, but neither waits nor hides the tilemap
		/// afterwards.
		/// </summary>
		public static void PlayOnce(this Tilemap tilemap)
		{
			tilemap.SetAnimationFrame(0);
			tilemap.SetAnimationFlags(TileAnimationFlags.LoopOnce);
		}

		/// <summary>
		/// Fires one PlayOnceRoutine per tilemap and returns at once; use the IEnumerator overload
		/// to wait for all of them.
		/// </summary>
		public static void PlayOnce(this List<Tilemap> tilemaps)
		{
			foreach (Tilemap tilemap in tilemaps)
			{
				CoroutineHelper.StartCoroutine(tilemap.PlayOnceRoutine());
			}
		}

		public static IEnumerator PlayOnceRoutine(this List<Tilemap> tilemaps)
		{
			using (PoolableList<WaitForRentetorCoroutine>.Pool(out var list))
			{
				foreach (Tilemap tilemap in tilemaps)
				{
					CoroutineHelper.StartAndAddRoutine(tilemap.PlayOnceRoutine(), list);
				}
				yield return CoroutineHelper.WaitForRoutines(list);
			}
		}

		/// <summary>
		/// Frame and flags are set before the object is activated. Cells reporting zero frames get
		/// no routine. After every routine ends, the tilemap is paused and hidden, unless it was
		/// destroyed in the meantime.
		/// </summary>
		public static IEnumerator PlayOnceRoutine(this Tilemap tilemap)
		{
			using (PoolableList<WaitForRentetorCoroutine>.Pool(out var list))
			{
				tilemap.SetAnimationFrame(0);
				tilemap.SetAnimationFlags(TileAnimationFlags.LoopOnce);
				tilemap.SafeSetGameobjectActive(true);
				foreach (TilePosition<TileBase> item in tilemap.EnumerateTilePositions())
				{
					Vector3Int cell = item.cell;
					int animationFrameCount = tilemap.GetAnimationFrameCount(cell);
					if (animationFrameCount > 0)
					{
						CoroutineHelper.StartAndAddRoutine(tilemap.PlayAnim(cell, animationFrameCount), list);
					}
				}
				yield return CoroutineHelper.WaitForRoutines(list);
				if (tilemap.IsNotNull())
				{
					tilemap.SetAnimationFlags(TileAnimationFlags.PauseAnimation);
					tilemap.SafeSetGameobjectActive(false);
				}
			}
		}

		public static IEnumerator PlayAnim(this Tilemap tilemap, Vector3Int cell, int spritesCount)
		{
			// Duration is the frame count divided by the frame rate, so 8 sprites at 10 fps give
			// 0.8 seconds.
			float duration = 1f / tilemap.animationFrameRate * spritesCount;
			tilemap.SetTileFlags(cell, TileFlags.None);
			tilemap.SetAnimationTime(cell, 0f);
			float elapsed = 0f;
			int frame = tilemap.GetAnimationFrame(cell);
			int frameMax = spritesCount - 1;
			// The loop stops at the last frame index, spritesCount - 1, or after one extra second
			// of slack past the duration. The cell is then made transparent, but a destroyed
			// tilemap ends the routine without touching colour.
			while (frame < frameMax && elapsed < duration + 1f)
			{
				yield return null;
				if (tilemap.IsNull())
				{
					yield break;
				}
				frame = tilemap.GetAnimationFrame(cell);
				elapsed += Time.deltaTime;
			}
			tilemap.SetColor(cell, Color.clear);
		}
	}
}
