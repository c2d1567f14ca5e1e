/// <summary>
/// An asset load in progress: Update steps it and returns false once there is nothing left to do.
/// </summary>
public abstract class AssetBundleLoadOperation
{
	public abstract bool Update();

	public abstract bool IsDone();
}
