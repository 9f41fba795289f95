/*
 * Component for one element of an on-screen equation. In Start it makes one sprite per
 * FunctionSprites entry and a title text from the templates, then classifies Title into an
 * EquationElement. Each frame, Update lets only a root lay out itself and, through the virtual
 * UpdatePositions that UIFunction overrides, its whole subtree. MakeExpression turns a leaf into
 * the name or number text that ExpressionParser reads.
 */
using System.Collections.Generic;
using UnityEngine;
using TELVOZO.ExpressionParser;

public enum		EquationElement
{
	// Functions
	Sin,
	Cos,
	Sqrt,
	Ln,
	Abs,
	Floor,
	Parenthesis,
	// Parameters
	T,
	A,
	B,
	C,
	D,
	// Values
	Number,
	// Operations
	Mul,
	Div,
	Add,
	Sub,
	// Constants
	Pi,
	Exp,
	// General
	Undefined,
}

public class UIValue : MonoBehaviour
{
	/// <summary>
	/// The width returned by the last UpdatePositions call; parents read it for placement and slot
	/// finding.
	/// </summary>
	public float			TotalSize = 1.0f;
	public Color			BaseColor = Color.white;
	public string			Title = "Empty";
	public float			InteriorSize = 1.0f;
	public UIFunction		Parent = null;
	public bool				IsRoot = false;
	public bool				MakeCopy = false;
	public bool				SpawnFunction = false;
	/// <summary>
	/// Set true only for the four arithmetic operators; UIFunction.MakeExpression uses it to decide
	/// when to pad operands or add '*'.
	/// </summary>
	public bool				IsOperation;
	public bool				IsGarbage = false;
    public EquationElement  Element = EquationElement.Undefined;
    public int              OperationPriority = 0;
	/// <summary>
	/// For a root, after UpdateRootPosition this holds the lowest descent of the subtree relative
	/// to its own y, so it is 0 or negative.
	/// </summary>
	public float			MaxHeight = 0.0f;

	public float			NumberValue = 0.0f;

	public List<Sprite>		FunctionSprites;
	public SpriteRenderer	Template;
	public TextMesh			TextTemplate;
	public TextMesh			TitleText;
	/// <summary>
	/// Set in Start before ConstructSprites, so the SpriteForward components made by MakeSprite
	/// receive a non-null Owner.
	/// </summary>
	protected UIValue		ThisDrag = null;
	protected List<GameObject> InstanciatedSprites = new List<GameObject>();
	protected MeshRenderer	TitleRenderer;
	public Vector3			TitlePosition;

	protected GameObject	MakeSprite(Sprite Spr)
	{
		GameObject		Child = GameObject.Instantiate(Template.gameObject, transform);

		SpriteForward	SpriteDrag = Child.GetComponent<SpriteForward>();
		if (SpriteDrag)
		{
			SpriteDrag.Owner = ThisDrag;
		}

		SpriteRenderer	Renderer = Child.GetComponent<SpriteRenderer>();
		Renderer.sprite = Spr;

		return Child;
	}

	/// <summary>
	/// Case-sensitive exact matches against Title; "Time" maps to T and therefore to the parameter
	/// "t".
	/// </summary>
	public void UpdateEquationType()
	{
		// Reset first so a changed Title clears the old kind.
		Element = EquationElement.Undefined;
		IsOperation = false;
		OperationPriority = 0;

		// Parameters
		if (Title == "Time")	{	Element = EquationElement.T;	}
		else if (Title == "A")	{	Element = EquationElement.A;	}
		else if (Title == "B")	{	Element = EquationElement.B;	}
		else if (Title == "C")	{	Element = EquationElement.C;	}
		else if (Title == "D")	{	Element = EquationElement.D;	}
		// Constants
		else if (Title == "PI")	{	Element = EquationElement.Pi;	}
		else if (Title == "e")	{	Element = EquationElement.Exp;	}
		// Functions
		else if (Title == "Sin")		{	Element = EquationElement.Sin;	}
		else if (Title == "Cos")		{	Element = EquationElement.Cos;	}
		else if (Title == "Sqrt")		{	Element = EquationElement.Sqrt;	}
		else if (Title == "Ln")			{	Element = EquationElement.Ln;	}
		else if (Title == "Abs")		{	Element = EquationElement.Abs;	}
		else if (Title == "Floor")		{	Element = EquationElement.Floor;	}
		else if (Title == "()")			{	Element = EquationElement.Parenthesis;	}
		// Operations
		else if (Title == "*")
		{
			Element = EquationElement.Mul;
			IsOperation = true;
			// Only * and / get priority 5; every other kind is left at 0.
			OperationPriority = 5;
		}
		else if (Title == "/")
		{
			Element = EquationElement.Div;
			IsOperation = true;
			OperationPriority = 5;
		}
		else if (Title == "+")
		{
			Element = EquationElement.Add;
			IsOperation = true;
		}
		else if (Title == "-")
		{
			Element = EquationElement.Sub;
			IsOperation = true;
		}
		else
		{
			float	Result = 0.0f;
			// Tried last, so "PI" and "e" never reach here. float.TryParse uses the current
			// culture. An unparsable title leaves the element Undefined, which MakeExpression
			// turns into an empty string.
			if (float.TryParse(Title, out Result))
			{
				Element = EquationElement.Number;
				NumberValue = Result;
			}
		}
	}

	protected void	UpdateSprite(GameObject Obj, ref float Position, float Size)
	{
		// Centres the sprite half its width past Position, measured from this object's x.
		Obj.transform.position = transform.position + Vector3.right * (Position + (Size * 0.5f));

		SpriteRenderer Renderer = Obj.GetComponent<SpriteRenderer>();
		Renderer.color = BaseColor;

		Vector3	NewScale = Obj.transform.localScale;
		// Stretches the natural width to Size: a sprite 0.5 wide with Size 2 gets x scale 4. Size
		// 0 collapses it, as for index 1 when the title is short.
		NewScale.x = Size / (Renderer.sprite.bounds.size.x);
		Obj.transform.localScale = NewScale;

		BoxCollider2D	Coll = Obj.GetComponent<BoxCollider2D>();
		// The collider takes the unscaled sprite size, so the transform's scale stretches it along
		// with the sprite.
		Coll.size = Renderer.sprite.bounds.size;

		Position += Size;
	}

	void Start()
	{
		// Must run before ConstructSprites so MakeSprite can hand this component to each child.
		ThisDrag = GetComponent<UIValue>();

		ConstructSprites();

		UpdateEquationType();
	}

	protected virtual void	ConstructSprites()
	{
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

	public virtual float	UpdatePositions(float BasePosition, float BaseHeight, ref float MaxHeight)
	{
		transform.position = new Vector3(BasePosition, BaseHeight, BaseHeight * 0.1f - 6.0f);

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
		float	TitleProtection = 0.5f;
		float	TitleSuppAdd = Mathf.Max(TitleSize - TitleProtection, 0.0f);
		// The two 0.5 terms cancel, so the offset equals TitleSuppAdd: a title 1.3 wide gives 0.8,
		// and TotalSize becomes TitlePosition.x + 1.6.
		float	TitleTotalOffset = TitleProtection + TitleSuppAdd - 0.5f;

		// A plain value has no children, so its interior is always zero and MaxHeight is left as
		// passed.
		InteriorSize = 0.0f;

		// Update sprite positions
		float	CurrentPosition = 0.0f;
		for (int i = 0; i < InstanciatedSprites.Count; ++i)
		{
			GameObject			Obj = InstanciatedSprites[i];
			SpriteRenderer		Renderer = Obj.GetComponent<SpriteRenderer>();

			float	NewSize = Renderer.sprite.bounds.size.x;
			if (i == 1)
				NewSize = TitleSuppAdd;

			UpdateSprite(Obj, ref CurrentPosition, NewSize);
		}

		TotalSize = TitlePosition.x + TitleTotalOffset + InteriorSize + 0.8f;

		return TotalSize;
	}

	void Update()
	{
		UpdateRootPosition();
	}
	
	public void		UpdateRootPosition()
	{
		if (IsRoot)
		{
			// Seeding MaxHeight with the root's own y lets the minimum in UIFunction find the
			// lowest child. Subtracting y afterwards makes the result relative, for example -0.8
			// for two nesting levels.
			MaxHeight = transform.position.y;
			UpdatePositions(transform.position.x, transform.position.y, ref MaxHeight);
			MaxHeight -= transform.position.y;
		}
	}

	/// <summary>
	/// Leaves hold no children, so nothing is ever below them.
	/// </summary>
	public virtual bool		IsInHierarchy(UIValue Func)	{	return false;	}

	public virtual void	DebugHierarchy(int depth)
	{
		string	Dep = string.Empty;
		for (int i = 0; i < depth; ++i)
		{
			Dep += "-";
		}

		Debug.Log(Dep + name);
	}

	public virtual string	MakeExpression()
	{
		// Lowercase parameter names become Parameters in the parsed Expression, and "PI" and "e"
		// become its constants.
		if (Element == EquationElement.T)
		{
			return "t";
		}
		else if (Element == EquationElement.A)
		{
			return "a";
		}
		else if (Element == EquationElement.B)
		{
			return "b";
		}
		else if (Element == EquationElement.C)
		{
			return "c";
		}
		else if (Element == EquationElement.D)
		{
			return "d";
		}
		else if (Element == EquationElement.Pi)
		{
			return "PI";
		}
		else if (Element == EquationElement.Exp)
		{
			return "e";
		}
		else if (Element == EquationElement.Number)
		{
			return NumberValue.ToString();
		}

		// Operations and Undefined return nothing here; UIFunction writes operators from Element
		// instead.
		return string.Empty;
	}

	public virtual void	Destroy()
	{
		// Virtual so that UIFunction can destroy its children first.
		GameObject.Destroy(gameObject);
	}
}
