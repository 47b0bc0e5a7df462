/*
 * Holds a width and height as plain fields; ToString joins them with " x ", so 640 and 480 give
 * "640 x 480".
 */
namespace LanbeDex.BraleLor
{
	/// <summary>
	/// Summary description for ImageSize.
	/// </summary>
	public struct ImageSize
	{
		public int		Width;
		public int		Height;

		public ImageSize(int Width, int Height)
		{
			this.Width 		= Width;
			this.Height 	= Height;
		}

		public override string ToString()
		{
			return this.Width.ToString() + " x " + this.Height.ToString();
		}
	}
}
