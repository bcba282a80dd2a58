/*
 * Switches between cursor shapes drawn in this control's markup and standard WPF cursors, based on
 * the CursorType passed to Show. Show records which drawn element is visible and which translate
 * and rotate transforms go with it. SetPos, SetAngle, SetSize and Zoom then act only on that
 * recorded element, so they do nothing until Show selects a drawn shape. While a drawn shape is
 * shown, the element given to SetSystemCursorElement gets Cursors.None, which hides the system
 * pointer. Show does not reapply the size, so call SetSize or set Zoom after switching.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Adorners
{
	/// <summary>
	/// Interaction logic for CursorPlane.xaml
	/// </summary>
	public partial class CursorPlane : UserControl , ICursor
	{
		private FrameworkElement _currentCursor;
		private RotateTransform _rotate;
		private TranslateTransform _translate;
		private double _zoomLevel = 1;
		private double _currentWidth = 1;
		private double _currentHeight = 1;
		private CursorType _currentCursorType;
		private bool _cursorSetOnce;
		private FrameworkElement _systemCursorElement;
		/// <summary>
		/// Only Left and Top are ever set, so Right and Bottom stay 0 and the same struct is reused
		/// on every resize.
		/// </summary>
		private Thickness _sizeThickness;

		public CursorPlane()
		{
			InitializeComponent();
		}

		public void SetSystemCursorElement(FrameworkElement element)
		{
			_systemCursorElement = element;
		}

		public void Show(CursorType type)
		{
			// The enum default is None, so without _cursorSetOnce the first Show(None) would
			// return early and leave the system cursor unset.
			if (_currentCursorType == type && _cursorSetOnce)
				return;

			_cursorSetOnce = true;

			// Hides the previous drawn shape so that only one is visible at a time.
			if (_currentCursor != null)
				_currentCursor.Visibility = Visibility.Collapsed;

			// Cleared so that for system cursor types SetPos, SetAngle and UpdateSize hit their
			// null checks and return.
			_currentCursor = null;
			_translate = null;
			_rotate = null;
			_currentCursorType = type;

			// Drawn types keep this value, so the system pointer is hidden under the drawn shape.
			Cursor sysCursor = Cursors.None;

			switch (type)
			{
				case CursorType.None:
					sysCursor = Cursors.None;
					break;

				case CursorType.Default:
				case CursorType.SystemArrow:
					sysCursor = Cursors.Arrow;
					break;

				case CursorType.SystemHand:
					sysCursor = Cursors.Hand;
					break;

				case CursorType.SystemIBeam:
					sysCursor = Cursors.IBeam;
					break;

				case CursorType.SystemSizeNS:
					sysCursor = Cursors.SizeNS;
					break;

				case CursorType.SystemSizeWE:
					sysCursor = Cursors.SizeWE;
					break;

				case CursorType.SystemWait:
					sysCursor = Cursors.Wait;
					break;

				case CursorType.SystemStylus:
					sysCursor = Cursors.Pen;
					break;

				case CursorType.Size:
					_currentCursor = pathSize;
					_translate = pathSizeTranslate;
					_rotate = pathSizeRotate;
					break;

				case CursorType.Rotate:
					_currentCursor = pathRotate;
					_translate = pathRotateTranslate;
					_rotate = pathRotateRotate;
					break;

				// Move and the cases below get no rotate transform, so SetAngle has no effect on
				// them.
				case CursorType.Move:
					_currentCursor = pathMove;
					_translate = pathMoveTranslate;
					break;

				case CursorType.Brush:
					_currentCursor = paneBrush;
					_translate = pathBrushTranslate;
					break;

				case CursorType.SelectionBrush:
					_currentCursor = paneSelectionBrush;
					_translate = pathSelectionBrushTranslate;
					break;

				case CursorType.Crosshair:
					_currentCursor = pathCrosshair;
					_translate = pathCrosshairTranslate;
					break;

				case CursorType.MarkerSelect:
					_currentCursor = paneMarkerSelect;
					_translate = paneMarkerSelectTranslate;
					break;

				default:
					// SystemEraser has no case here, as WPF has no eraser cursor, and ends up in this throw.
					throw new ArgumentException("Unknown cursor type: " + type.ToString());
			}

			if (_currentCursor != null)
				_currentCursor.Visibility = Visibility.Visible;

			// If no element has been set, system cursor types change nothing on screen.
			if (_systemCursorElement != null)
				_systemCursorElement.Cursor = sysCursor;

		}

		public void SetSize(double width, double height)
		{
			_currentWidth = width;
			_currentHeight = height;
			UpdateSize();
		}

		public double Zoom
		{
			get { return _zoomLevel; }
			set
			{
				_zoomLevel = value;
				UpdateSize();
			}
		}

		/// <summary>
		/// Scales the base size by zoom and uses negative margins to centre the shape on its
		/// translated point, e.g. 20 x 10 at zoom 2 gives 40 x 20 with margins of -20 and -10.
		/// </summary>
		private void UpdateSize()
		{
			if (_currentCursor == null)
				return;

			double w = _currentWidth * _zoomLevel;
			double h = _currentHeight * _zoomLevel;

			_currentCursor.Width = w;
			_currentCursor.Height = h;

			_sizeThickness.Left = -w / 2.0;
			_sizeThickness.Top = -h / 2.0;

			_currentCursor.Margin = _sizeThickness;
		}

		public void SetPos(double x , double y)
		{
			if (_translate == null)
				return;

			_translate.X = x;
			_translate.Y = y;
		}

		public void SetAngle(double angleDegrees)
		{
			if (_rotate == null)
				return;

			_rotate.Angle = angleDegrees;
		}
	}
}
