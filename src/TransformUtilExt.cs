/*
 * Maps a world position to a point local to another RectTransform by projecting it to screen space
 * and back through Camera.main.
 */
using UnityEngine;

public class TransformUtilExt {
	public static Vector2 CalculateLocalPositionInRect(RectTransform target, RectTransform rect) {
		Vector2 sp = RectTransformUtility.WorldToScreenPoint(Camera.main, target.position);
		Vector2 lp;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, sp, Camera.main, out lp);
		return lp;
	}

	/// <summary>
	/// The Vector2 is treated as a world position with a z of 0.
	/// </summary>
	public static Vector2 CalculateLocalPositionInRect(Vector2 position, RectTransform rect) {
		Vector2 sp = RectTransformUtility.WorldToScreenPoint(Camera.main, position);
		Vector2 lp;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, sp, Camera.main, out lp);
		return lp;
	}

}
