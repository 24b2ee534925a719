/*
 * The chaser that runs after the player. reset puts it followDistance behind the player's start;
 * while the game is playing it keeps that distance behind the player along the road, and where
 * its cell's CellCollider reports a hit it jumps the gap or barrier, or slides under the bar, so
 * it never falls.
 */
using UnityEngine;

public class ChaserController : MonoBehaviour
{
	public enum chaserAction { running, jumping, sliding }
	
	/// <summary>
	/// Metres behind the player.
	/// </summary>
	public float				followDistance		= 5f;
	public float				jumpTime			= 0.8f;
	public float				slideTime			= 0.8f;
	
	[HideInInspector]
	public chaserAction			currentAction		= chaserAction.running;
	[HideInInspector]
	public RoadCell				currentCell;
	[HideInInspector]
	public float				cellProgress;
	
	/// <summary>
	/// Metres along the road, below zero while still behind the road's start.
	/// </summary>
	private float				_distance;
	private int					_roadIndex;
	private Vector3				_cellStart;
	private float				_actionTime;
	
	public void reset()
	{
		_distance = -followDistance;
		_roadIndex = 0;
		_cellStart = RoadController.GetInstance().transform.position;
		currentCell = RoadController.GetInstance().getCell(0);
		cellProgress = 0f;
		currentAction = chaserAction.running;
		_actionTime = 0f;
		
		updatePosition();
	}
	
	void Update()
	{
		GameController gameController = GameController.GetInstance();
		
		if (gameController.currentGameState != GameController.gameState.playing)
		{
			return;
		}
		
		if (_actionTime > 0f)
		{
			_actionTime -= Time.deltaTime;
			
			if (_actionTime <= 0f)
			{
				currentAction = chaserAction.running;
			}
		}
		
		float target = gameController.playerController.roadDistance - followDistance;
		
		if (target > _distance)
		{
			move(System.Math.Max(target, 0f) - System.Math.Max(_distance, 0f));
			_distance = target;
		}
		
		if (currentCell.cellCollider != null)
		{
			PlayerController.playerCollisionResult result = currentCell.cellCollider.getCollisionResult(this);
			
			if (result == PlayerController.playerCollisionResult.noDuck)
			{
				currentAction = chaserAction.sliding;
				_actionTime = slideTime;
			}
			else if (result != PlayerController.playerCollisionResult.none)
			{
				currentAction = chaserAction.jumping;
				_actionTime = jumpTime;
			}
		}
	}
	
	/// <summary>
	/// Moves step metres along the road, onto the next cells when the current one ends.
	/// </summary>
	void move(float step)
	{
		cellProgress += step / currentCell.length;
		
		while (cellProgress >= 1f)
		{
			float over = (cellProgress - 1f) * currentCell.length;
			
			_cellStart = _cellStart + currentCell.getCellProgressPosition(1f, currentCell.direction, currentCell.direction);
			_roadIndex++;
			currentCell = RoadController.GetInstance().getCell(_roadIndex);
			cellProgress = over / currentCell.length;
		}
		
		updatePosition();
	}
	
	void updatePosition()
	{
		transform.position = _cellStart + currentCell.getCellProgressPosition(cellProgress, currentCell.direction, currentCell.direction) + new Vector3(0f, 0f, System.Math.Min(_distance, 0f));
	}
}
