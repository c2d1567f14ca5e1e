using UnityEngine;

/// <summary>
/// 주인공이 현재 가는 중인 목적지를 나타내는 포인터 관리 용도
/// </summary>
public class CHeroPointer : MonoBehaviour
{
    /// <summary>
    /// Activates the pointer in case it was hidden on arrival.
    /// </summary>
    public void MoveTo(Vector3 posNew)
    {
        gameObject.SetActive(true);

        transform.localPosition = posNew;
    }
}
