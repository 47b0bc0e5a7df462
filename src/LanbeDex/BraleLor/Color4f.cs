/*
 * Keeps an RGB color as three float channels, nominally 0 to 1, and converts it to and from
 * System.Drawing.Color through SysColor. The operators clone the left operand and change the copy,
 * so neither operand is altered. Add, Subtract, Multiply and Divide change this instance in place.
 * Channels can leave 0..1 during arithmetic and are pulled back only by Clamp, which the SysColor
 * getter calls.
 */
using System;
using System.Drawing;
using System.ComponentModel;

namespace LanbeDex.BraleLor
{
	#region Color4f
	[ TypeConverterAttribute(typeof(ExpandableObjectConverter))]
	[System.Serializable()]
	public class Color4f : 	ICloneable
	{
		#region Data members

		public float	Red;
		public float	Green;
		public float	Blue;
		#endregion

		#region Properties

		[CategoryAttribute("General")]
		[DescriptionAttribute("Color")]
		public Color SysColor
		{
			get
			{
				// Clamping writes back to the fields, so just reading SysColor changes any
				// out-of-range channel of this instance.
				Clamp();
				// Each channel is scaled by 255 and truncated, not rounded, so 0.5 gives 127;
				// alpha is fixed at 255.
				return Color.FromArgb(255, 
					(int)(Red 		* 255.0), 
					(int)(Green 	* 255.0), 
					(int)(Blue 		* 255.0));
			}
			set
			{
				// Byte 255 maps to 1.0 and 128 to about 0.502; the incoming alpha is dropped.
				Red = (float)value.R / 255.0f;
				Green = (float)value.G / 255.0f;
				Blue = (float)value.B / 255.0f;
			}
		}

		#endregion

		#region Construction

		public Color4f()
		{
			Red = Green = Blue = 0;
		}

		public Color4f(float Red, float Green, float Blue) 
		{
			this.Red = Red;
			this.Green = Green;
			this.Blue = Blue;
		}

		#endregion

		#region operators

		public static Color4f operator+(Color4f C1, Color4f C2)
		{
			return new Color4f(C1.Red + C2.Red, C1.Green + C2.Green, C1.Blue + C2.Blue);
		}

		public static Color4f operator+(Color4f C1, float Intensity)
		{
			// Cloning keeps C1 unchanged; the intensity is added to every channel of the copy, so
			// (0.2, 0.4, 0.6) + 0.1 gives (0.3, 0.5, 0.7).
			Color4f	Result = (Color4f)C1.Clone();
			Result.Red += Intensity;
			Result.Green += Intensity;
			Result.Blue += Intensity;
			return Result;
		}

		public static Color4f operator-(Color4f C1, Color4f C2)
		{
			return new Color4f(C1.Red - C2.Red, C1.Green - C2.Green, C1.Blue - C2.Blue);
		}

		public static Color4f operator-(Color4f C1, float Intensity)
		{
			Color4f	Result = (Color4f)C1.Clone();
			Result.Red -= Intensity;
			Result.Green -= Intensity;
			Result.Blue -= Intensity;
			return Result;
		}

		public static Color4f operator*(Color4f C, float Scale)
		{
			Color4f	Result		= (Color4f)C.Clone();
			Result.Red 			*= Scale;
			Result.Green 		*= Scale;
			Result.Blue	 		*= Scale;
			return Result;
		}

		/// <summary>
		/// Channels multiply pairwise, so (1, 0.5, 0) times (0.5, 0.5, 0.5) gives (0.5, 0.25, 0).
		/// </summary>
		public static Color4f operator*(Color4f C, Color4f ColorScale)
		{
			Color4f	Result		= (Color4f)C.Clone();
			Result.Red 			*= ColorScale.Red;
			Result.Green 		*= ColorScale.Green;
			Result.Blue	 		*= ColorScale.Blue;
			return Result;
		}

		/// <summary>
		/// Float division does not throw: a zero Scale gives infinite or NaN channels.
		/// </summary>
		public static Color4f operator/(Color4f C, float Scale)
		{
			Color4f	Result	= (Color4f)C.Clone();
			Result.Red 		/= Scale;
			Result.Green 	/= Scale;
			Result.Blue	 	/= Scale;
			return Result;
		}

		public static implicit operator Color4f(Color Color)
		{
			Color4f	NewColor	= new Color4f();
			// Going through the SysColor setter keeps the 0..255 to 0..1 scaling in one place.
			NewColor.SysColor	= Color;

			return NewColor;
		}

		public static implicit operator System.Drawing.Color(Color4f Color)
		{
			// Convert from float class to System.Drawing.Color class

			return Color.SysColor;
		}
	
		#endregion

		#region Public Methods

		public void Add(Color4f		Color)
		{
			Red 		+= Color.Red;
			Green 		+= Color.Green;
			Blue 		+= Color.Blue;
		}

		public void Add(float Val)
		{
			Red 		+= Val;
			Green 		+= Val;
			Blue 		+= Val;
		}

		public void Subtract(Color4f Color)
		{
			Red 		-= Color.Red;
			Green 		-= Color.Green;
			Blue 		-= Color.Blue;
		}


		public void Multiply(float	Scale)
		{
			Red 		*= Scale;
			Green 		*= Scale;
			Blue	 	*= Scale;
		}

		public void Multiply(Color4f Color)
		{
			Red 		*= Color.Red;
			Green 		*= Color.Green;
			Blue	 	*= Color.Blue;
		}


		public void Divide(float	Scale)
		{
			Red 		/= Scale;
			Green 		/= Scale;
			Blue	 	/= Scale;
		}


		/// <summary>
		/// Each channel is limited to 0..1 on its own; a NaN channel fails both tests and stays
		/// NaN.
		/// </summary>
		public void Clamp()
		{
			if (Red > 1.0)
			{
				Red = 1.0f;
			}
			else if (Red < 0.0)			
			{
				Red = 0;
			}
			if (Blue > 1.0)
			{
				Blue = 1.0f;
			}
			else if (Blue < 0.0)			
			{
				Blue = 0;
			}
			if (Green > 1.0)
			{
				Green = 1.0f;
			}
			else if (Green < 0.0)			
			{
				Green = 0;			
			}
		}

		/// <summary>
		/// Same per-channel limit with caller bounds; the upper test runs first, so Min is expected
		/// not to exceed Max.
		/// </summary>
		public void Clamp(float Min, float Max)
		{
			if (Red > Max)
			{
				Red = Max;
			}
			else if (Red < Min)			
			{
				Red = Min;
			}
			if (Blue > Max)
			{
				Blue = Max;
			}
			else if (Blue < Min)			
			{
				Blue = Min;
			}
			if (Green > Max)
			{
				Green = Max;
			}
			else if (Green < Min)			
			{
				Green = Min;			
			}
		}
		#endregion

		#region Overrides

		public override bool Equals(object obj)
		{
			if (obj is Color4f)
			{
				Color4f Col	= (Color4f)obj;
				return (this == Col);
			}
			return false;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode ();
		}
		
		public override string ToString()
		{
			return String.Format("{0:F1} {1:F1} {2:F1}]",Red, Green, Blue);
		}
		#endregion

		#region ICloneable

		/// <summary>
		/// Returns a new instance with the same three channel values; there are no reference fields
		/// to share.
		/// </summary>
		public object Clone()
		{
			Color4f	Color	= new Color4f(Red, Green, Blue);
			return Color;
		}
		#endregion
	}
	#endregion

}
