/*
 * Moves its object by a world-space offset whenever Drag is called.
 */
using UnityEngine;

public class Draggable : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }

    public void Drag(Vector3 Offset)
    {
        transform.position += Offset;
    }
}
