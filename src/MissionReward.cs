/*
 * The reward a mission achievement carries. GameCharSceneSetting hands it out, but no script reads
 * anything from it yet, so it holds no values.
 */
[System.Serializable]
public class MissionReward {
}
