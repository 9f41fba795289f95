/*
 * Lays out a UIValue that holds an ordered list of child UIValues and turns that subtree into text
 * for ExpressionParser. UpdatePositions recurses through the children, placing each one to the
 * right of the title and 0.4 lower, and stretches its own sprites to fit the width they return.
 * FindNearestSpot maps a pointer position to an insertion index, which AddChild uses to insert and
 * set Parent; RemoveChild clears it again. MakeExpression recurses the same way, filling in
 * missing operands and adding implicit '*' so that the output parses.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIFunction : UIValue
{
	public List<UIValue>	Childs;

	public UIFunction()
	{

	}

	protected override void	ConstructSprites()
	{
		// Sprites are made in FunctionSprites order; UpdatePositions relies on that order,
		// stretching index 1 to the extra title width and index 3 to the children's width.
		InstanciatedSprites.Clear();

		for (int i = 0; i < FunctionSprites.Count; ++i)
		{
			InstanciatedSprites.Add(MakeSprite(FunctionSprites[i]));
		}

		GameObject	TitleTextObject = GameObject.Instantiate(TextTemplate.gameObject, transform);
		TitleText = TitleTextObject.GetComponent<TextMesh>();
		TitleText.text = Title;
		TitleRenderer = TitleTextObject.GetComponent<MeshRenderer>();
	}

	public override float	UpdatePositions(float BasePosition, float BaseHeight, ref float MaxHeight)
	{
		// Depth follows height: each nesting level 0.4 lower moves z by 0.04.
		transform.position = new Vector3(BasePosition, BaseHeight, BaseHeight * 0.1f - 6.0f);
		// After recursion, MaxHeight holds the lowest BaseHeight reached anywhere in the subtree.
		MaxHeight = Mathf.Min(MaxHeight, BaseHeight);

		if (TitleText)
		{
			TitleText.text = Title;
			TitleText.transform.position = transform.position + TitlePosition;
		}

		float	TitleSize = 1.0f;
		if (TitleRenderer)
		{
			TitleSize = TitleRenderer.bounds.size.x;
		}
		float	TitleProtection = 1.1f;
		float	TitleSuppAdd = Mathf.Max(TitleSize - TitleProtection, 0.0f);
		// Example: a title 2.0 wide gives TitleSuppAdd 0.9 and an offset of 1.1 + 0.9 + 0.65 =
		// 2.65. A title 0.8 wide gives 0 and 1.75.
		float	TitleTotalOffset = TitleProtection + TitleSuppAdd + 0.65f;

		// Update childs
		InteriorSize = 0.0f;
		for (int i = 0; i < Childs.Count; ++i)
		{
			UIValue	Func = Childs[i];
			if (Func)
			{
				// Each child starts where the previous child's returned width ended. Destroyed or
				// null entries are skipped and take no space.
				InteriorSize += Func.UpdatePositions(BasePosition + TitleTotalOffset + InteriorSize, BaseHeight - 0.4f, ref MaxHeight);
			}
		}

		// Example: two children of width 1.5 sum to 3.0, so InteriorSize becomes 2.6; with no
		// children it is clamped to 0.
		InteriorSize = Mathf.Max(InteriorSize - 0.4f, 0.0f);


		float	CurrentPosition = 0.0f;
		for (int i = 0; i < InstanciatedSprites.Count; ++i)
		{
			GameObject			Obj = InstanciatedSprites[i];
			SpriteRenderer		Renderer = Obj.GetComponent<SpriteRenderer>();

			float	NewSize = Renderer.sprite.bounds.size.x;
			if (i == 1)
				NewSize = TitleSuppAdd;
			if (i == 3)
				NewSize = InteriorSize + 0.2f;

			UpdateSprite(Obj, ref CurrentPosition, NewSize);
		}

		// This width is what the parent adds to place the next sibling and what FindNearestSpot
		// accumulates.
		TotalSize = TitlePosition.x + TitleTotalOffset + InteriorSize + 0.6f;
		return TotalSize;
	}

	public bool	FindNearestSpot(Vector3 MousePos, ref Vector3 IncrustPosition, ref int ChildIndex)
	{
		// Reads TitleRenderer without a check, so ConstructSprites must have run first. The offset
		// mirrors UpdatePositions so the slots line up with the drawn children.
		float	TitleSize = TitleRenderer.bounds.size.x;
		float	TitleProtection = 1.1f;
		float	TitleSuppAdd = Mathf.Max(TitleSize - TitleProtection, 0.0f);
		float	TitleTotalOffset = TitleProtection + TitleSuppAdd + 0.65f;

		// Try to incrust in child instead
		Vector3	BasePos = transform.position + Vector3.right * TitleTotalOffset;
		Vector3	BestPosition = BasePos;
		Vector3	Dist1 = MousePos - BestPosition;
		Dist1.z = 0.0f;
		float	SmallestMag = Dist1.magnitude;
		// Slot 0 is before the first child; the slot after child i has index i + 1, counted in the
		// list even when earlier entries are null.
		ChildIndex = 0;

		float	PadAccum = 0.0f;
		for (int i = 0; i < Childs.Count; ++i)
		{
			UIValue	Func = Childs[i];
			if (Func)
			{
				PadAccum += Func.TotalSize;
				Vector3	ObjPos = BasePos + Vector3.right * PadAccum;
				Vector3	Diff = MousePos - ObjPos;
				Diff.z = 0.0f;
				// Distance ignores z, so only on-screen x and y decide the nearest slot.
				if (Diff.magnitude < SmallestMag)
				{
					ChildIndex = i + 1;
					BestPosition = ObjPos;
					SmallestMag = Diff.magnitude;
				}
			}
		}

		// Returns true only when the best slot lies within 10 units; otherwise IncrustPosition is
		// left unchanged, while ChildIndex still holds the best index.
		if (SmallestMag < 10.0f)
		{
			IncrustPosition = BestPosition;
			return true;
		}
		return false;
	}

	public void		AddChild(UIValue Func, int Index)
	{
		if (Func.Parent)
		{
			Debug.LogError("Already have a parent" + Func.name);
		}
		// The error is only logged, so a value that already has a parent is still re-parented, and
		// the old parent's list keeps it.
		Func.Parent = this;

		// Any index at or past the end appends. A negative index makes List.Insert throw
		// ArgumentOutOfRangeException.
		if (Index >= Childs.Count)
		{
			Childs.Add(Func);
		}
		else
		{
			Childs.Insert(Index, Func);
		}
	}

	public void		RemoveChild(UIValue Func)
	{
		if (!Func.Parent)
		{
			Debug.LogError("Didnt have a parent" + Func.name);
		}
		if (Func.Parent != this)
		{
			Debug.LogError("Wrong parent" + Func.name);
		}
		// Removal and clearing Parent happen even after an error was logged.
		Childs.Remove(Func);
		Func.Parent = null;
	}

	public override bool	IsInHierarchy(UIValue Func)
	{
		for (int i = 0; i < Childs.Count; ++i)
		{
			UIValue	Current = Childs[i];
			if (Current)
			{
				if (Current == Func)
				{
					return true;
				}
				if (Current.IsInHierarchy(Func))
				{
					return true;
				}
			}
		}

		return false;
	}

	public override void	DebugHierarchy(int depth)
	{
		// Recursion stops after depth 20 and sets DragSystem.HasError, which bounds the output and
		// the stack however deep or looped the children are.
		if (depth > 20)
		{
			Debug.Log(" Hierarchy too deep ");
			DragSystem.HasError = true;
			return;
		}

		string	Dep = string.Empty;
		for (int i = 0; i < depth; ++i)
		{
			Dep += "-";
		}

		Debug.Log(Dep + name);

		for (int i = 0; i < Childs.Count; ++i)
		{
			UIValue	Current = Childs[i];
			if (Current)
			{
				Current.DebugHierarchy(depth + 1);
			}
		}
	}

	public override string	MakeExpression()
	{
		string	s = "(";

		// An empty group yields "(0)", which still parses.
		if (Childs.Count == 0)
			s += "0";

		int	MaxIndex = Childs.Count - 1;
		for (int i = 0; i < Childs.Count; ++i)
		{
			UIValue	Current = Childs[i];
			if (Current)
			{
				EquationElement	Eleme = Current.Element;
				if (Eleme == EquationElement.Mul)
				{
					// A * or / with nothing, or another operation, on its left gets a left operand
					// of 1; at the end it gets a right 1. Example: children [*, -, B] give
					// "(1*1-b)".
					UIValue	Prev = (i > 0) ? Childs[i - 1] : null;
					if (!Prev || Prev.IsOperation)
					{
						s += "1";
					}
					s += "*";
					if (i == MaxIndex)
						s += "1";
				}
				else if (Eleme == EquationElement.Div)
				{
					UIValue	Prev = (i > 0) ? Childs[i - 1] : null;
					if (!Prev || Prev.IsOperation)
					{
						s += "1";
					}
					s += "/";
					if (i == MaxIndex)
						s += "1";
				}
				else if (Eleme == EquationElement.Add)
				{
					UIValue	Prev = (i > 0) ? Childs[i - 1] : null;
					if (Prev)
					{
						if (Prev.IsOperation)
						{
							// A + or - after * or / is padded with 1 and after + or - with 0, so
							// [A, *, +, B] gives "(a*1+b)".
							s += (Prev.Element == EquationElement.Div || Prev.Element == EquationElement.Mul) ? "1" : "0";
						}
					}
					else
					{
						s += "0";
					}
					s += "+";
					if (i == MaxIndex)
						s += "0";
				}
				else if (Eleme == EquationElement.Sub)
				{
					UIValue	Prev = (i > 0) ? Childs[i - 1] : null;
					if (Prev)
					{
						if (Prev.IsOperation)
						{
							s += (Prev.Element == EquationElement.Div || Prev.Element == EquationElement.Mul) ? "1" : "0";
						}
					}
					else
					{
						s += "0";
					}
					s += "-";
					if (i == MaxIndex)
						s += "0";
				}
				else
				{
					UIValue	Prev = (i > 0) ? Childs[i - 1] : null;
					// Two adjacent non-operations are multiplied: children [A, B] give "(a*b)".
					if (Prev && !Prev.IsOperation)
					{
						s += "*";
					}
					s += Current.MakeExpression();
				}
			}
		}

		s += ")";

		// These prefixes are the same strings as the m_Functions keys, so the parser can resolve
		// them. Parenthesis and every other kind return the bare group.
		if (Element == EquationElement.Sin)
		{
			return "sin" + s;
		}
		else if (Element == EquationElement.Cos)
		{
			return "cos" + s;
		}
		else if (Element == EquationElement.Sqrt)
		{
			return "sqrt" + s;
		}
		else if (Element == EquationElement.Ln)
		{
			return "ln" + s;
		}
		else if (Element == EquationElement.Abs)
		{
			return "abs" + s;
		}
		else if (Element == EquationElement.Floor)
		{
			return "floor" + s;
		}
		else if (Element == EquationElement.Parenthesis)
		{
			return s;
		}

		return s;
	}

	public override void	Destroy()
	{
		for (int i = 0; i < Childs.Count; ++i)
		{
			UIValue	Current = Childs[i];
			if (Current)
			{
				Current.Destroy();
			}
		}

		// Children are destroyed first, then this object.
		GameObject.Destroy(gameObject);
	}
}
