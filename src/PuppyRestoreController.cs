/*
 * Offers a static instance and a restore event. The sign-in status script calls RestoreItem when
 * the player is signed in.
 */
using UnityEngine;

public class PuppyRestoreController : MonoBehaviour
{
    public static event System.Action OnPuppiesRestored;
    public static PuppyRestoreController instance;

    public void RestoreItem()
    {
    }

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
    }
}
