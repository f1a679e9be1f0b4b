/*
 * Destroys its game object once the frame time accumulated in Update reaches DestroyTimer, which
 * starts at zero unless set.
 */
using UnityEngine;

public class AutoDestroyer : MonoBehaviour {

    private float dTimeAcc;
    public float DestroyTimer { get; set; }

	void Start () {
	
	}

	void Update () {
	    dTimeAcc += Time.deltaTime;
        if (dTimeAcc >= DestroyTimer)
            Destroy(this.gameObject);
	}
}
