/*
 * Holds the render options, and each setter stores the new value and then raises its change event,
 * so any holder of this same instance can refresh its derived values. Setting ImageWidth or
 * ImageHeight also recomputes AspectRatio from both sizes. LoadDefaults assigns through the
 * setters, so every subscribed handler runs for each default.
 */
using System;

namespace LanbeDex.BraleLor
{
	/// <summary>
	/// Summary description for RayTraceSettings.
	/// </summary>
	[Serializable]
	public class RayTraceSettings
	{
		#region Data members

		private	bool		m_antiAlias;
		private	int			m_subPixels;
		private int			m_imageWidth;
		private int			m_imageHeight;
		private float		m_aspectRatio;
		private int			m_traceLevels;
		private float		m_maxDepth;

		#endregion

		#region Properties
		public bool AntiAlias
		{
			get
			{
				return m_antiAlias;
			}
			set
			{
				m_antiAlias = value;
				if (AntiAliasChanged != null)
				{
					AntiAliasChanged(this, System.EventArgs.Empty);
				}
			}
		}

		public int SubPixels
		{
			get
			{
				return m_subPixels;
			}
			set
			{
				m_subPixels = value;
				if (SubPixelsChanged != null)
				{
					SubPixelsChanged(this, System.EventArgs.Empty);
				}
			}
		}

		public int ImageWidth
		{
			get
			{
				return m_imageWidth;
			}
			set
			{
				m_imageWidth = value;
				// Float division does not throw: while the height is still 0, as when LoadDefaults
				// sets 640 first, the ratio is +Infinity until a height of 480 brings it to 1.333.
				m_aspectRatio = ((float)m_imageWidth / (float)m_imageHeight);
				if (ImageSizeChanged != null)
				{
					ImageSizeChanged(this, System.EventArgs.Empty);
				}
			}
		}

		public int ImageHeight
		{
			get
			{
				return m_imageHeight;
			}
			set
			{
				m_imageHeight = value;
				m_aspectRatio = ((float)m_imageWidth / (float)m_imageHeight);
				if (ImageSizeChanged != null)
				{
					ImageSizeChanged(this, System.EventArgs.Empty);
				}
			}
		}

		public float AspectRatio
		{
			get
			{
				return m_aspectRatio;
			}
		}


		public int TraceLevels
		{
			get
			{
				return m_traceLevels;
			}
			set
			{
				m_traceLevels = value;
				if (TraceLevelsChanged != null)
				{
					TraceLevelsChanged(this, System.EventArgs.Empty);
				}
			}
		}

		public float MaxDepth
		{
			get
			{
				return m_maxDepth;
			}
			set
			{
				m_maxDepth = value;
				if (MaxDepthChanged != null)
				{
					MaxDepthChanged(this, System.EventArgs.Empty);
				}
			}
		}
		#endregion

		#region Events

		/// <summary>
		/// Fired on this object when the value changes, so every holder of it sees the change.
		/// </summary>
		public event System.EventHandler ImageSizeChanged;
		public event System.EventHandler SubPixelsChanged;
		public event System.EventHandler AntiAliasChanged;
		public event System.EventHandler TraceLevelsChanged;
		public event System.EventHandler MaxDepthChanged;

		#endregion

		#region Methods

		/// <summary>
		/// The values the program starts with.
		/// </summary>
		public void LoadDefaults()
		{
			ImageWidth	= 640;
			ImageHeight	= 480;
			// The tracer splits each pixel into the truncated square root of this value per axis:
			// 4 gives a 2 by 2 grid, and 5 also gives 2 by 2.
			SubPixels	= 4;
			AntiAlias	= false;
			TraceLevels	= 10;
			// The tracer skips any shape whose position is farther than this distance from the
			// camera.
			MaxDepth	= 1e6f;
		}

		#endregion
	}
}
