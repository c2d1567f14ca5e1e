// Stand-in for NGUI's UIInput: a text field that keeps its value.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public string value = "";
}
