using System.Windows;

namespace Adorners
{
	// Definition of a cursor type
	public enum CursorType
	{
		None,
		Default,
		SystemArrow,
		/// <summary>
		/// CursorPlane.Show throws for SystemEraser.
		/// </summary>
		SystemEraser,
		SystemHand,
		SystemIBeam,
		SystemSizeNS,
		SystemSizeWE,
		SystemStylus,
		SystemWait,
		Size,
		Rotate,
		Move,
		Brush,
		SelectionBrush,
		Crosshair,
		MarkerSelect,
	}

	// Definition of a frame adorner
	public interface IAdornerFrame
	{
		/// <summary>
		/// Called when a frame is placed on or removed from an adorned object.
		/// </summary>
		void Attached();
		void Detached();
		/// <summary>
		/// Zoom is the canvas scale; crop frames divide displayed sizes by it.
		/// </summary>
		void SetZoom(double newZoomLevel);
		void SizeChanged(double newWidth, double newHeight);
	}

	// Definition of an object that can be adorned
	public interface IAdornedObject
	{
		double Angle { get; set; }
		double X { get; set; }
		double Y { get; set; }
		double ObjectWidth { get; set; }
		double ObjectHeight { get; set; }
	}

	// Definition of the cursor controller
	public interface ICursor
	{
		void Show(CursorType type);
		void SetSize(double width, double height);
		void SetPos(double x, double y);
		void SetAngle(double angleDegrees);
		/// <summary>
		/// Multiplies the size given to SetSize when the drawn cursor is sized.
		/// </summary>
		double Zoom { get; set; }
	}
}
