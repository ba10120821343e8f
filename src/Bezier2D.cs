/*
 * Quadratic Bezier curve from a start point to an end point, pulled toward one control point.
 */
using UnityEngine;

public class Bezier2D {
	private Vector2 _startPoint;
	private Vector2 _endPoint;
	private Vector2 _controlPoint;

	public Bezier2D(Vector2 startPoint, Vector2 endPoint, Vector2 controlPoint){
		_startPoint = startPoint;
		_endPoint = endPoint;
		_controlPoint = controlPoint;
	}

	/// <summary>
	/// t is not clamped; t=0.5 gives 0.25·start + 0.5·control + 0.25·end.
	/// </summary>
	public Vector2 Evaluate(float t) {
    	return (1f - t) * (1f - t) * _startPoint + 2f * t * (1f - t) * _controlPoint +
            t * t * _endPoint;
	}
}
