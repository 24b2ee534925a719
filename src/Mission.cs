/*
 * One mission's goal as plain data: the run figure it watches and the value that figure must
 * reach within a single run.
 */
[System.Serializable]
public class Mission
{
	public enum Figure { Distance, Coins, Score, Powerups, StarLevel }
	
	public MissionsController.MissionList	mission;
	public Figure							figure;
	public int								goal;
	
	public Mission(MissionsController.MissionList mission, Figure figure, int goal)
	{
		this.mission = mission;
		this.figure = figure;
		this.goal = goal;
	}
}
