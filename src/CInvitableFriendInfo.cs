/*
 * Data for a friend who can be invited: id, names, url, sprite, two message-block flags, send time
 * and device support.
 */
using UnityEngine;

public class CInvitableFriendInfo {
    public string id;
    public string name;
	public string first_name;
    public string url;
    public Sprite picture;
	public bool messageblock;
	public bool Lederboardmessageblock = false;
	public double sendAt;
	public bool supportedDevice;
}
