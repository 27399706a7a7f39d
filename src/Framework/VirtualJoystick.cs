/*
 * Turns presses and drags on a UI rect into named virtual input axes and a moving thumb image.
 * OnEnable and OnDisable register and remove the axes, and Start hooks pointer events through
 * EventTriggerListener and derives the radius and button thresholds. Each touch is converted into
 * the shared tempVec2 and offset from the background's origin. The offset is then either clamped
 * as an analog stick or snapped to one of four directions, and release recentres everything.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using Framework;
using UnityEngine;

namespace Framework
{
public class VirtualJoystick : MonoBehaviour
{
	public Image imgBg;
	public Image imgThumb;
	public JoystickTouchType joystickType;
	public JoystickTouchButtonMethod buttonMethod;
	public JoystickTouchAxisOption axisOption;
	public bool dynamicPosition = false;
	public int joystickRadius = -1;
	public string buttonParam = "0";
	public string horizontalAxisName = "Horizontal";
	public string verticalAxisName = "Vertical";

	/// <summary>
	/// With both axes zero, AxisToRegion's -1 is cast as it stands to Direction4.
	/// </summary>
	public static Utility2d.Direction4 Direction
	{
		get { return (Utility2d.Direction4)AxisToRegion (Common.AxisX, Common.AxisY); }
	}

	public static Vector2 Axis
	{
		get { return new Vector2 (Common.AxisX, Common.AxisY); }
	}

	/// <summary>
	/// Splits the plane into four 90-degree sectors centred on the axes, 0 down, 1 right, 2 up, 3
	/// left, and returns -1 for a zero vector. Example: (1, 0) gives angle 0, then 0 + π/4 scaled
	/// to 0.5, plus 1 is 1.5, giving 1. (-1, -1) gives -3π/4, which wraps to 5π/4 and then 3π/2,
	/// scaled to 4, and % 4 returns it to 0.
	/// </summary>
	public static int AxisToRegion(float x, float y)
	{
		if (x == 0 && y == 0)
			return -1;
		var radian = Mathf.Atan2 (y, x);
		if (radian <= -Mathf.PI * 3 / 4)
			radian += Mathf.PI * 2;
		radian += Mathf.PI / 4;
		return (int)(radian / Mathf.PI * 2 + 1) % 4;
	}

	protected bool useX = true;
	protected bool useY = true;
	protected CrossPlatformInputManager.VirtualAxis horizontalVirtualAxis;                          // Reference to the joystick in the cross platform input
	protected CrossPlatformInputManager.VirtualAxis verticalVirtualAxis;                            // Reference to the joystick in the cross platform input

	private void Setup()
	{
		useX = axisOption == JoystickTouchAxisOption.Both || axisOption == JoystickTouchAxisOption.Horizontal;
		useY = axisOption == JoystickTouchAxisOption.Both || axisOption == JoystickTouchAxisOption.Vertical;
		if (useX)
		{
			// create new axes based on axes names
			horizontalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(horizontalAxisName);
			// register the axes
			CrossPlatformInputManager.RegisterVirtualAxis(horizontalVirtualAxis);
		}
		if (useY)
		{
			// create new axes based on axes names
			verticalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(verticalAxisName);
			// register the axes
			CrossPlatformInputManager.RegisterVirtualAxis(verticalVirtualAxis);
		}
	}

	private void UnSetup()
	{
		if (horizontalVirtualAxis != null)
		{
			horizontalVirtualAxis.Remove();
			horizontalVirtualAxis = null;
		}
		if (verticalVirtualAxis != null)
		{
			verticalVirtualAxis.Remove();
			verticalVirtualAxis = null;
		}
	}

	private Vector2 tempVec2 = Vector2.zero;
	/// <summary>
	/// Writes the pointer's local point in t's rect (this object's by default) into the shared
	/// tempVec2, which callers read at once; t must be a RectTransform for the cast.
	/// </summary>
	private void ConvertTouchPos(PointerEventData eventData, Vector2? pos = null, Transform t = null)
	{
		if (pos == null)
			pos = eventData.position;
		if (t == null)
			t = transform;
		RectTransformUtility.ScreenPointToLocalPointInRectangle ((RectTransform)t, pos.Value, eventData.pressEventCamera, out tempVec2);
	}

	private void UpdateVirtualAxes(float x, float y)
	{
		if (horizontalVirtualAxis != null)
			horizontalVirtualAxis.Update(x);
		if (verticalVirtualAxis != null)
			verticalVirtualAxis.Update(y);
	}

	/// <summary>
	/// Places the thumb at the raw offset and reports offset / joystickRadius, so a thumb at the
	/// rim gives ±1; with no arguments it recentres the thumb and zeroes the axes.
	/// </summary>
	private void UpdateAxis(float x=0, float y=0)
	{
		if (imgThumb) {
			Vector3 v = imgThumb.transform.localPosition;
			v.x = x;
			v.y = y;
			imgThumb.transform.localPosition = v;
		}
		UpdateVirtualAxes (x / joystickRadius, y / joystickRadius);
	}

	/// <summary>
	/// Clamps to the radius: with radius 100, (300, 400) has length 500 and is scaled by 100/500 to
	/// (60, 80), so the axes read 0.6 and 0.8.
	/// </summary>
	private void CheckUpdateAxis(float x=0, float y=0)
	{
		tempVec2.x = x;
		tempVec2.y = y;
		if (joystickRadius > 0 && tempVec2.sqrMagnitude > joystickRadius * joystickRadius) {
			var f = tempVec2.magnitude;
			tempVec2.x *= joystickRadius / f;
			tempVec2.y *= joystickRadius / f;
		}
		UpdateAxis (tempVec2.x, tempVec2.y);
	}

	private static Vector2[] buttonAxes = new Vector2[]{
		new Vector2 (0, -1),
		new Vector2 (1, 0),
		new Vector2 (0, 1),
		new Vector2 (-1, 0)
	};
	private float minRadius2;
	private float rectHalfSize;
	private float rectHalfInnerSize2;
	/// <summary>
	/// Snaps to full deflection in one of buttonAxes' directions. Fan fires outside a circle of
	/// buttonParam times the radius. Rectangle fires inside a cross whose arms are rectHalfSize
	/// wide and reach the radius, but outside the inner circle. A touch outside these areas leaves
	/// the axes as they were.
	/// </summary>
	private void CheckButton(float x, float y)
	{
		if (buttonMethod == JoystickTouchButtonMethod.Fan) {
			if (x * x + y * y > minRadius2) {
				var i = AxisToRegion (x, y);
				var axis = buttonAxes [i];
				var f = joystickRadius > 0 ? joystickRadius : 1;
				UpdateAxis (axis.x * f, axis.y * f);
			}
		} else if (buttonMethod == JoystickTouchButtonMethod.Rectangle) {
			var xx = Mathf.Abs (x);
			var yy = Mathf.Abs (y);
			if ((xx <= rectHalfSize && yy <= joystickRadius) || (yy <= rectHalfSize && xx <= joystickRadius)) {
				int i = -1;
				if (xx * xx + yy * yy >= rectHalfInnerSize2)
					i = AxisToRegion (x, y);
				if (i > -1) {
					var axis = buttonAxes [i];
					var f = joystickRadius > 0 ? joystickRadius : 1;
					UpdateAxis (axis.x * f, axis.y * f);
				}
			}
		}
	}

	protected Vector3 originPosition;
	/// <summary>
	/// originPosition is the background's local position while touches are in this rect's space, so
	/// offsets line up only when the background is a direct child; a disabled axis is forced to 0.
	/// </summary>
	private void CheckPosition(float x=0, float y=0)
	{
		var xx = useX ? x - originPosition.x : 0;
		var yy = useY ? y - originPosition.y : 0;
		if (joystickType == JoystickTouchType.Axis) {
			CheckUpdateAxis (xx, yy);
		} else if (joystickType == JoystickTouchType.Button) {
			CheckButton (xx, yy);
		}
	}

	protected Vector2 touchStartPosition;
	/// <summary>
	/// With dynamicPosition the press only moves and shows the background at the touch, making it
	/// the new origin, and the axes change on the first drag; otherwise the press is evaluated at
	/// once.
	/// </summary>
	void OnPointerDown(PointerEventData eventData)
	{
		touchStartPosition = eventData.position;
		ConvertTouchPos (eventData);
		if (dynamicPosition) {
			originPosition.x = tempVec2.x;
			originPosition.y = tempVec2.y;
			imgBg.gameObject.SetActive (true);
			imgBg.transform.localPosition = originPosition;
		} else {
			CheckPosition (tempVec2.x, tempVec2.y);
		}
	}

	void OnDrag(PointerEventData eventData)
	{
		ConvertTouchPos (eventData);
		CheckPosition (tempVec2.x, tempVec2.y);
	}

	void OnPointerUp(PointerEventData eventData)
	{
		if (dynamicPosition) {
			imgBg.gameObject.SetActive (false);
		}
		UpdateAxis ();
	}

	void Start()
	{
		var listener = EventTriggerListener.Get (gameObject, false);
		listener.onPointerDown = OnPointerDown;
		listener.onDrag = OnDrag;
		listener.onPointerUp = OnPointerUp;
		originPosition = imgBg.transform.localPosition;
		// The default -1 means half the background's width: a 200-wide background gives radius
		// 100.
		if (joystickRadius == -1) {
			RectTransform rectTransform = (RectTransform)(imgBg.transform);
			joystickRadius = (int)(rectTransform.sizeDelta.x / 2);
		}
		if (buttonMethod == JoystickTouchButtonMethod.Fan) {
			// buttonParam is a fraction of the radius: "0.5" with radius 100 gives 0.25 × 10000 =
			// 2500, a 50-unit dead zone; float.Parse throws on unreadable text.
			var minRadius = float.Parse (buttonParam);
			minRadius2 = minRadius * minRadius * joystickRadius * joystickRadius;
		} else if (buttonMethod == JoystickTouchButtonMethod.Rectangle) {
			// Format is "half width;inner radius"; without the second part rectHalfInnerSize2
			// stays 0, so only the exact centre is ignored.
			var ss = buttonParam.Split (new char[]{ ';' });
			if (ss.Length > 0)
				rectHalfSize = float.Parse (ss [0]);
			if (ss.Length > 1) {
				float rectHalfInnerSize = float.Parse (ss [1]);
				rectHalfInnerSize2 = rectHalfInnerSize * rectHalfInnerSize;
			}
		}
	}

	void OnEnable()
	{
		Setup ();
	}

	void OnDisable()
	{
		UnSetup ();
	}

	public enum JoystickTouchType
	{
		Axis,
		Button,
	}

	public enum JoystickTouchButtonMethod
	{
		Rectangle,
		Fan,
	}

	public enum JoystickTouchAxisOption
	{
		Both,
		Horizontal,
		Vertical,
	}
}
}
