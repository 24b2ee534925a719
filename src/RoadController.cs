/*
 * The road: the scene's themes, each a list of cells, run in order and repeated from the first
 * theme after the last. Start lays them out once as one endless sequence and marks the road
 * initialized. Movers count their place as a road index from 0 at the start and ask for the cell
 * at each index; the player enters cells through enterCell, which keeps roadThemesIndex on the
 * player's theme and raises OnThemeChangeCompleted each time a theme's last cell is left.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoadController : MonoBehaviour
{
	public static event System.Action<RoadTheme> OnThemeChangeCompleted;
	
	public RoadTheme[]		roadThemes			= new RoadTheme[0];
	/// <summary>
	/// Theme of the cell the player is on; GameController fades the background to its colour.
	/// </summary>
	public int				roadThemesIndex		= 0;
	/// <summary>
	/// Set once Start has laid out the road; GameController waits for it before hooking the player.
	/// </summary>
	public bool				initialized			= false;
	
	private static RoadController	_instance;
	
	/// <summary>
	/// Parallel lists: the cells of every theme in running order, and each cell's theme index.
	/// </summary>
	private List<RoadCell>	_road				= new List<RoadCell>();
	private List<int>		_roadTheme			= new List<int>();
	
	public static RoadController GetInstance()
	{
		return _instance;
	}
	
	void Awake()
	{
		_instance = this;
	}
	
	void Start()
	{
		for (int t = 0; t < roadThemes.Length; t++)
		{
			for (int c = 0; c < roadThemes[t].cells.Length; c++)
			{
				_road.Add(roadThemes[t].cells[c]);
				_roadTheme.Add(t);
			}
		}
		
		initialized = true;
	}
	
	/// <summary>
	/// The cell at a road index; index 0 is the first theme's first cell, and the road repeats
	/// once every theme's cells have been run.
	/// </summary>
	public RoadCell getCell(int roadIndex)
	{
		return _road[roadIndex % _road.Count];
	}
	
	/// <summary>
	/// The player's way onto a cell. Index 0 starts the road on its first theme without an event;
	/// any later index that is a theme's first cell completes the theme before it, even when the
	/// road holds a single theme that starts over.
	/// </summary>
	public RoadCell enterCell(int roadIndex)
	{
		int i = roadIndex % _road.Count;
		
		if (roadIndex == 0)
		{
			roadThemesIndex = _roadTheme[i];
		}
		else if (i == 0 || _roadTheme[i] != _roadTheme[i - 1])
		{
			roadThemesIndex = _roadTheme[i];
			
			if (OnThemeChangeCompleted != null)
			{
				OnThemeChangeCompleted(roadThemes[roadThemesIndex]);
			}
		}
		
		return _road[i];
	}
}
