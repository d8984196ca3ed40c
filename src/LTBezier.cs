/*
 * Samples a cubic Bezier curve by arc length. The constructor builds polynomial coefficients and a
 * cumulative chord-length table, and point maps a length fraction through that table to a curve
 * parameter.
 */
using UnityEngine;

public class LTBezier {
	public float length;

	private Vector3 a;
	private Vector3 aa;
	private Vector3 bb;
	private Vector3 cc;
	private float len;
	private float[] arcLengths;

	public LTBezier (Vector3 a,Vector3 b,Vector3 c, Vector3 d,float precision) {

		this.a = a;
		// Power-basis coefficients, so bezierPoint evaluates aa·t³ + bb·t² + cc·t + a by Horner's
		// rule.
		aa = -a + 3.0f * (b - c) + d;
		bb = 3.0f * (a + c) - 6.0f * b;
		cc = 3.0f * (b - a);

		len = 1.0f / precision;
		arcLengths = new float[(int)(len + 1)];
		arcLengths[0] = 0;

		Vector3 ov = a;
		Vector3 v;
		float clen = 0.0f;
		for(int i=1; i<=len;i++) {
			v = bezierPoint(i * precision);
			clen += (ov-v).magnitude;
			arcLengths[i] = clen;
			ov = v;
		}
		length = clen;
	}

	/// <summary>
	/// With arcLengths {0,1,3,4,6} and u 0.5, target 3 falls in segment 1, so the result is (1 +
	/// 2/2) / 4 = 0.5.
	/// </summary>
	private float map( float u) {
		float targetLength = u * arcLengths[(int) len];
		int low = 0;
		int high = (int) len;
		int index = 0;
		while (low < high) {
			index = low + (int)(((high - low) / 2) | 0);
			if (arcLengths[index] < targetLength) {
				low = index + 1;
			} else {
				high = index;
			}
		}
		if (arcLengths[index] > targetLength) {
			index--;
		}
		if( index < 0) {
			index= 0;
		}

		return (index + (targetLength - arcLengths[index]) / (arcLengths[index + 1] - arcLengths[index])) / len;
	}

	private Vector3 bezierPoint(float t) {
		return ((aa * t + bb) * t + cc) * t + a;
	}

	/// <summary>
	/// t is a value between 0 and 1
	/// </summary>
	public Vector3 point (float t) {
		return bezierPoint(map(t));
	}
}
