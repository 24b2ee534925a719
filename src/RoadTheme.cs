/*
 * A themed stretch of road: its name, the background and fog colour GameController fades to while
 * the player runs it, and its cells in running order.
 */
using UnityEngine;

[System.Serializable]
public class RoadTheme
{
	public string		themeName			= string.Empty;
	public Color		backGroundColor;
	public RoadCell[]	cells				= new RoadCell[0];
}
