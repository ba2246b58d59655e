/*
 * Gives each component type one shared instance. Instance finds an existing T or creates a
 * "Controller" object holding one, and Awake destroys later duplicates.
 */
using UnityEngine;
	
public class Singleton<T> : MonoBehaviour where T : Component
{
  private static T instance;

  public static T Instance {
    get {
      if (instance == null) {
        instance = FindObjectOfType<T>();

        if (instance == null) {
          GameObject obj = new GameObject("Controller");

          instance = obj.AddComponent<T>();
        }
      }

      return instance;
    }
  }
  
  void Awake()
  {
    if (instance == null)
    {
      instance = this as T;
    }
    else if (instance != this)
    {
      Destroy(gameObject);
    }
  }
}
