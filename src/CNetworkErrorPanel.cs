/*
 * Records the reconnect choice: either button clears OnShow, and ReConnect tells which one was
 * pressed.
 */
using UnityEngine;

public class CNetworkErrorPanel : MonoBehaviour {
    public bool OnShow;
    public bool ReConnect = false;

	void Awake()
    {
    }

    public void OnReConnectButton()
    {
        ReConnect = true;
        OnShow = false;
    }

    public void OnCancelButton()
    {
        ReConnect = false;
        OnShow = false;
    }
}
