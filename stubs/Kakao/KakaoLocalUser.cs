// Stands in for the Kakao SDK's signed-in player (KakaoLocalUser): blank until KakaoNativeExtension.Login or LocalUser fills it.
public class KakaoLocalUser
{
	public static readonly KakaoLocalUser Instance = new KakaoLocalUser();

	public string userId = "";
	public string nickName = "";
	public bool messageBlocked;
}
