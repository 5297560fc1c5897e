/*
 * Owner-drawn progress bar that keeps Value between Minimum and Maximum. The Value setter rejects
 * out-of-range input, the bound setters drag the other bound and the value along, and the step
 * methods clamp. OnPaint turns the value into a fill width, paints it solid or as a gradient, adds
 * Dashed separators, then the border.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace SyviTec.GUIViewAndController.GUI.Controls
{
	[Description("Color Progress Bar")]
	[ToolboxBitmap(typeof(ProgressBar))]
	public class ColorProgressBar : Control
	{
		public enum FillStyles
		{
			Solid = 0,
			Dashed = 1
		}

		/// <summary>
		/// Defaults give a 0..100 range that advances 10 per step.
		/// </summary>
		private int _value;
		private int _minimum;
		private int _maximum = 100;
		private int _step = 10;
		private Color _barColor;
		private Color _barBgColor;
		private bool _useGradient;
		private FillStyles _fillStyle = FillStyles.Solid;
		private Color _borderColor = Color.Black;
		private IContainer components = null;

		public ColorProgressBar() : this(Color.FromArgb(255, 128, 128), 0)
		{
		}

		public ColorProgressBar(Color barColor, int value = 0)
		{
			_barColor = barColor;
			_value = value;
			Size = new Size(150, 15);
			// DoubleBuffer with AllPaintingInWmPaint draws each frame off-screen in one pass to
			// avoid flicker. ResizeRedraw repaints on resize, so the fill width is recomputed.
			SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
		}

		[Description("ColorProgressBar background color")]
		[Category("ColorProgressBar")]
		public Color BackgroundColor
		{
			get { return _barBgColor; }
			set
			{
				_barBgColor = value;
				Invalidate();
			}
		}

		[Description("ColorProgressBar color")]
		[Category("ColorProgressBar")]
		public Color BarColor
		{
			get { return _barColor; }
			set
			{
				_barColor = value;
				Invalidate();
			}
		}

		[Description("ColorProgressBar fill style")]
		[Category("ColorProgressBar")]
		public FillStyles FillStyle
		{
			get { return _fillStyle; }
			set
			{
				_fillStyle = value;
				Invalidate();
			}
		}

		[Description("The current value for the ColorProgressBar, in the range specified by the Minimum and Maximum properties.")]
		[Category("ColorProgressBar")]
		[RefreshProperties(RefreshProperties.All)]
		public int Value
		{
			get { return _value; }
			set
			{
				if (value < _minimum)
				{
					throw new ArgumentException("'" + value + "' is not a valid value for 'Value'.\n'Value' must be between 'Minimum' and 'Maximum'.");
				}
				if (value > _maximum)
				{
					throw new ArgumentException("'" + value + "' is not a valid value for 'Value'.\n'Value' must be between 'Minimum' and 'Maximum'.");
				}
				_value = value;
				Invalidate();
			}
		}

		[Description("The lower bound of the range this ColorProgressbar is working with.")]
		[Category("ColorProgressBar")]
		[RefreshProperties(RefreshProperties.All)]
		public int Minimum
		{
			get { return _minimum; }
			set
			{
				_minimum = value;
				if (_minimum > _maximum)
				{
					_maximum = _minimum;
				}
				if (_minimum > _value)
				{
					_value = _minimum;
				}
				Invalidate();
			}
		}

		[Description("The uppper bound of the range this ColorProgressbar is working with.")]
		[Category("ColorProgressBar")]
		[RefreshProperties(RefreshProperties.All)]
		public int Maximum
		{
			get { return _maximum; }
			set
			{
				_maximum = value;
				if (_maximum < _value)
				{
					_value = _maximum;
				}
				if (_maximum < _minimum)
				{
					_minimum = _maximum;
				}
				Invalidate();
			}
		}

		[Description("The amount to jump the current value of the control by when the Step() method is called.")]
		[Category("ColorProgressBar")]
		public int Step
		{
			get { return _step; }
			set
			{
				_step = value;
				Invalidate();
			}
		}

		[Description("The border color of ColorProgressBar")]
		[Category("ColorProgressBar")]
		public Color BorderColor
		{
			get { return _borderColor; }
			set
			{
				_borderColor = value;
				Invalidate();
			}
		}

		public bool UseGradient
		{
			get { return _useGradient; }
			set
			{
				_useGradient = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Advances by Step but never past Maximum: value 95 with step 10 ends at 100, and a value
		/// already at Maximum stays there.
		/// </summary>
		public void PerformStep()
		{
			if (_value < _maximum)
			{
				_value = Math.Min(_value + _step, _maximum);
			}
			else
			{
				_value = _maximum;
			}
			Invalidate();
		}

		/// <summary>
		/// Mirror of PerformStep toward Minimum: value 5 with step 10 ends at 0 on the default
		/// range.
		/// </summary>
		public void PerformStepBack()
		{
			if (_value > _minimum)
			{
				_value = Math.Max(_value - _step, _minimum);
			}
			else
			{
				_value = _minimum;
			}
			Invalidate();
		}

		public void Increment(int value)
		{
			if (_value < _maximum)
			{
				_value = Math.Min(_value + value, _maximum);
			}
			else
			{
				_value = _maximum;
			}
			Invalidate();
		}

		public void Decrement(int value)
		{
			if (_value > _minimum)
			{
				_value = Math.Max(_value - value, _minimum);
			}
			else
			{
				_value = _minimum;
			}
			Invalidate();
		}

		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			DoubleBuffered = true;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (IsDisposed)
			{
				return;
			}

			var backgroundBrush = new SolidBrush(_barBgColor);
			e.Graphics.FillRectangle(backgroundBrush, ClientRectangle);
			backgroundBrush.Dispose();

			// An empty range or a value at the minimum draws only the background and border. The
			// range check also stops the division below from dividing by zero.
			if (_maximum == _minimum || _value == _minimum)
			{
				DrawBorder(e.Graphics);
				return;
			}

			// Multiplying before dividing keeps integer precision: Width 150 and value 50 on
			// 0..100 give 150 * 50 / 100 = 75 pixels.
			int fillWidth = Width * (_value - _minimum) / (_maximum - _minimum);
			// Small values can round down to nothing. Width 150 with value 1 on 0..200 gives 0, so
			// only the border is drawn.
			if (fillWidth == 0)
			{
				DrawBorder(e.Graphics);
				return;
			}

			if (_useGradient)
			{
				PaintGradientRectangle(fillWidth, e);
			}
			else
			{
				PaintSolidRectangle(fillWidth, e);
			}
			PaintSeparators(fillWidth, e);
			DrawBorder(e.Graphics);
		}

		private void PaintSolidRectangle(int fillWidth, PaintEventArgs e)
		{
			var fillRectangle = new Rectangle(0, 0, fillWidth, Height);
			var barBrush = new SolidBrush(_barColor);
			e.Graphics.FillRectangle(barBrush, fillRectangle);
			barBrush.Dispose();
		}

		/// <summary>
		/// Splits the fill into halves. The top shades from a darker bar colour at the edge to the
		/// bar colour at the middle, and the bottom mirrors it.
		/// </summary>
		private void PaintGradientRectangle(int fillWidth, PaintEventArgs e)
		{
			Color darkColor = ControlPaint.Dark(_barColor);
			var topRectangle = new Rectangle(0, 0, fillWidth, Height / 2);
			var bottomRectangle = new Rectangle(0, Height / 2, fillWidth, Height / 2);

			var gradientBrush = new LinearGradientBrush(new Point(0, 0), new Point(0, Height / 2), darkColor, _barColor);
			e.Graphics.FillRectangle(gradientBrush, topRectangle);
			gradientBrush.Dispose();

			gradientBrush = new LinearGradientBrush(new Point(0, Height / 2 - 1), new Point(0, Height), _barColor, darkColor);
			e.Graphics.FillRectangle(gradientBrush, bottomRectangle);
			gradientBrush.Dispose();
		}

		/// <summary>
		/// Separators are spaced at 67% of Height, truncated, and drawn only in Dashed style.
		/// Height 15 gives 10-pixel spacing, so a 75-pixel fill gets 7 lines at x = 10, 20 ... 70.
		/// </summary>
		private void PaintSeparators(int fillWidth, PaintEventArgs e)
		{
			int separatorStep = (int)(Height * 0.67);
			int separatorCount = fillWidth / separatorStep;
			Color separatorColor = ControlPaint.LightLight(_barColor);

			if (_fillStyle == FillStyles.Dashed)
			{
				using (var separatorPen = new Pen(separatorColor, 1f))
				{
					for (int i = 1; i <= separatorCount; i++)
					{
						e.Graphics.DrawLine(separatorPen, separatorStep * i, 0, separatorStep * i, Height);
					}
				}
			}
		}

		/// <summary>
		/// Inset by one pixel so the right and bottom edges stay inside the client area.
		/// </summary>
		protected void DrawBorder(Graphics g)
		{
			var borderRectangle = new Rectangle(0, 0, ClientRectangle.Width - 1, ClientRectangle.Height - 1);
			using (var borderPen = new Pen(_borderColor, 1f))
			{
				g.DrawRectangle(borderPen, borderRectangle);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new Container();
		}
	}
}
