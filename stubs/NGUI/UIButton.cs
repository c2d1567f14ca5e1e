// Stand-in for NGUI's UIButton. The host sends OnClick to the object itself.
using UnityEngine;

public class UIButton : MonoBehaviour
{
}
