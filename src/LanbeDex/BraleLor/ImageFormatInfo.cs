/*
 * Pairs a filter string with an ImageFormat, both stored exactly as passed to the constructor.
 */
using System.Drawing.Imaging;

namespace LanbeDex.BraleLor
{
	/// <summary>
	/// Summary description for ImageFormatInfo.
	/// </summary>
	public struct ImageFormatInfo
	{
		public string 			Filter;
		public ImageFormat 		Format;

		public ImageFormatInfo(string Filter, ImageFormat Format)
		{
			this.Filter = Filter;
			this.Format = Format;
		}
	}
}
