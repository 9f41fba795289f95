/*
 * Runs the level: the two UIFunction blocks become parsed expressions, their parametric curve is
 * drawn, and the bee flies along it over time. Each frame it rebuilds the expressions when
 * NeedUpdateExpressions is set, resamples the curve and advances GlobalTime. The bee then moves,
 * stopping at obstacle hits and counting pickups, until it reaches the goal. ResetTime restarts
 * the run and puts the pickups back; DragSystem calls it through the static Instance after
 * equation edits. Victory appears only when the goal is reached with every pickup collected.
 */
using System.Collections.Generic;
using UnityEngine;
using TELVOZO.ExpressionParser;
using UnityEngine.SceneManagement;

public class EquationEval : MonoBehaviour
{
	/// <summary>
	/// Set in Awake so other components can reach it from Start or Update; only the last instance
	/// to wake is kept.
	/// </summary>
	public static EquationEval Instance;

	public Transform Bee;

    public UIFunction FunctionY;
    public UIFunction FunctionX;
    public GUISkin MySkin;
    public Popup VictoryPopup;

    /// <summary>
    /// Incremented before use, so the first pickup plays clip 1 rather than clip 0.
    /// </summary>
    int LastPickupSoundIndex = 0;
    public List<AudioClip> PickupSound;
    public AudioClip Victoire;
    public AudioClip WrongVictoire;
    public AudioClip Crash;
    
    public bool NeedUpdateExpressions = true;

    public ExpressionParser Parser = new ExpressionParser ();
    private Expression ExpressionX;
    private Expression ExpressionY;
    private float TotalDuration = 10;
    private float Speed = 1;
    private Vector2 Scale = new Vector2 (2, 2);
    private LineRenderer Line;
    /// <summary>
    /// Filled once in Start with every Pickups object in the scene; its count is the flower target.
    /// </summary>
    private List<Pickups> Pickups = new List<Pickups>();

	private AudioSource Audio;

	/// <summary>
	/// Curve time t at which the bee currently sits, counted from the last reset.
	/// </summary>
	private float GlobalTime = 0;
    private bool FoundObstacle = false;
    private bool FoundGoal = false;
    LayerMask CollisionLayer;
    LayerMask PickupLayer;
    LayerMask GoalLayer;
    int FlowersFound = 0;

    Vector3 BasePosition;

    /// <summary>
    /// Values substituted for a, b, c and d in each expression.
    /// </summary>
    public float Value_A = 1;
    public float Value_B = 1;
    public float Value_C = 1;
    public float Value_D = 1;
    public TextMesh ErrorTextX;
    public TextMesh ErrorTextY;

    /// <summary>
    /// The button layout runs once, on the first Update, after which this flag is cleared.
    /// </summary>
    private bool NeedMoveButtonGrid = true;

    public TextMesh FlowerText;

    void Awake ()
	{
		Instance = this;
	}

	void Start () {
		Line = GetComponent <LineRenderer>();
		Audio = GetComponent <AudioSource>();
        BasePosition = transform.position;
        // Bit masks for the Physics2D queries, built from the layers with these names.
        CollisionLayer = 1 << LayerMask.NameToLayer("Obstacles");
        PickupLayer = 1 << LayerMask.NameToLayer("Pickups");
        GoalLayer = 1 << LayerMask.NameToLayer("Goal");
        Pickups.Clear();
        Pickups[] tmp = FindObjectsOfType<Pickups>();
        for (int i = 0; i < tmp.Length; ++i)
        {
            Pickups.Add(tmp[i]);
        }
        // ResetTime needs BasePosition and the Pickups list, so it runs last.
        ResetTime();
    }

    /// <summary>
    /// Hides the error label and parses the string with the shared parser. On a parse exception it
    /// sets HasError and shows the label; Func then stays null, and ComputeEquation skips null
    /// expressions.
    /// </summary>
    Expression MakeExpression (string ExpString, TextMesh ErrorMesg, ref bool HasError)
    {
        ErrorMesg.gameObject.SetActive(false);
        Expression Func = null;
        try
        {
            Func = Instance.Parser.EvaluateExpression(ExpString);
        }
        catch
        {
			HasError = true;
        }
        // HasError is never cleared here, so a caller passing true also gets the message.
        if (HasError)
        {
            ErrorMesg.text = "This equation has an error";
            ErrorMesg.gameObject.SetActive(true);
        }
        return Func;
    }

    /// <summary>
    /// Binds t and a–d into the expression's parameters and evaluates it. Exceptions, infinities
    /// and NaN all return 0 with HasError set, so for 1/t the sample at t = 0 lands at 0.
    /// </summary>
    float ComputeFunction(UIFunction Func, Expression Expression, float t, ref bool HasError)
    {
        float f = 0f;
        try
        {
            foreach (var p in Expression.Parameters)
            {
                if (p.Key == "t") Expression.Parameters[p.Key].Value = t;
                if (p.Key == "a") Expression.Parameters[p.Key].Value = Value_A;
                if (p.Key == "b") Expression.Parameters[p.Key].Value = Value_B;
                if (p.Key == "c") Expression.Parameters[p.Key].Value = Value_C;
                if (p.Key == "d") Expression.Parameters[p.Key].Value = Value_D;
            }
            f = (float)Expression.Value;
        }
		catch
        {
            HasError = true;
        }
		if (float.IsInfinity(f))
		{
			f = 0;
			HasError = true;
		}
		if (float.IsNaN(f))
		{
			f = 0;
			HasError = true;
		}
        return f;
    }
	
	Vector2 ComputeEquation (float t)
	{
		// The default is (t, t), so an inactive or unparsed axis follows t. With only Y active and
		// Y giving 5 at t = 3, the result is (3, 5).
		Vector2 result = Vector2.one * t;
        if (FunctionY && FunctionY.gameObject.activeInHierarchy && ExpressionY != null)
        {
            bool error = false;
            result.y = ComputeFunction(FunctionY, ExpressionY, t, ref error);
        }
        if (FunctionX && FunctionX.gameObject.activeInHierarchy && ExpressionX != null)
        {
            bool error = false;
            result.x = ComputeFunction(FunctionX, ExpressionX, t, ref error);
        }
        return result;
	}

	Vector3 GetEquationPosition (float t)
	{
		Vector2 result = ComputeEquation(t);
        // Curve units are doubled on each axis to get world units.
        return new Vector3(result.x * Scale.x, result.y * Scale.y, 0);
	}
	
	/// <summary>
	/// Samples 1000 points over 0 to TotalDuration, like CurvePreviz, but offset from BasePosition
	/// and using the live a–d values.
	/// </summary>
	void RecomputeCurve ()
	{
		int Steps = 1000;
		float Step = TotalDuration / Steps;
		Line.positionCount = Steps;
		for (int i = 0; i < Steps; ++i)
		{
			float t = i * Step;
			
            Vector3 p_curr = GetEquationPosition(t) + BasePosition;

			Line.SetPosition (i, p_curr);
		}
	}

    public void ResetTime()
    {
        GlobalTime = 0;
        FoundObstacle = false;
        FoundGoal = false;
        FlowersFound = 0;
        // The bee sits 0.1 toward negative z, the same offset used while it flies.
        Vector3 Origin = BasePosition - Vector3.forward * 0.1f;
        Bee.position = Origin;
        for (int i = 0; i < Pickups.Count; ++i)
        {
            Pickups p = Pickups[i];
            p.transform.position = p.InitialPosition;
            p.IsPicked = false;
        }
    }

    public void UpdateCamera()
    {
        if (FunctionY && FunctionY.gameObject.activeInHierarchy) FunctionY.UpdateRootPosition();
        if (FunctionX && FunctionX.gameObject.activeInHierarchy) FunctionX.UpdateRootPosition();
    }

	void Update ()
	{
        if (NeedMoveButtonGrid)
        {
            // All four objects must exist by these names. ButtonTime takes Grid1's old spot, and
            // each grid then sits below the previous one by MaxRow times Offset.y. For example,
            // MaxRow 3 with Offset.y 1 puts Grid2 three units under Grid1.
            GridPlacer Grid1 = GameObject.Find("Grid1").GetComponent <GridPlacer>();
            GridPlacer Grid2 = GameObject.Find("Grid2").GetComponent <GridPlacer>();
            GridPlacer Grid3 = GameObject.Find("Grid3").GetComponent <GridPlacer>();
            GameObject Button_Time = GameObject.Find("ButtonTime");
            Button_Time.transform.position = Grid1.transform.position;
            Grid1.transform.position = Grid1.transform.position - Vector3.up * 1.5f;
            Grid2.transform.position = Grid1.transform.position - Vector3.up * Grid1.MaxRow * Grid1.Offset.y;
            Grid3.transform.position = Grid2.transform.position - Vector3.up * Grid2.MaxRow * Grid2.Offset.y;
            NeedMoveButtonGrid = false;
        }
	
        // The popup is only ever activated here; ResetTime does not hide it.
        if (FoundGoal && FlowersFound == Pickups.Count && VictoryPopup)
        {
            VictoryPopup.gameObject.SetActive(true);
        }

        // The flag is not cleared in this method, so while it is true the expressions are reparsed
        // every frame.
        if (NeedUpdateExpressions)
        {
            if (FunctionY && FunctionY.gameObject.activeInHierarchy)
            {
                bool error = false;
                ExpressionY = MakeExpression(FunctionY.MakeExpression(), ErrorTextY, ref error);
            }
            if (FunctionX && FunctionX.gameObject.activeInHierarchy)
            {
                bool error = false;
                ExpressionX = MakeExpression(FunctionX.MakeExpression(), ErrorTextX, ref error);
            }
        }

        if (FunctionX && FunctionX.gameObject.activeInHierarchy && FunctionY && FunctionY.gameObject.activeInHierarchy)
        {
            // With both functions shown, Y sits at X's position, raised by X.MaxHeight minus 3.
            FunctionY.transform.position = new Vector3(FunctionX.transform.position.x, FunctionX.transform.position.y + FunctionX.MaxHeight - 3, FunctionX.transform.position.z);
        }
        
        RecomputeCurve();

        GlobalTime += Speed * Time.deltaTime;
        // The run loops: once past TotalDuration it restarts, even if the bee had already stopped.
        if (GlobalTime > TotalDuration)
        {
            ResetTime();
        }

        // Once an obstacle or the goal is found, the bee stays frozen until the next reset.
        if (!FoundObstacle && !FoundGoal)
        {
            Vector3 p_prev = Bee.position;
            Vector3 p_curr = GetEquationPosition(GlobalTime) + BasePosition - Vector3.forward * 0.1f;
            Vector2 v_prev = new Vector2(p_prev.x, p_prev.y);
            Vector2 v_curr = new Vector2(p_curr.x, p_curr.y);

            float jumpLength = (v_prev - v_curr).magnitude;

            // The segment since last frame is tested against obstacles only when it is shorter
            // than 10 world units; on a hit the bee stops at the contact point.
            if (jumpLength < 10)
            {
                RaycastHit2D rh = Physics2D.Linecast(v_prev, v_curr, CollisionLayer.value);
                if (rh)
                {
                    p_curr.x = rh.point.x;
                    p_curr.y = rh.point.y;
                    FoundObstacle = true;
                    Audio.PlayOneShot(Crash);
                }
            }
            // Goal and pickup checks use the final position, so a bee stopped by a wall is tested
            // at the contact point.
            Collider2D Goal = Physics2D.OverlapPoint(p_curr, GoalLayer.value);
            if (Goal)
            {
                FoundGoal = true;
                // The sound tells apart reaching the goal with all flowers and reaching it with
                // some missing.
                if (FlowersFound == Pickups.Count) {
					Audio.PlayOneShot(Victoire);
				} else {
					Audio.PlayOneShot(WrongVictoire);
				}

            }
            Collider2D Pickup = Physics2D.OverlapPoint(p_curr, PickupLayer.value);
            if (Pickup)
            {
                Pickups p = Pickup.gameObject.GetComponent <Pickups>();
                // IsPicked stops the same flower from counting twice while the bee stays over it.
                if (p && !p.IsPicked)
                { 
                    p.IsPicked = true;
                    FlowersFound++;
                    LastPickupSoundIndex = (LastPickupSoundIndex + 1) % PickupSound.Count;
                    Audio.PlayOneShot(PickupSound[LastPickupSoundIndex]);
                }
            }
            Bee.position = p_curr;
        }

        if (FlowerText)
        {
            // For example, "2 / 3 flowers".
            FlowerText.text = FlowersFound + " / " + Pickups.Count + " flowers";
        }
    }


    void OnGUI()
    {
        GUI.skin = MySkin;
        GUIStyle st = GUI.skin.GetStyle("Label");
        st.alignment = TextAnchor.MiddleCenter;
        st.normal.textColor = Color.white;

        // This button returns to MainMenu rather than closing the application; it sits 110 px from
        // the right edge.
        Rect rectButton = new Rect(Screen.width * 1f - 110, 10, 100, 100);
        if (GUI.Button(rectButton, "Quit"))
        {
            SceneManager.LoadScene("MainMenu");
        }
    }
}
