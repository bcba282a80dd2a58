/*
 * Labels a crop frame with its size in unzoomed units. SizeChanged and SetZoom each store their
 * value and rebuild the text, so the calls can come in any order. The same text goes into two text
 * blocks.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Adorners.Frames
{
	/// <summary>
	/// Interaction logic for CropFrame.xaml
	/// </summary>
	public partial class CropFrame : Grid, IAdornerFrame
	{
		/// <summary>
		/// Starts at 1 so that a size given before any SetZoom call is shown unscaled.
		/// </summary>
		private double _zoom = 1;
		private double _width;
		private double _height;

		public CropFrame()
		{
			InitializeComponent();
		}

		public void Attached()
		{
		}

		public void Detached()
		{
		}

		public void SizeChanged(double newWidth, double newHeight)
		{
			_width = newWidth;
			_height = newHeight;
			UpdateText();
		}

		private void UpdateText()
		{
			// Divides by zoom and rounds to whole units, e.g. 300 x 150 at zoom 1.5 gives "200 x
			// 100".
			String s = String.Format("{0} x {1}", (int)Math.Round(_width / _zoom), (int)Math.Round(_height / _zoom));
			sizeTextWhite.Text = s;
			sizeTextBlack.Text = s;
		}

		public void SetZoom(double newZoomLevel)
		{
			_zoom = newZoomLevel;
			UpdateText();
		}
	}
}
