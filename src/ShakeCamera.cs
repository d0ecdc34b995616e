/*
 * Shakes this object vertically around its parent after DoShake, using a sine wave whose amplitude
 * fades linearly to zero over _length seconds.
 */
using UnityEngine;

public class ShakeCamera : MonoBehaviour
{
    bool _doUpdate = false;

    public float _freqency = 50;
    public float _amplify = 1;
    public float _length = 1;

    float _elpasedTime = 0;

    void Update()
    {
        if (_doUpdate == false)
            return;

        _elpasedTime += Time.deltaTime;
        // Lerp clamps, so d reaches 0 at _length and y becomes exactly 0, which ends the shake.
        var d = Mathf.Lerp(1f, 0f, _elpasedTime * (1f / _length));

        var y = Mathf.Sin(_elpasedTime * _freqency) * (_amplify * d);

        transform.position = transform.parent.position + new Vector3(0, y, 0);

        if (y == 0f)
            _doUpdate = false;
    }

    public void DoShake()
    {
        _doUpdate = true;
        _elpasedTime = 0;
    }
}
