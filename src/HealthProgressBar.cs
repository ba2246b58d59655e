/*
 * An empty MonoBehaviour with no behaviour of its own.
 */
using UnityEngine;

public class HealthProgressBar : MonoBehaviour {

	
	void Start () {
		
	}
	
	
	void Update () {
		
	}
}
