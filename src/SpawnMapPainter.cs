/*
 * Turns pointer events on a UI rectangle into SpawnMapEditor draw and erase calls. Each stored
 * entry is mirrored as an Image child anchored over its cells, and that child's
 * SpawnMapPainterPixel links back to the entry. A left button draws with CurrentBrush and a right
 * button erases; EndDrag clears both flags. Start relays the editor's events to this component's
 * events and rebuilds the children from Editor.Units.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SpawnMapPainter : MonoBehaviour
{
	public UnityEvent OnUnitDrawn;
	
	public UnityEvent OnUnitErased;
	
	public UnityEvent OnUnitChanged;
	
	public GameObject PixelPrefab;
	
	public GameObject EditorObject;
	
	public SpawnMapBrush CurrentBrush;
	
	public bool IsDrawing;
	
	public bool IsErasing;
	
	public int DefaultMapWidth = 50;
	
	public int DefaultMapHeight = 50;
	
	public void SetBrush(SpawnMapBrush brush)
	{
		CurrentBrush = brush;
	}

	public void UnsetBrush()
	{
		CurrentBrush = null;
	}

	SpawnMapEditor Editor
	{
		get
		{
			return EditorObject.GetComponent<SpawnMapEditor>();
		}
	}

	RectTransform RectTransform
	{
		get
		{
			return gameObject.GetComponent<RectTransform>();
		}
	}

	bool GetMapCoordinates(BaseEventData eventData, out int x, out int y)
	{
		var e = (PointerEventData)eventData;
		Vector2 position;
		var rt = this.RectTransform;

		// The call fails only when the pointer ray misses the rectangle's plane. Points outside
		// the rectangle still succeed, so x and y can fall outside the grid.
		if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, e.position, e.pressEventCamera, out position))
		{
			x = -1;
			y = -1;
			return false;
		}

		// The local point is measured from the pivot, so cell 0 is at the left edge only when the
		// pivot is at the lower-left corner. Example: width 500, Editor.Width 50 and local x 125
		// give floor(0.25 × 50) = 12.
		x = Mathf.FloorToInt((position.x / rt.rect.width) * this.Editor.Width);
		y = Mathf.FloorToInt((position.y / rt.rect.height) * this.Editor.Height);
		return true;
	}

	void InsertPixel(SpawnMapEditor.Entry entry)
	{
		var pixel = GameObject.Instantiate(PixelPrefab);

		var pixelRect = (RectTransform)pixel.transform;
		pixelRect.SetParent(gameObject.transform);
		// Anchors are fractions of the grid. Example: X 10 and brush width 2 on a 50-wide grid
		// give anchors 0.2 to 0.24. Zero offsets then stretch the pixel exactly over those cells.
		pixelRect.anchorMin = new Vector2(entry.X * (1f / Editor.Width), entry.Z * (1f / Editor.Height));
		pixelRect.anchorMax = new Vector2(
			(entry.X + entry.Brush.Width) * (1f / Editor.Width),
			(entry.Z + entry.Brush.Height) * (1f / Editor.Height));
		pixelRect.sizeDelta = new Vector2(1, 1);
		pixelRect.offsetMin = new Vector3(0, 0);
		pixelRect.offsetMax = new Vector3(0, 0);
		pixelRect.localScale = new Vector3(1, 1, 1);

		var position = pixelRect.localPosition;
		// Z is cleared so the pixel lies flat in the canvas plane.
		position.z = 0;
		pixelRect.localPosition = position;

		var image = pixel.GetComponent<Image>();
		image.color = entry.Brush.Color;

		var painterPixel = pixel.GetComponent<SpawnMapPainterPixel>();
		painterPixel.MapEntry = entry;
	}

	public void Drag(BaseEventData eventData)
	{
		int x, y;
		if (!GetMapCoordinates(eventData, out x, out y))
		{
			return;
		}

		var e = (PointerEventData)eventData;

		// Other buttons keep the flags from the previous event.
		if (e.button == PointerEventData.InputButton.Left)
		{
			this.IsErasing = false;
			this.IsDrawing = true;
		}
		else if (e.button == PointerEventData.InputButton.Right)
		{
			this.IsErasing = true;
			this.IsDrawing = true;
		}

		if (this.IsErasing)
		{
			var entry = Editor.Erase(x, y);
			if (entry != null)
			{
				// Finds the visual child by matching the entry reference that the editor returned.
				foreach (Transform child in transform)
				{
					var child_gameObject = child.gameObject;
					var pixel = child_gameObject.GetComponent<SpawnMapPainterPixel>();
					if (pixel.MapEntry == entry)
					{
						Destroy(child_gameObject);
					}
				}
			}
		}
		else
		{
			if (CurrentBrush == null)
			{
				return;
			}
			// A null entry means nothing was placed, so no pixel is added.
			var entry = Editor.Draw(CurrentBrush, x, y);
			if (entry != null)
			{
				InsertPixel(entry);
			}
		}
	}

	public void EndDrag(BaseEventData eventData)
	{
		this.IsErasing = false;
		this.IsDrawing = false;
	}

	public void Click(BaseEventData eventData)
	{
		Drag(eventData);
	}

	public void Clear()
	{
		Editor.Clear(Editor.Width, Editor.Height);
		// Destroy is deferred to the end of the frame, so removing children while looping over
		// them works.
		foreach (Transform child in transform)
		{
			Destroy(child.gameObject);
		}
	}

	public void RefreshEditor()
	{
		// Old children remain until the end of the frame, alongside the rebuilt ones.
		foreach (Transform child in this.gameObject.transform)
		{
			Destroy(child.gameObject);
		}
		foreach (var entry in Editor.Units)
		{
			InsertPixel(entry);
		}
	}

	void StartEditor()
	{
		// Listeners on this painter hear editor changes; the forwarding must be set up before the
		// editor is used.
		this.Editor.OnUnitChanged.AddListener(() => OnUnitChanged.Invoke());
		this.Editor.OnUnitDrawn.AddListener(() => OnUnitDrawn.Invoke());
		this.Editor.OnUnitErased.AddListener(() => OnUnitErased.Invoke());
	}

	void Start()
	{
		StartEditor();
		RefreshEditor();
	}
}
