/*
 * A daily reward, named by the utility it gives (for example "Ahead1000").
 */
[System.Serializable]
public class DailyRewardMapping {
	public string name;

	public DailyRewardMapping (string name) {
		this.name = name;
	}
}
