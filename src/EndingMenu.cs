/*
 * Draws an immediate-mode GUI box at this object's screen position. Its buttons load the
 * Level_Sandbox scene or quit the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class EndingMenu : MonoBehaviour
{
    public GUISkin MySkin;
    Camera Cam;

    void Start ()
    {
        Cam = Object.FindObjectOfType<Camera>();
    }

    void Update ()
    {
		
	}

    void OnGUI()
    {
        GUI.skin = MySkin;
        GUIStyle st = GUI.skin.GetStyle("Label");
        st.alignment = TextAnchor.MiddleCenter;
        st.normal.textColor = Color.white;

        Rect rect = new Rect(Screen.width * 1f - 400, Screen.height * 0.25f - 50, 400, 100);
        Vector3 screenPos = Cam.WorldToScreenPoint(this.transform.position);
        // GUI y grows downward while WorldToScreenPoint y grows upward, hence the flip. Only the
        // 400x100 size of the first rectangle survives the recentring.
        rect.center = new Vector2(screenPos.x, Screen.height - screenPos.y);
        GUI.Box(rect, string.Empty);

        Rect rectButton = new Rect(rect.center.x - 100, rect.yMin + 15, 200, 40);
        if (GUI.Button(rectButton, "Sandbox Level"))
        {
            SceneManager.LoadScene("Level_Sandbox");
        }
        rectButton.y += 40;

        if (GUI.Button(rectButton, "Quit"))
        {
            Application.Quit();
        }
        rectButton.y += 40;
    }
}
