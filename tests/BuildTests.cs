/*
 * Checks two components without a scene: a GridPlacer laying out its active children and counting
 * rows after one engine frame, and a Draggable whose Drag calls add up on its position.
 */
using UnityEngine;
using Xunit;

public class BuildTests
{
    [Fact]
    public void GridPlacerPlacesActiveChildrenInColumnsAndCountsRows()
    {
        GridPlacer grid = new GameObject("Grid").AddComponent<GridPlacer>();
        grid.transform.position = new Vector3(1, 1, 0);
        grid.Offset = new Vector3(2, 1, 0);
        Transform[] children = new Transform[4];
        for (int i = 0; i < children.Length; ++i)
        {
            children[i] = new GameObject("Child" + i).transform;
            children[i].SetParent(grid.transform);
        }
        children[1].gameObject.SetActive(false);

        // The layout is asserted only after one frame has run, since the grid places its children
        // during that frame.
        Engine.RunFrame(0.02f);

        // With the grid at (1, 1) and an offset of (2, 1), the active children 0, 2 and 3 fill
        // rows of two: child 0 at the grid position, child 2 one offset.x to the right, child 3
        // one offset.y lower; inactive child 1 takes no slot, and MaxRow counts the two rows used.
        Assert.Equal(new Vector3(1, 1, 0), children[0].position);
        Assert.Equal(new Vector3(3, 1, 0), children[2].position);
        Assert.Equal(new Vector3(1, 0, 0), children[3].position);
        Assert.Equal(2, grid.MaxRow);
        Object.Destroy(grid.gameObject);
    }

    [Fact]
    public void DragAddsUpItsOffsets()
    {
        Draggable block = new GameObject("Block").AddComponent<Draggable>();
        block.Drag(new Vector3(1, 2, 0));
        block.Drag(new Vector3(1, 2, 0));
        Assert.Equal(new Vector3(2, 4, 0), block.transform.position);
        Object.Destroy(block.gameObject);
    }
}
