/*
 * Lays out this object's active children in a grid once at start, left to right then downward, and
 * records the row count.
 */
using UnityEngine;

public class GridPlacer : MonoBehaviour
{
    public int MaxRow;
    public int CollumnNumber = 2;
    public Vector3 Offset = new Vector3(0.3f, 0.3f, 0);

    // Start is called before the first frame update
    void Start () {
        int parsed = 0;
        for (int i = 0; i < transform.childCount; i++) {
            var child = transform.GetChild(i);
            if (child && child.gameObject.activeInHierarchy) {
                // Only active children advance parsed, so inactive ones leave no gap; with 2
                // columns, parsed 4 gives column 0, row 2.
                int column = parsed % CollumnNumber;
                int row = Mathf.FloorToInt(parsed / CollumnNumber);
                child.position = transform.position + Vector3.right * column * Offset.x - Vector3.up * row * Offset.y;
                parsed++;
                MaxRow = Mathf.Max(MaxRow, row + 1);
            }
        }
    }

    // Update is called once per frame
    void Update () {
        
    }
}
