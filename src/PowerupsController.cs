/*
 * A power-up on a road cell, at a progress along it. The player checks the power-ups of its cell
 * every frame; one is taken when the player reaches it and raises PowerupEvent with its type and
 * value (the stamina a Stamina power-up adds). It is taken once a pass: entering the cell re-arms
 * it.
 */
using UnityEngine;

public class PowerupsController : MonoBehaviour
{
	public enum PowerupType { Boost, CoinValue, Invisible, Magnet, MegaCoin, ShortInvisible, Stamina }
	
	public static event System.Action<PowerupType, Vector3, float> PowerupEvent;
	
	public PowerupType	type				= PowerupType.Magnet;
	public float		value				= 0f;
	/// <summary>
	/// Place on the cell, from 0 at its start to 1 at its end.
	/// </summary>
	public float		progress			= 0.5f;
	/// <summary>
	/// World units ahead of the player at which it is taken; one already passed is taken too.
	/// </summary>
	public float		reach				= 1f;
	
	private bool		_taken				= false;
	
	public void reset()
	{
		_taken = false;
	}
	
	public void checkPickup(PlayerController player)
	{
		if (!_taken && (progress - player.cellProgress) * player.currentCell.length <= reach)
		{
			_taken = true;
			
			if (PowerupEvent != null)
			{
				PowerupEvent(type, player.transform.position, value);
			}
		}
	}
}
