/*
 * Shows the first energy-many of five counter sprites, refreshed whenever PlayerData reports an
 * energy change.
 */
using UnityEngine;

public class AddEnergyViewController : MonoBehaviour {
    public UISprite[] counter;
    
    void Awake()
    {
        PlayerData.OnEnergyChanged += ResetCounter;
        ResetCounter(PlayerData.energy);
    }

    void OnDestroy()
    {
        PlayerData.OnEnergyChanged -= ResetCounter;
    }

    void ResetCounter(int energy)
    {
        for (int i = 1; i <= 5; i++)
        {
            counter[i - 1].gameObject.SetActive(i <= energy);
        }
    }
}
