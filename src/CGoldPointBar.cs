/*
 * Has an empty OnEnable, so enabling it does nothing.
 */
using UnityEngine;

public class CGoldPointBar : MonoBehaviour
{
    void OnEnable()
    {
    }
}
