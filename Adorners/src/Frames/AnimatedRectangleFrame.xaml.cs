/*
 * Frame element whose IAdornerFrame methods all do nothing, so size, zoom, attach and detach calls
 * leave the markup loaded by InitializeComponent unchanged.
 */
using System.Windows;
using System.Windows.Controls;

namespace Adorners.Frames
{
	/// <summary>
	/// Interaction logic for AnimatedRectangleFrame.xaml
	/// </summary>
	public partial class AnimatedRectangleFrame : Grid , IAdornerFrame
	{
		public AnimatedRectangleFrame()
		{
			InitializeComponent();
		}

		public void SizeChanged(double newWidth, double newHeight)
		{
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
