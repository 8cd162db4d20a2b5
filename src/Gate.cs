/*
 * GateData holds a gate's configured graphic, starting pose, scale and spin; Gate turns its object
 * about Z every frame.
 */
using UnityEngine;

public class GateData {
    public string graphic;
    public Vector2 initPosition;
    public float initAngle;
    public float angleSpeed;
    public float scale;
}

public class Gate : MonoBehaviour {

    public GateData data;
    public float angle=0;

    private void Update()
    {
        // angleSpeed is added once per frame, not scaled by time, so the turn rate follows the
        // frame rate.
        angle += data.angleSpeed;
        transform.rotation = Quaternion.Euler(0, 0, angle);
    }

    public void DestroyGameObject(){      
        Destroy(gameObject);
    }
}
