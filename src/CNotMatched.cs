/*
 * Destroys its object one second after each enable, and logs the enable.
 */
using UnityEngine;

public class CNotMatched : MonoBehaviour {

	void Start () 
	{	
	}
	
    void OnEnable()
	{
        Debug.Log("CNotMatched : OnEnable");
        Destroy(gameObject, 1.0f);
	}
}
