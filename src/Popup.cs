/*
 * Shows a titled message box, at a fixed upper-right spot or over this object in world space; its
 * button either loads a named scene or hides the popup, then activates any chained next popup.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Popup : MonoBehaviour
{
    public string Title = "Tutorial";
    public string Content = "Welcomme";
    public string ButtonText = "Close";
    public bool GoToNextLevel = false;
    public string NextLevelName = string.Empty;
    public bool WorldPosition = false;
    public Popup NextPopup;
    private Camera Cam;

    // Start is called before the first frame update
    void Start () {
        Cam = FindObjectOfType<Camera>();
    }

    // Update is called once per frame
    void Update () {
        
    }

    void OnGUI() {
        // Takes its skin from EquationEval.Instance, so that object has to be set up before the
        // first draw.
        GUI.skin = EquationEval.Instance.MySkin;
        GUIStyle TextStyle = GUI.skin.GetStyle("Label");
        TextStyle.alignment = TextAnchor.MiddleCenter;
        TextStyle.normal.textColor = Color.white;
        Rect rect = new Rect(Screen.width * 1 - 400, Screen.height * 0.25f - 50, 400, 200);//x, y, width, hight
        if(WorldPosition) {
            // Cam is set in Start; WorldToScreenPoint y counts up from the bottom, hence the flip.
            var screenPos = Cam.WorldToScreenPoint(transform.position);
            rect.center = new Vector2(screenPos.x, Screen.height - screenPos.y);
        }
        GUI.Box(rect, Title);
        GUI.Label(rect, Content);
        if(GUI.Button(new Rect(rect.center.x - 100, rect.yMax - 40, 200, 40), ButtonText)) {
            if(GoToNextLevel) {
                SceneManager.LoadScene(NextLevelName);
            } else {

                gameObject.SetActive(false);
            }
            if(NextPopup)
                NextPopup.gameObject.SetActive(true);
        }
    }
}
