using UnityEngine;

public class LaserTextureMover : MonoBehaviour {

	// Use this for initialization
	public Renderer rend;
    void Awake () {
        rend = this.GetComponent<Renderer>();
	}

	// Update is called once per frame
	void Update () {
        // The offset advances 0.5 per second on both axes: after 4 s it is (2, 2).
        float xScroll = (Time.time) / 2;
        float yScroll = (Time.time) / 2;
        rend.material.mainTextureOffset = new Vector2(xScroll, yScroll);
	}
}
