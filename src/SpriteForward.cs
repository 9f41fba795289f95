using UnityEngine;

/// <summary>
/// Only stores its Owner reference and has no behaviour of its own.
/// </summary>
public class SpriteForward : MonoBehaviour
{
    public UIValue Owner;

    // Start is called before the first frame update
    void Start () {
        
    }

    // Update is called once per frame
    void Update () {
        
    }
}
