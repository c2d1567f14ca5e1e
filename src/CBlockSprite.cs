/*
 * Marker component with no members, state or behaviour of its own.
 */
using UnityEngine;

public class CBlockSprite : MonoBehaviour
{

}
