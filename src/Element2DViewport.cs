using UnityEngine;

/*
 * For cameras SPECIFICALLY attached to elements, this script will update
 * the camera's pixel rect based on the element transform. If no conversion from orthographic units
 * to pixels EXISTS then YOU'RE DOING IT WRONG.
 */

/// <summary>
/// Updates screen viewport.
/// </summary>
public class Element2DViewport : MonoBehaviour
{
	//id of the element to render in
	public string element2DIdentifier;

	//the bound element script
	private Element2D elem;

	//the camera to render in
	public Camera affectedCamera;

	//update these when a condition is met
	private Rect rect;


	void Start ()
	{
		//load the master element
		elem = Master2D.GetElement2D(element2DIdentifier);

		//get the camera if it wasn't set manually
		if (affectedCamera == null) affectedCamera = GetComponentInChildren<Camera>();
	}

	//used to get it in pixel space
	Rect From(Rect f)
	{
		// Flips y from a top-left origin to the bottom-left origin of pixelRect. For example,
		// screen height 1080, y 100 and height 200 give 780.
		f.y = Screen.height - f.height - f.y;
		return f;
	}

	void Update()
	{
		// Only touches the camera when the element's rect actually changed.
		if (rect != From(elem.rect))
		{
			affectedCamera.pixelRect = From(elem.rect);
			rect = From(elem.rect);
		}
	}
}
