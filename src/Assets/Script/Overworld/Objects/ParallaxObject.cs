/*
 * Shifts the object from its starting local position by ScrollMultiplicator times the camera's
 * offset from that position. For example, with 0.5 and the camera 100 units to the right, the
 * object moves 50 units right. Only x and y move.
 */
using UnityEngine;

public class ParallaxObject : MonoBehaviour
{

    public float ScrollMultiplicator = 0.5f;

    protected tk2dCamera cam;
    protected Vector3 originalPos;

    void Start()
    {
        if( GameController.Instance == null )
        {
            return;
        }

        originalPos = transform.localPosition;
        cam = GameController.Instance.Camera.gameObject.GetComponent<tk2dCamera>();
    }

    void Update()
    {
        if( cam == null )
        {
            return;
        }

        Vector3 localCamPos = cam.transform.position - originalPos;
        localCamPos.z = 0;

        transform.localPosition = originalPos + localCamPos * ScrollMultiplicator;
    }
}
