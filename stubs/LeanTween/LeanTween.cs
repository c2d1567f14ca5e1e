// Stand-in for LeanTween: the static calls start tweens on a GameObject's transform, and one hidden "~LeanTween" object, kept across
// scenes, updates them all every frame with Time.deltaTime.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LeanTween : MonoBehaviour
{
	static LeanTween s_runner;
	static List<LTDescr> s_lstTweens = new List<LTDescr>();

	void Update()
	{
		// Tweens started by a completion begin on the next frame.
		int iCount = s_lstTweens.Count;
		List<LTDescr> lstEnded = new List<LTDescr>();
		for (int i = 0; i < iCount; i++)
		{
			if (!s_lstTweens[i].Update(Time.deltaTime))
			{
				lstEnded.Add(s_lstTweens[i]);
			}
		}
		s_lstTweens.RemoveAll(lstEnded.Contains);
	}

	static LTDescr Add(GameObject go, float time, Func<bool, Action<float>> start)
	{
		if (s_runner == null)
		{
			GameObject goRunner = new GameObject("~LeanTween");
			goRunner.hideFlags = HideFlags.HideAndDontSave;
			DontDestroyOnLoad(goRunner);
			s_runner = goRunner.AddComponent<LeanTween>();
		}
		LTDescr tween = new LTDescr(go, time, start);
		s_lstTweens.Add(tween);
		return tween;
	}

	static Vector3 Lerp(Vector3 from, Vector3 to, float r)
	{
		return from + (to - from) * r;
	}

	static float Lerp(float from, float to, float r)
	{
		return from + (to - from) * r;
	}

	// A path is groups of four points (start, control, control, end); each group is a cubic Bezier curve given an equal share of the time.
	static Vector3 PathPoint(Vector3[] path, float r)
	{
		int iCurves = path.Length / 4;
		// LeanTween's own bezier path divides the time by each curve's length and moves at an even
		// speed along a curve. Here every curve gets the same time, and the speed follows the raw
		// curve parameter.
		int i = Mathf.Min((int)(r * iCurves), iCurves - 1);
		float t = r * iCurves - i;
		float u = 1 - t;
		return path[i * 4] * (u * u * u) + path[i * 4 + 2] * (3 * u * u * t) + path[i * 4 + 1] * (3 * u * t * t) + path[i * 4 + 3] * (t * t * t);
	}

	static LTDescr Vector(GameObject go, float time, Func<Vector3> get, Action<Vector3> set, Vector3 to)
	{
		return Add(go, time, bAdd =>
		{
			Vector3 from = get();
			Vector3 end = bAdd ? from + to : to;
			return r => set(Lerp(from, end, r));
		});
	}

	static LTDescr Axis(GameObject go, float time, Func<float> get, Action<float> set, float to)
	{
		return Add(go, time, bAdd =>
		{
			float from = get();
			float end = bAdd ? from + to : to;
			return r => set(Lerp(from, end, r));
		});
	}

	public static LTDescr move(GameObject go, Vector3 to, float time)
	{
		Transform t = go.transform;
		return Vector(go, time, () => t.position, v => t.position = v, to);
	}

	public static LTDescr move(GameObject go, Vector3[] path, float time)
	{
		Transform t = go.transform;
		return Add(go, time, bAdd => r => t.position = PathPoint(path, r));
	}

	public static LTDescr moveLocal(GameObject go, Vector3 to, float time)
	{
		Transform t = go.transform;
		return Vector(go, time, () => t.localPosition, v => t.localPosition = v, to);
	}

	public static LTDescr moveLocal(GameObject go, Vector3[] path, float time)
	{
		Transform t = go.transform;
		return Add(go, time, bAdd => r => t.localPosition = PathPoint(path, r));
	}

	public static LTDescr moveX(GameObject go, float to, float time)
	{
		Transform t = go.transform;
		return Axis(go, time, () => t.position.x, x => t.position = new Vector3(x, t.position.y, t.position.z), to);
	}

	public static LTDescr moveY(GameObject go, float to, float time)
	{
		Transform t = go.transform;
		return Axis(go, time, () => t.position.y, y => t.position = new Vector3(t.position.x, y, t.position.z), to);
	}

	public static LTDescr moveLocalX(GameObject go, float to, float time)
	{
		Transform t = go.transform;
		return Axis(go, time, () => t.localPosition.x, x => t.localPosition = new Vector3(x, t.localPosition.y, t.localPosition.z), to);
	}

	public static LTDescr moveLocalY(GameObject go, float to, float time)
	{
		Transform t = go.transform;
		return Axis(go, time, () => t.localPosition.y, y => t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z), to);
	}

	public static LTDescr scale(GameObject go, Vector3 to, float time)
	{
		Transform t = go.transform;
		return Vector(go, time, () => t.localScale, v => t.localScale = v, to);
	}

	public static LTDescr scaleX(GameObject go, float to, float time)
	{
		Transform t = go.transform;
		return Axis(go, time, () => t.localScale.x, x => t.localScale = new Vector3(x, t.localScale.y, t.localScale.z), to);
	}

	public static LTDescr rotate(GameObject go, Vector3 to, float time)
	{
		Transform t = go.transform;
		return Vector(go, time, () => t.eulerAngles, v => t.eulerAngles = v, to);
	}

	public static LTDescr rotateY(GameObject go, float to, float time)
	{
		Transform t = go.transform;
		return Axis(go, time, () => t.eulerAngles.y, y => t.eulerAngles = new Vector3(t.eulerAngles.x, y, t.eulerAngles.z), to);
	}

	public static LTDescr rotateZ(GameObject go, float to, float time)
	{
		Transform t = go.transform;
		return Axis(go, time, () => t.eulerAngles.z, z => t.eulerAngles = new Vector3(t.eulerAngles.x, t.eulerAngles.y, z), to);
	}

	public static LTDescr rotateAround(GameObject go, Vector3 axis, float add, float time)
	{
		Transform t = go.transform;
		return Add(go, time, bAdd =>
		{
			Quaternion from = t.rotation;
			return r => t.rotation = Quaternion.AngleAxis(add * r, axis) * from;
		});
	}

	public static LTDescr rotateAroundLocal(GameObject go, Vector3 axis, float add, float time)
	{
		Transform t = go.transform;
		return Add(go, time, bAdd =>
		{
			Quaternion from = t.localRotation;
			return r => t.localRotation = from * Quaternion.AngleAxis(add * r, axis);
		});
	}
}
