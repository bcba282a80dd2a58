/*
 * Keeps a clip rectangle matching the frame's size, offset by a fixed 6 units, and ignores zoom,
 * attach and detach.
 */
using System.Windows;
using System.Windows.Controls;

namespace Adorners.Frames
{
	/// <summary>
	/// Interaction logic for GlassFrame.xaml
	/// </summary>
	public partial class GlassFrame : UserControl , IAdornerFrame
	{
		/// <summary>
		/// The origin stays at 6,6, and only width and height are replaced on each resize.
		/// </summary>
		private Rect _borderClipRect = new Rect(6, 6 , 0 , 0);

		public GlassFrame()
		{
			InitializeComponent();
		}

		public void SizeChanged(double newWidth, double newHeight)
		{
			_borderClipRect.Width = newWidth;
			_borderClipRect.Height = newHeight;

			// Rect is a struct, so the edited copy must be assigned back for the clip to change.
			borderClip.Rect = _borderClipRect;
		}

		public void Attached()
		{
		}

		public void Detached()
		{
		}

		public void SetZoom(double newZoomLevel)
		{
		}
	}
}
