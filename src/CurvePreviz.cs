/*
 * Draws a preview of a parametric curve while editing. Each frame both equation strings are parsed
 * and sampled at 1000 evenly spaced times into this object's LineRenderer. The X and Y results are
 * scaled by Scale and offset by the transform's position.
 */
using UnityEngine;
using TELVOZO.ExpressionParser;

[ExecuteInEditMode]
public class CurvePreviz : MonoBehaviour
{
	public string CurveEquationX;
	public string CurveEquationY;
	LineRenderer Line;
	Vector2 Scale = new Vector2(2, 2);
	float TotalDuration = 10;
	ExpressionParser Parser = new ExpressionParser ();

	void Start () {
		// Deactivates itself once Start runs in play mode, so the curve is drawn only while editing.
		if (Application.isPlaying)
			gameObject.SetActive(false);
	}

	void Update ()
	{
		if (!Line)
			Line = gameObject.GetComponent <LineRenderer>();

		try {
			var Func_X = Parser.EvaluateExpression (CurveEquationX);
			var Func_Y = Parser.EvaluateExpression (CurveEquationY);
			// With TotalDuration 10 and 1000 steps, t runs 0, 0.01, … 9.99, so the last sample
			// stops one step short of 10.
			int Steps = 1000;
			float Step = TotalDuration / Steps;
			Line.positionCount = Steps;
			for (int i = 0; i < Steps; ++i)
			{
				float t = i * Step;
				foreach (var p in Func_X.Parameters)
				{
					// Only t varies here; a, b, c and d get the fixed preview values 0, 1, 2 and
					// 3.
					if (p.Key == "t") Func_X.Parameters[p.Key].Value = t;
					if (p.Key == "a") Func_X.Parameters[p.Key].Value = 0;
					if (p.Key == "b") Func_X.Parameters[p.Key].Value = 1;
					if (p.Key == "c") Func_X.Parameters[p.Key].Value = 2;
					if (p.Key == "d") Func_X.Parameters[p.Key].Value = 3;
				}
				foreach (var p in Func_Y.Parameters)
				{
					if (p.Key == "t") Func_Y.Parameters[p.Key].Value = t;
					if (p.Key == "a") Func_Y.Parameters[p.Key].Value = 0;
					if (p.Key == "b") Func_Y.Parameters[p.Key].Value = 1;
					if (p.Key == "c") Func_Y.Parameters[p.Key].Value = 2;
					if (p.Key == "d") Func_Y.Parameters[p.Key].Value = 3;
				}
				Vector3 p_curr = Vector3.right * (float)Func_X.Value * Scale.x + Vector3.up * (float)Func_Y.Value * Scale.y + transform.position;
				Line.SetPosition(i, p_curr);
			}
		} catch
		{

		}
	}
}
