/*
 * Plays scenes through Game's typed commands and checks the equation blocks, the bee's flight, the
 * palette layout and camera panning, then builds block trees by hand to test expression writing
 * and hierarchy search. The scene tests go through EquationEval.Instance, whose FunctionX and
 * FunctionY blocks are read as X and Y. MakeExpression turns a block's children into the text that
 * is evaluated. Each scene test starts with Game.Open, which releases both mouse buttons and
 * control before loading.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class LevelTests
{
    /// <summary>
    /// Read on each use, so they follow the EquationEval instance of the scene opened last.
    /// </summary>
    static UIFunction X => EquationEval.Instance.FunctionX;
    static UIFunction Y => EquationEval.Instance.FunctionY;

    [Fact]
    public void BlocksAreDraggedCopiedMovedAndDeleted()
    {
        Game.Open("Level_Sandbox");
        Game.Run("move 14.3 6.5");
        // Hovering the palette block at (14.3, 6.5) puts the Hover marker at (14.35, 6.5);
        // pressing and moving to (-14, -4) shows a LineRenderer and puts the Slot marker at
        // (-13.85, -4), where the release drops the 2 into X.
        Game.At(14.35f, 6.5f, GameObject.Find("Hover").transform.position);
        Game.Run("press", "move -14 -4");
        Assert.True(GameObject.Find("LineRenderer"));
        Game.At(-13.85f, -4, GameObject.Find("Slot").transform.position);
        Game.Run("release", "wait 0.1");
        Assert.Equal("(2)", X.MakeExpression());

        // Dragging X's block down to Y's row moves it, so the empty X writes as (0).
        Game.Drag(-13.8f, -4.4f, -13.5f, -7.4f);
        Assert.Equal("(0)", X.MakeExpression());
        Assert.Equal("(2)", Y.MakeExpression());

        // With control held the same drag back copies instead of moving, so both rows hold 2.
        Game.Run("ctrl on");
        Game.Drag(-13.7f, -7.4f, -13.5f, -4);
        Game.Run("ctrl off");
        Assert.Equal("(2)", X.MakeExpression());
        Assert.Equal("(2)", Y.MakeExpression());

        Game.Drag(-13.7f, -4.4f, 12.3f, -8);
        Assert.Equal("(0)", X.MakeExpression());
        // The block dropped at (12.3, -8) leaves X; a right click on Y's block deletes it, and no
        // cloned value block stays in the scene.
        Game.Run("move -13.7 -7.4", "rclick");
        Assert.Equal("(0)", Y.MakeExpression());
        Assert.DoesNotContain(Object.FindObjectsOfType<UIValue>(), block => block.name == "ValueTemplate(Clone)");
    }

    [Fact]
    public void WithYEqualTwoTheBeeGathersBothFlowersAndReachesTheGoal()
    {
        Game.Open("Level_01");
        Game.Drag(14.3f, 6.5f, -14, -4);
        // With Y = 2 the bee picks up both flowers and then wins within 9.3 seconds, and both
        // flowers end above y 4.5.
        string sounds = Game.Run("wait 9.3");
        Assert.Equal("sound PickupSound2\nsound PickupSound1\nsound Victoire\n", sounds.Replace(Environment.NewLine, "\n"));
        Assert.Equal("2 / 2 flowers", EquationEval.Instance.FlowerText.text);
        Assert.All(Object.FindObjectsOfType<Pickups>(), flower => Assert.True(flower.transform.position.y > 4.5f));
        Assert.True(EquationEval.Instance.VictoryPopup.gameObject.activeSelf);
    }

    [Fact]
    public void AnEmptyYCrashesIntoTheWallAndTheRunRestartsAfterTenSecondsAndEachEdit()
    {
        Game.Open("Level_01");
        Transform bee = EquationEval.Instance.Bee;
        // With Y empty the bee crashes within 7 seconds at (-0.5, 0); at 10.1 seconds the run has
        // restarted with the bee left of x -9.5, and the edit at about 12 seconds puts it back
        // there again.
        Assert.Equal("sound Crash\n", Game.Run("wait 7").Replace(Environment.NewLine, "\n"));
        Game.At(-0.5f, 0, bee.position);
        Game.Run("wait 3.1");
        Assert.True(bee.position.x < -9.5f);
        Game.Run("wait 2");
        Game.Drag(14.3f, 6.5f, -14, -4);
        Assert.True(bee.position.x < -9.5f);
    }

    [Fact]
    public void ADivisionByZeroFliesAtZeroAndAMalformedEquationShowsAnError()
    {
        Game.Open("Level_01");
        Game.Drag(14.3f, 6.5f, -14, -4);
        // The three drags leave Y as 2/(0); the curve point at index 500 has y 0 and no error text
        // shows, so a division by zero is drawn, not reported.
        Game.Drag(14.3f, 2, -13, -4);
        Game.Drag(12.3f, -4, -12.2f, -4);
        Assert.Equal("(2/(0))", Y.MakeExpression());
        Assert.Equal(0, EquationEval.Instance.GetComponent<LineRenderer>().GetPosition(500).y);
        Assert.False(EquationEval.Instance.ErrorTextY.gameObject.activeSelf);

        // A value block titled ? at the front of Y makes the text unparsable, and after one frame
        // the error text is shown.
        UIValue unknown = Object.Instantiate(Object.FindObjectOfType<DragSystem>().ValueTemplate);
        unknown.Title = "?";
        Y.AddChild(unknown, 0);
        Game.Run("wait 0.1");
        Assert.True(EquationEval.Instance.ErrorTextY.gameObject.activeSelf);
        Assert.Equal("This equation has an error", EquationEval.Instance.ErrorTextY.text);
    }

    [Fact]
    public void ThePaletteIsStackedAndBlocksArePlacedAfterTheirTitleAndYUnderX()
    {
        Game.Open("Level_Sandbox");
        // Palette items stack down from (12, 8): 1.5 between the button and the first grid, then 3
        // between grids.
        Game.At(12, 8, GameObject.Find("ButtonTime").transform.position);
        Game.At(12, 6.5f, GameObject.Find("Grid1").transform.position);
        Game.At(12, 3.5f, GameObject.Find("Grid2").transform.position);
        Game.At(12, 0.5f, GameObject.Find("Grid3").transform.position);
        Game.At(14, -2.5f, GameObject.Find("Floor").transform.position);
        Game.At(-16, -7, Y.transform.position);

        // Dropping the third grid's block into X writes sin(0) for its empty argument; the child
        // sits at -13.85, X's MaxHeight becomes -0.4 and Y moves down from -7 to -7.4 by that same
        // 0.4.
        Game.Drag(12.3f, 0.5f, -14, -4);
        Assert.Equal("(sin(0))", X.MakeExpression());
        Game.At(-13.85f, -4.4f, X.Childs[0].transform.position);
        Assert.Equal(-0.4f, X.MaxHeight, 3);
        Game.At(-16, -7.4f, Y.transform.position);
    }

    [Fact]
    public void DraggingEmptySpacePansTheCameraInsideItsRangeAndTheSizeFollowsTheWindow()
    {
        Game.Open("Level_01");
        Camera camera = Object.FindObjectOfType<Camera>();
        // Pressing on empty space at (0, 5) and moving to (-5, 5) pans the camera against the
        // drag, to x 5; a far drag stops at (20, 10). A 1080 by 1080 window then gives
        // orthographicSize 10 / 0.5625, about 17.78.
        Game.Run("move 0 5", "press", "move -5 5");
        Game.At(5, 0, camera.transform.position);
        Game.Run("move -40 -40", "release");
        Game.At(20, 10, camera.transform.position);
        Game.Run("screen 1080 1080");
        Assert.Equal(10 / 0.5625f, camera.orthographicSize, 3);
    }

    /// <summary>
    /// Makes a block under root, applies its title through UpdateEquationType and, for a function
    /// block, gives it an empty child list and appends each child in order at indices 0, 1, 2 and
    /// so on.
    /// </summary>
    static T Block<T>(GameObject root, string title, params UIValue[] children) where T : UIValue, new()
    {
        T block = new GameObject(title).AddComponent<T>();
        block.transform.SetParent(root.transform);
        block.Title = title;
        block.UpdateEquationType();
        if (block is UIFunction function)
        {
            function.Childs = new List<UIValue>();
            foreach (UIValue child in children)
                function.AddChild(child, function.Childs.Count);
        }
        return block;
    }

    [Fact]
    public void MakeExpressionFillsGapsWithNeutralValues()
    {
        GameObject root = new GameObject("Rules");
        string Expression(string title, params string[] children) =>
            Block<UIFunction>(root, title, Array.ConvertAll(children, child => Block<UIValue>(root, child))).MakeExpression();

        // Gaps are filled by position: an empty () writes 0, a missing operand beside * or /
        // becomes 1, and a leading - gets a 0 before it, so "-", "/" writes 0-1/1. Two values side
        // by side get a * between them, Time writes as t, and Sqrt writes sqrt(...) with no extra
        // parentheses.
        Assert.Equal("(0)", Expression("()"));
        Assert.Equal("(1*3)", Expression("()", "*", "3"));
        Assert.Equal("(2*1+3)", Expression("()", "2", "*", "+", "3"));
        Assert.Equal("(2*t)", Expression("()", "2", "Time"));
        Assert.Equal("(0-1/1)", Expression("()", "-", "/"));
        Assert.Equal("sqrt(PI)", Expression("Sqrt", "PI"));
        // After retitling, UpdateEquationType makes the block count as the value 2, so it writes
        // like a block made as 2.
        UIValue retitled = Block<UIValue>(root, "*");
        retitled.Title = "2";
        retitled.UpdateEquationType();
        Assert.Equal("(2*t)", Block<UIFunction>(root, "()", retitled, Block<UIValue>(root, "Time")).MakeExpression());
        Object.Destroy(root);
    }

    [Fact]
    public void HierarchyIsSearchedAndWrittenAtEveryDepth()
    {
        GameObject root = new GameObject("Rules");
        UIValue leaf = Block<UIValue>(root, "Time");
        UIFunction inner = Block<UIFunction>(root, "Cos", leaf);
        UIFunction outer = Block<UIFunction>(root, "Sin", Block<UIValue>(root, "2"), inner);

        // IsInHierarchy finds a block two levels down but is false for the block itself and for
        // its parent; DebugHierarchy prints one line per block with one dash for each level of
        // depth.
        Assert.True(outer.IsInHierarchy(leaf));
        Assert.True(outer.IsInHierarchy(inner));
        Assert.False(outer.IsInHierarchy(outer));
        Assert.False(inner.IsInHierarchy(outer));
        Assert.Equal(new[] { "Sin", "-2", "-Cos", "--Time" }, Game.Output(() => outer.DebugHierarchy(0)).Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
        Object.Destroy(root);
    }
}
