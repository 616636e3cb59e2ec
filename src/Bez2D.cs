using UnityEngine;

/// <summary>
/// Cubic Bezier y(x): x is solved for the curve parameter t, then y is evaluated at that t.
/// </summary>
class Bez2D {
    float A, B, C, D;
    float E, F, G, H;
    public static float bezierLengthPrecision = 100f;
    public static int refinementIterations = 5;
    /// <summary>
    /// Represents a number cubic bezier formula below which we can consider it 0 for our purposes or above which we can consider it infinity.
    /// </summary>
    public static float veryLargeNumber = 10000000f;
    public Bez2D(Vector2 controlPoint1, Vector2 controlPoint2) {
        Init(new Vector2(0, 0), new Vector2(1, 1), controlPoint1, controlPoint2);
    }
    public Bez2D(Vector2 start, Vector2 end, Vector2 controlPoint1, Vector2 controlPoint2) {
        Init(start, end, controlPoint1, controlPoint2);
    }
    void Init(Vector2 start, Vector2 end, Vector2 controlPoint1, Vector2 controlPoint2) {


		float startpos_x = start.x;
		float startpos_y = start.y;
		float controlpos_ax = controlPoint1.x;
		float controlpos_ay = controlPoint1.y;
		float controlpos_bx = controlPoint2.x;
		float controlpos_by = controlPoint2.y;
		float endpos_x = end.x;
		float endpos_y = end.y;

		// Power-basis coefficients, so x(t) = A t^3 + B t^2 + C t + D and y(t) likewise with E..H.
		A = endpos_x - 3*controlpos_bx + 3*controlpos_ax - startpos_x;
		B = 3*controlpos_bx - 6*controlpos_ax + 3*startpos_x;
		C = 3*controlpos_ax - 3*startpos_x;
		D = startpos_x;

		E = endpos_y - 3*controlpos_by + 3*controlpos_ay - startpos_y;
		F = 3*controlpos_by - 6*controlpos_ay + 3*startpos_y;
		G = 3*controlpos_ay - 3*startpos_y;
		H = startpos_y;

    }

    public float BezierFunction(float x)
    {
			// Starting from t = x works because the default curve runs from (0,0) to (1,1).
			float time = x; // Guess
			for(var i = 0; i < refinementIterations; i++)
			{
				var estimatedXFromGuess = xFromT(time);
				var slopeOfGuess = slopeFromT(time);
				//Values under 0.000001 in f(x)=1/x eg are really really high, so we clamp to be a reasonable number.
				slopeOfGuess = Mathf.Clamp(slopeOfGuess, -Bez2D.veryLargeNumber, Bez2D.veryLargeNumber);
				// Newton step: the slope returned is already 1/x'(t), so this divides the error by
				// the derivative.
				time -= (estimatedXFromGuess - x) * (slopeOfGuess);
				//X values must exist in the space 0-1.
				time = Mathf.Clamp(time, 0, 1);
			}
			var estimatedYFromTime = yFromT(time);
      return estimatedYFromTime;
    }

		public float slopeFromT (float t) {
			var deltaBez = 3*A*(t*t) + 2*B*t+C; //derivative provides our slope
			// A zero derivative gives infinity here; the caller clamps it to veryLargeNumber.
			var result = 1 / deltaBez; //to get better results use the inverse of our coordinate derivative

			return result;
		}
		
		public float xFromT (float t) {
			var x = A*(t*t*t) + B*(t*t) + C*t + D; 
			return x;
		}
		
		public float yFromT (float t) {
			var y = E*(t*t*t) + F*(t*t) + G*t + H; 
			return y;
		}

}
