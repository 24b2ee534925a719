/*
 * One stretch of road, set up in the inspector as part of a RoadTheme. Its obstacles are the
 * zones of its CellCollider (none on a plain tile), and its coins and power-ups sit at progress
 * values along it. Movers keep their place on a cell as a progress from 0 at its start to 1 at its
 * end; getCellProgressPosition turns a progress into an offset from the cell's start.
 */
using UnityEngine;

[System.Serializable]
public class RoadCell
{
	/// <summary>
	/// CellCollider reads the type to choose how its zones hit: gap bands on broken and switch
	/// tiles, a barrier on jump tiles, mirrored lean zones on right-hand half tiles. Tunnel tiles
	/// stop the stamina drain.
	/// </summary>
	public enum cellType
	{
		I_Tile,
		I_Tile_Broken,
		I_Tile_Switch,
		I_Tile_Jump,
		I_Tile_Half_R,
		I_Tile_Half_Front_R,
		I_Tile_Half_Rear_R,
		I_Tile_Half_Wide_R,
		I_Tile_Half_Rear_L,
		I_Tile_Tunnel,
		I_Tile_TunnelInterior,
	}
	
	public enum cellDirection { north, east, south, west }
	
	public cellType			type				= cellType.I_Tile;
	public cellDirection	direction			= cellDirection.north;
	/// <summary>
	/// Shown by GameController for a few seconds when the player enters the cell; empty shows
	/// nothing.
	/// </summary>
	public string			cellMessage			= string.Empty;
	/// <summary>
	/// World units from the cell's start to its end; at 10 units a second a 20-unit cell passes
	/// in two seconds.
	/// </summary>
	public float			length				= 20f;
	/// <summary>
	/// The cell's obstacle zones; null on a cell without obstacles.
	/// </summary>
	public CellCollider		cellCollider;
	public CoinController[]		coins			= new CoinController[0];
	public PowerupsController[]	powerups		= new PowerupsController[0];
	
	/// <summary>
	/// Offset from the cell's start of the point at progress. A mover enters heading from and
	/// leaves heading to: the first half of the cell runs along from and the second half along to,
	/// so a straight cell (from == to) is a line of the cell's length. Progress 0.5 on a
	/// north-to-east cell of 20 units is 10 units north.
	/// </summary>
	public Vector3 getCellProgressPosition(float progress, cellDirection from, cellDirection to)
	{
		float firstHalf = Mathf.Clamp(progress, 0f, 0.5f);
		float secondHalf = Mathf.Clamp(progress, 0.5f, 1f) - 0.5f;
		
		return directionVector(from) * (firstHalf * length) + directionVector(to) * (secondHalf * length);
	}
	
	static Vector3 directionVector(cellDirection d)
	{
		switch (d)
		{
		case cellDirection.east:	return new Vector3(1f, 0f, 0f);
		case cellDirection.south:	return new Vector3(0f, 0f, -1f);
		case cellDirection.west:	return new Vector3(-1f, 0f, 0f);
		default:					return new Vector3(0f, 0f, 1f);
		}
	}
}
