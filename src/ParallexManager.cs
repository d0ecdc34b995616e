/*
 * Gives child ParallexObjects a tilt-driven parallax. Start records each child's resting local
 * position, and Update moves it away from that rest by its own xOffset/yOffset times a shared
 * factor. That factor accumulates accelerometer input and is clamped to [-1, 1], so a held tilt
 * drifts each object to its full offset.
 */
using UnityEngine;

public class ParallexManager : MonoBehaviour
{
    public struct ObjectData
    {
        public ParallexObject obj;
        public float x;
        public float y;
    }

    ObjectData[] objs_;
    float deltaX_ = 0.0f, deltaY_ = 0.0f;

	void Start()
	{
        ParallexObject[] objects = GetComponentsInChildren<ParallexObject>();
        objs_ = new ObjectData[objects.Length];
        
        for (int i=0; i<objects.Length; ++i)
        {
            ObjectData data = new ObjectData();
            data.obj = objects[i];
            data.x = objects[i].transform.localPosition.x;
            data.y = objects[i].transform.localPosition.y;

            objs_[i] = data;
        }
	}

    void Update()
    {
        deltaX_ += Input.acceleration.x * Time.deltaTime * 1.25f;
        deltaY_ += Input.acceleration.y * Time.deltaTime * 1.25f;

        deltaX_ = Mathf.Clamp(deltaX_, -1.0f, 1.0f);
        deltaY_ = Mathf.Clamp(deltaY_, -1.0f, 1.0f);
        
        foreach (ObjectData data in objs_)
        {
            Vector2 pos;
            pos.x = data.x + data.obj.xOffset * deltaX_;
            pos.y = data.y + data.obj.yOffset * deltaY_;
            // Assigning a Vector2 sets local z to 0.
            data.obj.transform.localPosition = pos;
        }
    }
}
