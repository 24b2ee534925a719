/*
 * One character's upgrade levels, as PlayerData.GetCharacterData reads them from the saves.
 */
public class CharactarData {
	public int helmetLv;
	public int bootsLv;
	public int shieldLv;
}
