/*
 * Holds inspector references for one referral friend entry: description, notification, reward
 * sprite, count and two notification positions.
 */
using UnityEngine;

public class ReferralFriendController : MonoBehaviour
{

    public UILabel desc;
    public GameObject notif;
    public GameObject reward;
    public Transform noRewardNotifPos;
    public Transform hasRewardNotifPos;

    public UISprite uis_reward;
    public UILabel uis_num;
}
