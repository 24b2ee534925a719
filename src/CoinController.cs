/*
 * A coin on a road cell, at a progress along it. The player checks the coins of its cell every
 * frame; a coin is taken once the player is within reach of it, or within the longer magnet reach
 * while a magnet is on, and raises CoinEvent. It is taken once a pass: entering the cell re-arms
 * it.
 */
using UnityEngine;

public class CoinController : MonoBehaviour
{
	public enum CoinValue { One, Two, Three }
	
	public static event System.Action<CoinValue, Vector3> CoinEvent;
	
	public CoinValue	coinValue			= CoinValue.One;
	/// <summary>
	/// Place on the cell, from 0 at its start to 1 at its end.
	/// </summary>
	public float		progress			= 0.5f;
	/// <summary>
	/// World units ahead of the player at which the coin is taken; a coin already passed is taken
	/// too.
	/// </summary>
	public float		reach				= 1f;
	public float		magnetReach			= 10f;
	
	private bool		_taken				= false;
	
	public void reset()
	{
		_taken = false;
	}
	
	public void checkPickup(PlayerController player)
	{
		float ahead = (progress - player.cellProgress) * player.currentCell.length;
		
		if (!_taken && ahead <= (player.magnetActive ? magnetReach : reach))
		{
			_taken = true;
			
			if (CoinEvent != null)
			{
				CoinEvent(coinValue, player.transform.position);
			}
		}
	}
}
