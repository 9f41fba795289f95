/*
 * Draws the main menu each GUI pass, centered on this object's screen position, with buttons to
 * start, pick and launch a numbered level, open the sandbox, or quit.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
    public GUISkin MySkin;
    private int LevelNumber = 10;
    private int LevelToLaunch = 1;
    private Camera Cam;

    // Start is called before the first frame update
    void Start () {
        Cam = FindObjectOfType<Camera>();
    }

    // Update is called once per frame
    void Update () {
        
    }
    void OnGUI() {
        GUI.skin = MySkin;
        GUIStyle TextStyle = GUI.skin.GetStyle("Label");
        TextStyle.alignment = TextAnchor.MiddleCenter;
        TextStyle.normal.textColor = Color.white;
        // Only the size matters here; the position is replaced two lines below by centering on
        // this object.
        Rect rect = new Rect(Screen.width * 1 - 400, Screen.height * 0.25f - 50, 400, 200);//x, y, width, hight
        var screenPos = Cam.WorldToScreenPoint(transform.position);
        // Screen point y grows upward while GUI y grows downward, so it is flipped.
        rect.center = new Vector2(screenPos.x, Screen.height - screenPos.y);
        Rect buttonRect = new Rect(rect.center.x-100, rect.yMin + 25, 200, 40);
        GUI.Box(rect, string.Empty);
        if(GUI.Button(buttonRect, "Start game")) {
            SceneManager.LoadScene("Level_01");
        }
        buttonRect.y += 40;

        // The arrow buttons sit 130 pixels left and right of the launch button's center and wrap
        // the level within 1 to LevelNumber, so pressing < at 1 gives 10.
        if(GUI.Button(new Rect(buttonRect.center.x - 130 - 30, buttonRect.y, 60, 40), "<")) {
            LevelToLaunch--;
            if(LevelToLaunch < 1) {
                LevelToLaunch += LevelNumber;
            }
        }
        if(GUI.Button(new Rect(buttonRect.center.x + 130 - 30, buttonRect.y, 60, 40), ">")) {
            LevelToLaunch++;
            if(LevelToLaunch > LevelNumber) {
                LevelToLaunch -= LevelNumber;
            }
        }
        if(GUI.Button(buttonRect, "Launch Level " + LevelToLaunch)) {
            string levelString = LevelToLaunch.ToString();
            // Pads to two digits, so level 3 loads Level_03.
            if(levelString.Length < 2)
                levelString = "0" + levelString;
            SceneManager.LoadScene("Level_" + levelString);
        }
        buttonRect.y += 40;

        if(GUI.Button(buttonRect, "Sandbox Level")) {
            SceneManager.LoadScene("Level_Sandbox");
        }
        buttonRect.y += 40;

        if(GUI.Button(buttonRect, "Quit")) {
            Application.Quit();
        }
        buttonRect.y += 40;
    }
}
