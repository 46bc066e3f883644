using UnityEngine;

/// <summary>
/// Base of the managers: Instance is the one live T of the scene.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	static T _instance;

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (T)FindObjectOfType(typeof(T));
			}
			return _instance;
		}
	}
}
