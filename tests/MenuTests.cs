/*
 * Opens menu, level and preview scenes, clicks GUI controls by their text through Game.Run, and
 * checks which controls GUI.Controls holds and the scene change, quit or curve lines that clicks
 * and previews print.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class MenuTests
{
    /// <summary>
    /// True when any drawn control has exactly this text.
    /// </summary>
    static bool Drawn(string text) => GUI.Controls.Any(control => control.Text == text);

    [Fact]
    public void TheMainMenuChoosesWrapsAndLaunchesLevels()
    {
        Game.Open("MainMenu");
        // From level 1, < wraps to level 10; < > > goes 10, 1, 2, so > wraps the other way too.
        // Levels below 10 print with a leading zero, as in Level_02.
        Game.Run("click <");
        Assert.True(Drawn("Launch Level 10"));
        Assert.Contains("scene Level_10", Game.Run("click Launch Level 10"));

        Game.Open("MainMenu");
        Game.Run("click <", "click >", "click >");
        Assert.True(Drawn("Launch Level 2"));
        Assert.Contains("scene Level_02", Game.Run("click Launch Level 2"));

        foreach (var (button, printed) in new[] { ("Start game", "scene Level_01"), ("Sandbox Level", "scene Level_Sandbox"), ("Quit", "quit") })
        {
            Game.Open("MainMenu");
            Assert.Contains(printed, Game.Run("click " + button));
        }
    }

    [Fact]
    public void TheEndingMenuLeadsToTheSandboxOrQuits()
    {
        foreach (var (button, printed) in new[] { ("Sandbox Level", "scene Level_Sandbox"), ("Quit", "quit") })
        {
            Game.Open("Ending");
            Assert.Contains(printed, Game.Run("click " + button));
        }
    }

    [Fact]
    public void PopupsLeadOnAndTheVictoryPopupSitsOnTheGoal()
    {
        Game.Open("Level_10");
        Game.Run("click Next");
        // Next hides the Tutorial object and shows the goal hint; Close leaves no Box control
        // drawn.
        Assert.False(GameObject.Find("Tutorial"));
        Assert.True(Drawn("Gather every flower, then reach the goal"));
        Game.Run("click Close");
        Assert.DoesNotContain(GUI.Controls, control => control.Kind == "Box");

        EquationEval.Instance.VictoryPopup.gameObject.SetActive(true);
        Game.Run("wait 0.02");
        // The victory box is centred on the goal at (8, 4): its x matches the camera's screen
        // point, and its y is Screen.height minus that point's y, since GUI y grows downward.
        Rect box = GUI.Controls.Single(control => control.Text == "Victory").Rect;
        Vector3 goal = Object.FindObjectOfType<Camera>().WorldToScreenPoint(new Vector3(8, 4, 0));
        Assert.Equal(goal.x, box.center.x, 3);
        Assert.Equal(Screen.height - goal.y, box.center.y, 3);
        // Next level from Level_10 opens the Ending scene.
        Assert.Contains("scene Ending", Game.Run("click Next level"));

        Game.Open("Level_03");
        Assert.Contains("scene MainMenu", Game.Run("click Quit"));
    }

    [Fact]
    public void ThePreviewDrawsTheCurveOfItsEquations()
    {
        // The preview samples 1000 points; the ones printed at t 0, 2.5, 5 and 7.5 lie at x 0, 15,
        // 30 and 45, six per unit of t, with y fixed at 2. A text that does not parse gives no
        // points, and afterwards no CurvePreviz object is found.
        Assert.Equal("curve 1000 points; t = 0 at (0.00, 2.00, 0.00); t = 2.5 at (15.00, 2.00, 0.00); t = 5 at (30.00, 2.00, 0.00); t = 7.5 at (45.00, 2.00, 0.00)",
            Game.Run("preview t*d b").Trim());
        Assert.Equal("curve 0 points", Game.Run("preview (t 1").Trim());
        Assert.False(GameObject.Find("CurvePreviz"));
    }
}
