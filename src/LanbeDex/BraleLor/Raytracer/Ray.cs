/*
 * Pairs a start point with a direction that the constructor brings to unit length, which the
 * sphere hit tests rely on.
 */
using System;

namespace LanbeDex.BraleLor.Raytracer
{
	#region Ray
	/// <summary>
	/// Summary description for Ray.
	/// </summary>
	public struct Ray
	{
		#region Data

		public Vector3f Start;
		public Vector3f Direction;

		#endregion

		public Ray(Vector3f StartPosition, Vector3f UnitDirection)
		{
			this.Start = StartPosition;
			this.Direction = UnitDirection;
			if (UnitDirection.Magnitude != 1.0f)
			{
				Direction.Normalize();
			}
		}

	}
	#endregion
}
