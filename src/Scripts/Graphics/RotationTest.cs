using UnityEngine;

public class RotationTest : MonoBehaviour
{
	
	// Update is called once per frame
	void Update ()
	{
		// Turns 25 degrees per second about the local Y axis, independent of frame rate.
		transform.Rotate (Vector3.up * Time.deltaTime * 25); 
	}
}
