/*
 * Point marker frame whose IAdornerFrame methods are all empty, so nothing here changes its look
 * after construction.
 */
using System.Windows;
using System.Windows.Controls;

namespace Adorners.Frames
{
	/// <summary>
	/// Interaction logic for PointFrame.xaml
	/// </summary>
	public partial class PointFrame : Grid, IAdornerFrame
	{
		public PointFrame()
		{
			InitializeComponent();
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

		public void SizeChanged(double newWidth, double newHeight)
		{
		}
	}
}
