using UnityEngine;

// Base class for all asset operations (new asset bundle, asset operation, scene operation)
public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
{
	public abstract T GetAsset<T>() where T : UnityEngine.Object;

	protected AssetBundleLoadAssetOperation ()
	{
	}
}

// Asset operation class that should be used when Simulation Mode is enabled.
public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation
{
	private Object		m_SimulatedObject;
  
	public AssetBundleLoadAssetOperationSimulation (Object simulatedObject)
	{
		m_SimulatedObject = simulatedObject;
	}

	public override T GetAsset<T>()
	{
		// Yields null rather than throwing when the simulated object is not a T.
		return m_SimulatedObject as T;
	}

	public override bool Update ()
	{
		// The object is handed over up front, so there is never more work to do and IsDone is
		// always true.
		return false;
	}

	public override bool IsDone ()
	{
		return true;
	}
}
