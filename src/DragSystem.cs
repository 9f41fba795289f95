/*
 * Handles mouse input for building equations from draggable blocks and for panning the camera.
 * Each frame it resizes the orthographic camera to the screen. For the colliders under the cursor
 * it picks the UIValue and the UIFunction with the lowest z, then shows the hover, drag-line and
 * slot markers. Releasing a drag over a function inserts the value, or a copy of it, at the
 * nearest slot. Releasing over a garbage-flagged value, or right-clicking a block, removes the
 * block instead. Each such change calls EquationEval.Instance.ResetTime, and the static HasError
 * flag halts all of this while set.
 */
using UnityEngine;

public class DragSystem : MonoBehaviour
{
    public Transform MouseCursor;

	private Camera Cam;
    private LineRenderer Line;

    public UIFunction FunctionTemplate;
    public UIValue ValueTemplate;

    private Transform Slot;
    private Transform Hover;

    UIValue CurrentDrag;
    /// <summary>
    /// Static, so it is shared by every DragSystem; while true, Update returns before doing
    /// anything.
    /// </summary>
    public static bool HasError = false;

    Vector3 StartDrag = Vector3.zero;
    /// <summary>
    /// Cursor world position from the previous frame, used as the reference point for camera
    /// panning.
    /// </summary>
    Vector3 PrevMousePosition = Vector3.zero;

    public Transform CameraRange;

    void Start ()
    {
        Cam = FindObjectOfType<Camera>();
        // Child objects named LineRenderer, Slot and Hover must exist under this transform, or
        // these lookups throw when dereferenced.
        Line = transform.Find ("LineRenderer").GetComponent <LineRenderer>();

        Slot = transform.Find("Slot");
        Slot.gameObject.SetActive(false);

        Hover = transform.Find("Hover");
        Hover.gameObject.SetActive(false);

        CameraRange.gameObject.SetActive(false);
    }

    void Update ()
	{
		if (HasError)
		{
			return;
		}
		// Keeps a 16:9 reference ratio; screenHeight is height over width. A 1920x1080 screen
		// gives 0.5625, so the size stays 10, while 1024x768 gives 0.75 / 0.5625 = 1.33 and a size
		// of 13.3.
		float height = 0.5625f;
        float screenHeight = Screen.height / Mathf.Max(1f, Screen.width);
        Cam.orthographicSize = 10f * Mathf.Max(1f , screenHeight / height);

        Vector3 screenpos = Input.mousePosition;
        Vector3 worldPos = Cam.ScreenToWorldPoint(screenpos);
        // Cursor z ends up at -0.9 - 20 = -20.9.
        worldPos.z = -0.9f;
        MouseCursor.position = worldPos - Vector3.forward * 20;
        
        bool clicking = Input.GetMouseButton(0);
        bool clickDown = Input.GetMouseButtonDown(0);
        bool rightclicking = Input.GetMouseButton(1);
        bool rightclickDown = Input.GetMouseButtonDown(1);

        // Every 2D collider under the cursor is gathered; the loop keeps the one with the smallest
        // z for each role.
        Collider2D[] Cols = Physics2D.OverlapPointAll(new Vector2(worldPos.x, worldPos.y));

        UIValue HoverUI = null;
        UIFunction HoverSpot = null;

        float HoverValueZ = 1000;
        float HoverSpotZ = 1000;
        bool removeItem = false;

		for (int i = 0; i < Cols.Length; ++i)
		{
			Collider2D col = Cols[i];
			UIValue ui = col.transform.GetComponent<UIValue>();
            if (!ui)
            {
                // A collider on a SpriteForward reports its Owner, so hitting the sprite counts as
                // hitting the block itself.
                SpriteForward sf = col.transform.GetComponent<SpriteForward>();
                if (sf)
                {
                    ui = sf.Owner;
                }
            }
			float z = col.transform.position.z;
			// A garbage-flagged value only raises removeItem; it is never chosen as HoverUI.
			if (ui && ui.IsGarbage)
			{
				removeItem = true;
			}
			else if (ui)
			{
				// A root value can be picked up only when MakeCopy is set.
				if (!ui.IsRoot || ui.MakeCopy)
                {
                    if (z < HoverValueZ)
                    {
                        HoverUI = ui;
                        HoverValueZ = z;
                    }
                }
            }

			UIFunction spot = col.transform.GetComponent<UIFunction>();
            if (!spot)
            {
                SpriteForward sf = col.transform.GetComponent<SpriteForward>();
                if (sf)
                {
                    // The as cast yields null when the owner is a plain UIValue, so only function
                    // blocks become drop targets.
                    spot = sf.Owner as UIFunction;
                }
            }
            if (spot && z < HoverSpotZ)
            {
                HoverSpot = spot;
                HoverSpotZ = z;
            }

        }

        // The line and slot marker are hidden every frame and shown again only by the dragging
        // branch below.
        Line.gameObject.SetActive(false);
        Slot.gameObject.SetActive(false);

        if (HoverUI)
        {
            // The hover box spans the block to its right: TotalSize 2 puts its centre at x + 0.95
            // with a width of 2.15.
            Hover.transform.position = HoverUI.transform.position + new Vector3(HoverUI.TotalSize * 0.5f - 0.05f, 0f, 0.01f);
            Hover.transform.localScale = new Vector3(HoverUI.TotalSize + 0.15f, 1.5f, 1f);
            Hover.gameObject.SetActive(true);
        }
        else
        {
            Hover.gameObject.SetActive(false);
        }

        if (CurrentDrag)
        {
            // Releasing the left button ends the drag; CurrentDrag is cleared whether or not a
            // drop happened.
            if (!clicking)
            {
                // A block is never dropped into itself.
                if (HoverSpot && HoverSpot != CurrentDrag)
                {
                    Vector3 targetPosition = Vector3.zero;
                    int targetIndex = 0;
                    if (HoverSpot.FindNearestSpot(worldPos, ref targetPosition, ref targetIndex))
                    {
                        // Holding Ctrl at release, or dragging a MakeCopy source, inserts a fresh
                        // instance built from a template instead of moving the original.
                        bool needCopy = CurrentDrag.MakeCopy || Input.GetKey (KeyCode.LeftControl) || Input.GetKey (KeyCode.RightControl);
                        if (needCopy)
                        {
                            GameObject newValue = GameObject.Instantiate (CurrentDrag.SpawnFunction ? FunctionTemplate.gameObject : ValueTemplate.gameObject);
                            UIValue v = newValue.GetComponent <UIValue>();
                            v.Title = CurrentDrag.Title;
                            v.BaseColor = CurrentDrag.BaseColor;
                            v.UpdateEquationType();
                            v.SpawnFunction = CurrentDrag.SpawnFunction;
                            HoverSpot.AddChild (v, targetIndex);
                        }
                        else
                        {
                            // Without a Parent and without copying, the dragged value stays where
                            // it is.
                            if (CurrentDrag.Parent)
                            {
                                CurrentDrag.Parent.RemoveChild (CurrentDrag);
                                HoverSpot.AddChild (CurrentDrag, targetIndex);
                            }
                        }
                        // Any change to the equation restarts the bee's run from the start.
                        EquationEval.Instance.ResetTime();
                    }
                }
                else if (removeItem && CurrentDrag.Parent)
				{
                    CurrentDrag.Parent.RemoveChild(CurrentDrag);
                    CurrentDrag.Destroy();
                    EquationEval.Instance.ResetTime();
				}
                CurrentDrag = null;
            }
            else
            {
                Line.positionCount = 2;
				// The drag line runs from just right of the block to the cursor, moved 50 units
				// toward negative z.
				Line.SetPosition(0, CurrentDrag.transform.position - Vector3.forward * 50f + Vector3.right * 0.5f);
                Line.SetPosition(1, worldPos - Vector3.forward * 50f);
                Line.gameObject.SetActive(true);
                if (HoverSpot && HoverSpot != CurrentDrag)
                {
                    Vector3 targetPosition = Vector3.zero;
                    int targetIndex = 0;
                    if (HoverSpot.FindNearestSpot(worldPos, ref targetPosition, ref targetIndex))
                    {
                        // The slot marker previews where the block would land if released now.
                        Slot.position = targetPosition - Vector3.forward * 1f;
                        Slot.gameObject.SetActive(true);
                    }
                }
            }
        }
        else 
        {
            if (clickDown)
            {
                if (HoverUI)
                {
                    CurrentDrag = HoverUI;
                    StartDrag = worldPos;
                }
            }
            else if (clicking)
            {
                // The camera moves by the cursor's world motion since last frame, in the opposite
                // direction, so the scene follows the mouse.
                Vector3 delta = (PrevMousePosition - worldPos);
                Cam.transform.position += delta;

                Vector3 pos = Cam.transform.position;
                float h = Cam.orthographicSize * 2;
                // CameraRange.localScale acts as a half-extent shrunk by h, twice the orthographic
                // size. A range at x 0 with scale 40 and size 10 gives x in [-20, 20].
                pos.x = Mathf.Clamp(pos.x, CameraRange.position.x - CameraRange.localScale.x + h, CameraRange.position.x + CameraRange.localScale.x - h);
                pos.y = Mathf.Clamp(pos.y, CameraRange.position.y - CameraRange.localScale.y + h, CameraRange.position.y + CameraRange.localScale.y - h);
                Cam.transform.position = pos;

                // The camera moved by delta, so the same screen point now maps to worldPos +
                // delta; storing that keeps the next frame's pan from drifting.
                worldPos += delta;
                // Asks both visible functions to update their root position after the view has
                // moved.
                EquationEval.Instance.UpdateCamera();
            }

            // A right click deletes the hovered block, but only if it has a Parent.
            if (HoverUI && !CurrentDrag && rightclickDown)
            {
                if (HoverUI.Parent)
                {
                    HoverUI.Parent.RemoveChild(HoverUI);
                    HoverUI.Destroy();
                    EquationEval.Instance.ResetTime();
                }
            }

        }

        PrevMousePosition = worldPos;
    }

}
