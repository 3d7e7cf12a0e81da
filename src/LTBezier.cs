/*
 * Evaluates a cubic Bezier curve at evenly spaced distances along it: the constructor turns four
 * control points into polynomial coefficients and a table of running chord lengths, and point maps
 * a length fraction through that table to a curve parameter before evaluating.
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
	
	/*
	A bezier path using the weightings as described here:
https://en.wikipedia.org/wiki/Bezier_curve
	 */
	public LTBezier( Vector3 a, Vector3 b, Vector3 c, Vector3 d, float precision ){
		this.a = a;
		aa = -a + 3f*(b-c) + d;
		bb = 3f*(a+c) - 6f*b;
		cc = 3f*(b-a);
		
		// With precision 0.25, len is 4, so the table holds 5 entries: 0, then the running lengths
		// at t = 0.25, 0.5, 0.75 and 1.
		len = 1f/precision;
		arcLengths = new float[(int)len+1];
		arcLengths[0] = 0;
		Vector3 ov = a;
		float clen = 0f;
		for(int i=1; i<=len; i++) {
			Vector3 v = bezierPoint(i*precision);
			clen += (ov-v).magnitude;
			arcLengths[i] = clen;
			ov = v;
		}
		length = clen;
	}
	
	private float map( float u ){
		float targetLength = u * arcLengths[(int)len];

		int low = 0;
		int high = (int)len;
		int index = 0;
		while ( low < high ) {
			index = low + ((int)((high-low)/2f)|0);
			if ( arcLengths[index] < targetLength ) {
				low = index + 1;
			}else{
				high = index;
			}
		}

		if ( arcLengths[index] > targetLength ) {
			index--;
		}
		
		if ( index < 0 ){
			index = 0;
		}
		
		float lengthBefore = arcLengths[index];
		// Interpolates linearly between the two samples that bracket the target length, then
		// divides by len to turn the sample position into a parameter.
		return (index + (targetLength-lengthBefore)/(arcLengths[index+1]-lengthBefore)) / len;
	}
	
	private Vector3 bezierPoint( float t ){
		return ((aa*t + bb)*t + cc)*t + a;
	}
	
	public Vector3 point( float t ){
		return bezierPoint( map( t ) );
	}
}
