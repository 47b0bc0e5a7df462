using System;
using System.ComponentModel;

namespace LanbeDex.BraleLor
{
	/// <summary>
	/// Vector3f encapsulates both Vectors and Points in three dimensions for use in 3D graphics and modeling.
	/// Operator Overloading is used to provide access to basic vector/Point functionality, allowing vectors and Points
	/// to be manipulated with the standard C# mathematical and assignment operators (+,-,*,/,+=,-=,*=,/=,=)
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[Serializable]
	public class Vector3f : ICloneable
	{
		/// <summary>
		/// The X member of a Vector3f, also addressable as the
		/// position of the point along the x-axis, or the vector's x-component.
		/// </summary>
		public float x;

		/// <summary>
		/// The Y member of a Vector3f, also addressable as the
		/// position of the point along the y-axis, or the vector's y-component.
		/// </summary>
		public float y;

		/// <summary>
		/// The Z member of a Vector3f, also addressable as the
		/// position of the point along the z-axis, or the vector's z-component.
		/// </summary>
		public float z;

		/// <summary>
		/// Returns the magnitude of the vector.
		/// </summary>
		[CategoryAttribute("Stats"), DescriptionAttribute("he magnitude of this vector")]
		public float Magnitude
		{
			// For example (3,4,0) gives 5. MagnitudeSquared avoids the square root when only
			// comparing lengths.
			get { return (float)Math.Sqrt(x * x + y * y + z * z); }
		}

		/// <summary>
		///  Returns the magnitude-squared of the vector
		/// </summary>
		[DescriptionAttribute("The magnitude-squared of this vector.")]
		[CategoryAttribute("Stats")]
		public float MagnitudeSquared
		{ get { return x * x + y * y + z * z; } }

		/// <summary>
		/// X coordinate of vector
		/// </summary>
		[CategoryAttribute("General"), DescriptionAttribute("X coordinate of vector")]
		public float X
		{
			// These properties wrap the public fields so the property grid can show and edit each
			// coordinate.
			get { return x; }
			set { x = value; }
		}

		/// <summary>
		/// Y coordinate of vector
		/// </summary>
		[CategoryAttribute("General"), DescriptionAttribute("Y coordinate of vector")]
		public float Y
		{
			get { return y; }
			set { y = value; }
		}
	
		/// <summary>
		/// Z coordinate of vector
		/// </summary>
		[CategoryAttribute("General"), DescriptionAttribute("Z coordinate of vector")]
		public float Z
		{
			get { return z; }
			set { z = value; }
		}

		/// <summary>
		/// This constructor builds a null vector (x, y, z = 0.0f)
		/// </summary>
		public Vector3f()
		{
			x = y = z = 0.0f;
		}

		/// <summary>
		/// Constructs a Vector aligned with the three points specified.
		/// </summary>
		/// <param name="x">X-coordinate of vector</param>
		/// <param name="y">Y-coordinate of vector</param>
		/// <param name="z">Z-coordinate of vector</param>
		public Vector3f(float x, float y, float z)
		{
			this.x = x; this.y = y; this.z = z;
		}

		/// <summary>
		/// Constructor which takes a float[] with three elements. Used for
		/// float[]-->Vector3f conversion.
		/// </summary>
		/// <param name="XYZ"></param>
		public Vector3f(float[] XYZ)
		{
			// The array must hold at least three elements; only the first three are read and any
			// extra are ignored.
			x = XYZ[0];
			y = XYZ[1];
			z = XYZ[2];
		}


		/// <summary>
		/// Normalize(void) normalizes the vector in place basically it serves
		/// as 'v = v / Magnitude(v)'. The Static member function is nearly
		/// identical to this member function, but rather than modify the
		/// vector in-situ, it returns a new vector, normalized (but does not
		/// modify the original vector).
		/// </summary>
		public void Normalize()
		{
			float m2 = x * x + y * y + z * z;
			// Skips the square root when the length is already exactly one, and leaves a zero
			// vector unchanged instead of dividing by zero, which would fill it with NaN. Only
			// exact equality counts, so 0.9999999 is still divided.
			if (m2 == 1.0 || m2 == 0.0) return;
			float m = (float)Math.Sqrt(m2);
			x /= m; y /= m; z /= m;
		}

		/// <summary>
		/// Static member function that returns a new vector.
		/// </summary>
		/// <param name="Vector">Vector to normalize.</param>
		/// <returns>Normalized vector.</returns>
		public static Vector3f Normalize(Vector3f Vector)
		{
			// Cloning first keeps the argument unchanged, because the instance Normalize works in
			// place.
			Vector3f v = (Vector3f)Vector.Clone();
			v.Normalize();
			return v;
		}

		/// <summary>
		/// The static member function Cross(Vector1, Vector2) returns a new vector whose direction is orthogonal
		/// to Vector1 & Vector2, and which is the cross product of these two vectors.
		/// </summary>
		/// <param name="Vector1">Vector3f</param>
		/// <param name="Vector2">Vector3f</param>
		/// <returns>New vector orthogonal to all vector arguments passed.</returns>
		public static Vector3f Cross(Vector3f Vector1, Vector3f Vector2)
		{
			// The result is (y1*z2 - z1*y2, z1*x2 - x1*z2, x1*y2 - y1*x2); for example (1,0,0) x
			// (0,1,0) gives (0,0,1). Swapping the arguments negates the result.
			Vector3f v = new Vector3f(Vector1.y * Vector2.z - Vector1.z * Vector2.y,
				Vector1.z * Vector2.x - Vector1.x * Vector2.z,
				Vector1.x * Vector2.y - Vector1.y * Vector2.x);
			return v;
		}
		
		/// <summary>
		/// The static member function Normal() Calculates the normal of three points.
		/// </summary>
		/// <param name="V1">First vertex</param>
		/// <param name="V2">Second vertex</param>
		/// <param name="V3">Third vertex</param>
		/// <returns>Vector normal to the three vertices</returns>
		public static Vector3f Normal(Vector3f V1, Vector3f V2, Vector3f V3)
		{
			Vector3f vector1 = V2 - V1; //calculates 1st vector of triangle;
			Vector3f vector2 = V3 - V1; //calculates 2nd vector of triangle;

			// Cross here modifies vector1 in place, so vector1 holds the cross product after this
			// call. Swapping V2 and V3 flips the normal's direction.
			vector1.Cross(vector2);					//calculates the cross product of the two vectors;
			// Degenerate triangles with collinear or repeated vertices give a zero cross product,
			// which Normalize leaves as a zero vector.
			vector1.Normalize();						//normalizes the normal to length of one.

			return vector1;
		}

		/// <summary>
		/// Scalar product of two vectors.
		/// </summary>
		/// <param name="Vector1">First vector.</param>
		/// <param name="Vector2">Second vector.</param>
		/// <returns>Scalar product (inner product) of the two vectors.</returns>
		public static float Dot(Vector3f Vector1, Vector3f Vector2)
		{
			return Vector1.x * Vector2.x + Vector1.y * Vector2.y + Vector1.z * Vector2.z;
		}

		/// <summary>
		/// Calculates cross product of this Vector and Vector2.
		/// Equivalent to:
		/// Vector1 = Vector3f::Cross(Vector1, Vector2);
		/// </summary>
		/// <param name="Vector2"></param>
		public void Cross(Vector3f Vector2)
		{
			// All three results are computed into locals before any field is written, because each
			// formula reads the old x, y and z; writing x first would corrupt y and z.
			float x_ = y * Vector2.z - z * Vector2.y;
			float y_ = z * Vector2.x - x * Vector2.z;
			float z_ = x * Vector2.y - y * Vector2.x;

			x = x_;
			y = y_;
			z = z_;
		}

		/// <summary>
		/// Vector addition operator
		/// </summary>
		/// <param name="Vector1">Vector3f</param>
		/// <param name="Vector2">Vector3f</param>
		/// <returns></returns>
		public static Vector3f operator +(Vector3f Vector1, Vector3f Vector2)
		{
			return new Vector3f(Vector1.x + Vector2.x,
				Vector1.y + Vector2.y,
				Vector1.z + Vector2.z);
		}

		/// <summary>
		/// Explicit negation operator.
		/// </summary>
		/// <param name="Vector">Vector3f</param>
		/// <returns>Vector3f</returns>
		public static Vector3f operator -(Vector3f Vector)
		{
			return new Vector3f(-Vector.x, -Vector.y, -Vector.z);
		}
		/// <summary>
		/// Standard vector subtraction operator.
		/// </summary>
		/// <param name="Vector1">Vector3f</param>
		/// <param name="Vector2">Vector3f</param>
		/// <returns>Vector3f - difference of two vectors</returns>
		public static Vector3f operator -(Vector3f Vector1, Vector3f Vector2)
		{
			return new Vector3f(Vector1.x - Vector2.x, Vector1.y - Vector2.y, Vector1.z - Vector2.z);
		}

		/// <summary>
		/// Vector-Constant multiplication.
		/// </summary>
		/// <param name="Vector">Vector3f</param>
		/// <param name="Scalar">float</param>
		/// <returns>Vector3f - each component scaled by constant</returns>
		public static Vector3f operator *(Vector3f Vector, float Scalar) 
		{
			return new Vector3f(Vector.x * Scalar, Vector.y * Scalar, Vector.z * Scalar);
		}

		/// <summary>
		/// Vector-Constant division.
		/// </summary>
		/// <param name="Vector">Vector3f</param>
		/// <param name="Scalar">float</param>
		/// <returns>Vector3f - each component scaled by constant</returns>
		public static Vector3f operator /(Vector3f Vector, float Scalar)
		{
			// Dividing by zero yields infinities or NaN, not an exception, since these are float
			// operations.
			return new Vector3f(Vector.x / Scalar, Vector.y / Scalar, Vector.z / Scalar);
		}
		
		/// <summary>
		/// Calculates angle between two vectors.
		/// A.B = cos(angle) ->  inv_cos(A.B) = angle
		/// </summary>
		/// <param name="Vector1">First vector.</param>
		/// <param name="Vector2">Second vector.</param>
		/// <returns>Angle, in radians, between the two vectors.</returns>
		public static float AngleRadians(Vector3f Vector1, Vector3f Vector2)
		{
			float dot = Dot(Vector1, Vector2);						//calculate dot-product
			float len = (Vector1.Magnitude * Vector2.Magnitude);	//lengths of two vectors multiplied

			// Acos is only defined on [-1, 1]; rounding can push dot/len just past 1 or -1 for
			// parallel or opposite vectors, so it is clamped. A zero-length vector makes len zero
			// and gives NaN.
			double angle = Math.Acos(Math.Max(-1.0, Math.Min(1.0, dot / len)));

			// A NaN angle, from a zero-length input, is reported as zero.
			if (Double.IsNaN(angle))
			{
				return 0;
			}
			return (float)angle;
		}

		/// <summary>
		/// Adds a vector to the callee (this).
		/// </summary>
		/// <param name="Vector">Vector3f</param>
		public void Add(Vector3f Vector)
		{
			x += Vector.x;
			y += Vector.y;
			z += Vector.z;
		}

		/// <summary>
		/// Adds a constant to every element of the callee (this).
		/// </summary>
		/// <param name="Constant">float</param>
		public void Add(float Constant)
		{
			// Adds the same constant to each component, which shifts a point diagonally rather
			// than scaling the vector.
			x += Constant;
			y += Constant;
			z += Constant;
		}

		/// <summary>
		/// Subtracts a vector from the callee (this).
		/// </summary>
		/// <param name="Vector">Vector3f</param>
		public void Subtract(Vector3f Vector)
		{
			x -= Vector.x;
			y -= Vector.y;
			z -= Vector.z;
		}

		
		/// <summary>
		/// Subtracts a constant to every element of the callee (this).
		/// </summary>
		/// <param name="Constant">float</param>
		public void Subtract(float Constant)
		{
			x -= Constant;
			y -= Constant;
			z -= Constant;
		}


		/// <summary>
		/// Multiplies callee (this) by a constant.
		/// </summary>
		/// <param name="Scalar">float</param>
		public void Multiply(float Scalar)
		{
			x *= Scalar;
			y *= Scalar;
			z *= Scalar;
		}

		/// <summary>
		/// Divides callee (this) by a constant.
		/// </summary>
		/// <param name="Scalar">float</param>
		public void Divide(float Scalar)
		{
			// As with the division operator, a zero scalar produces infinities or NaN rather than
			// throwing.
			x /= Scalar;
			y /= Scalar;
			z /= Scalar;
		}

		/// <summary>
		/// Print out the Vector3f in a flat text format.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// One decimal place per component, so (0.04, 1.25, 2) prints as [0.0 1.3 2.0] or
			// similar rounding; the text is for display, not round-tripping.
			return String.Format("[{0:F1} {1:F1} {2:F1}]", x, y, z);
		}

		/// <summary>
		/// Return a copy of this Vector3f.
		/// </summary>
		/// <returns></returns>
		public object Clone()
		{
			// Returns a new independent instance; since Vector3f is a class, plain assignment
			// would share one object instead.
			return new Vector3f(x, y, z);
		}
	}
}
