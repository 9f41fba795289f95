using UnityEngine;

/// <summary>
/// Carries no logic of its own; attaching it is its only effect.
/// </summary>
public class Obstacle : MonoBehaviour {
    // Start is called before the first frame update
    void Start() {
        
    }

    // Update is called once per frame
    void Update() {
        
    }
}
