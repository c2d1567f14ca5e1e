/*
 * Shows level-up rewards: diamonds as "+ n" and hearts and friends as "Max + n". Every OnEnable
 * assigns the fixed values 1, 2 and 3, which overwrite anything set earlier. The labels are cached
 * in Awake, so the setters can be used from then on.
 */
using UnityEngine;

public class CLevelUpPanel : MonoBehaviour {

	UILabel m_lbDiaRewardValue;
	UILabel m_lbHeartRewardValue;
	UILabel m_lbFriendRewardValue;

	int m_iDiaReward;
	int m_iHeartReward;
	int m_iFriendReward;

	public int DiaReward {
		get {
			return m_iDiaReward;
		}
		set {
			m_iDiaReward = value;
			m_lbDiaRewardValue.text = "+ " + m_iDiaReward.ToString();
		}
	}

	public int HeartReward {
		get {
			return m_iHeartReward;
		}
		set {
			m_iHeartReward = value;
			m_lbHeartRewardValue.text = "Max + " + m_iHeartReward.ToString();
		}
	}

	public int FriendReward {
		get {
			return m_iFriendReward;
		}
		set {
			m_iFriendReward = value;
			m_lbFriendRewardValue.text = "Max + " + m_iFriendReward.ToString();
		}
	}

	void Awake() {
		m_lbDiaRewardValue = transform.FindChild("Diamond").FindChild("RewardValueLabel").GetComponent<UILabel>();
		m_lbHeartRewardValue = transform.FindChild("Heart").FindChild("RewardValueLabel").GetComponent<UILabel>();
		m_lbFriendRewardValue = transform.FindChild("Friend").FindChild("RewardValueLabel").GetComponent<UILabel>();
	}
	void OnEnable() {
		DiaReward = 1;
		HeartReward = 2;
		FriendReward = 3;		
	}
}
