/*
 * Base for screens; Awake calls the overridable init once per object.
 */
using UnityEngine;

public class UIScreen : MonoBehaviour
{
	void Awake() 
	{
		init();
	}

	public virtual void init() {}
}
