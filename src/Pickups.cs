/*
 * Picked items rise ever faster, speed growing by 3 per second; unpicked ones reset speed. Awake
 * saves the start position.
 */
using UnityEngine;

public class Pickups : MonoBehaviour
{
    public Vector3 InitialPosition;
    public bool IsPicked;
    private float Speed;

    void Awake () {
        InitialPosition = transform.position;
    }

    // Update is called once per frame
    void Update () {
        if(IsPicked) {
            Speed += 3 * Time.deltaTime;
            transform.position += Vector3.up * Speed * Time.deltaTime;
        } else {
            Speed = 0;
        }
    }
}
