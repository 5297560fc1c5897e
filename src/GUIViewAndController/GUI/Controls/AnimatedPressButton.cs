/*
 * Owner-drawn button whose look follows a three-state field. Mouse enter, hover, press, release
 * and leave set that state along with BackgroundImage and ForeColor, then call Invalidate. OnPaint
 * then picks the image, text colour and border for the current state. Appearance setters also
 * invalidate, so changes show on the next paint.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SyviTec.GUIViewAndController.GUI.Controls
{
	[Description("Animated button")]
	[ToolboxBitmap(typeof(Button))]
	public class AnimatedPressButton : Control
	{
		public static readonly TimeSpan ButtonPushInterval = TimeSpan.FromSeconds(1d);

		private Image _unpushedImage;
		private Image _pressedImage;
		private Image _mouseHoverImage;
		private Color _unpressedTextColor;
		private Color _pressedTextColor;
		private Color _mouseHoverTextColor;
		private Color _unpressedBorderColor;
		private Color _pressedBorderColor;
		private Color _mouseHoverBorderColor;
		private Color _btnBgColor;
		private int _unpressedBorderWidth = 1;
		private int _pressedBorderWidth = 1;
		private int _mouseHoverBorderWidth = 1;
		private StringAlignment _textAlign = StringAlignment.Center;
		/// <summary>
		/// The only input to OnPaint's choice of image, text colour and border. It starts
		/// Unpressed, so the first paint uses the unpressed look.
		/// </summary>
		private ControlState _controlState = ControlState.Unpressed;
		private IContainer components = null;

		public AnimatedPressButton()
		{
			InitializeComponent();
			Invalidate();
		}

		[Description("Image that shon when the button is unpushed")]
		[Category("AnimatedPressButton")]
		public Image UnpushedImage
		{
			get { return _unpushedImage; }
			set
			{
				_unpushedImage = value;
				Invalidate();
			}
		}

		[Description("Image that shon when the button is pushed")]
		[Category("AnimatedPressButton")]
		public Image PressedImage
		{
			get { return _pressedImage; }
			set
			{
				_pressedImage = value;
				Invalidate();
			}
		}

		[Description("Image that shon when the mouse is under button")]
		[Category("AnimatedPressButton")]
		public Image MouseHoverImage
		{
			get { return _mouseHoverImage; }
			set
			{
				_mouseHoverImage = value;
				Invalidate();
			}
		}

		public Color UnpressedTextColor
		{
			get { return _unpressedTextColor; }
			set
			{
				_unpressedTextColor = value;
				Invalidate();
			}
		}

		public Color PressedTextColor
		{
			get { return _pressedTextColor; }
			set
			{
				_pressedTextColor = value;
				Invalidate();
			}
		}

		public Color MouseHoverTextColor
		{
			get { return _mouseHoverTextColor; }
			set
			{
				_mouseHoverTextColor = value;
				Invalidate();
			}
		}

		public Color UnpressedBorderColor
		{
			get { return _unpressedBorderColor; }
			set
			{
				_unpressedBorderColor = value;
				Invalidate();
			}
		}

		public Color PressedBorderColor
		{
			get { return _pressedBorderColor; }
			set
			{
				_pressedBorderColor = value;
				Invalidate();
			}
		}

		public Color MouseHoverBorderColor
		{
			get { return _mouseHoverBorderColor; }
			set
			{
				_mouseHoverBorderColor = value;
				Invalidate();
			}
		}

		[Description("AnimatedPressButton background color")]
		[Category("AnimatedPressButton")]
		public Color BackgroundColor
		{
			get { return _btnBgColor; }
			set
			{
				_btnBgColor = value;
				Invalidate();
			}
		}

		/// <summary>
		/// The border-width setters do not call Invalidate, so a new width appears only on the next
		/// repaint caused by something else.
		/// </summary>
		public int UnpressedBorderWidth
		{
			get { return _unpressedBorderWidth; }
			set { _unpressedBorderWidth = value; }
		}

		public int PressedBorderWidth
		{
			get { return _pressedBorderWidth; }
			set { _pressedBorderWidth = value; }
		}

		public int MouseHoverBorderWidth
		{
			get { return _mouseHoverBorderWidth; }
			set { _mouseHoverBorderWidth = value; }
		}

		public override string Text
		{
			get { return base.Text; }
			set
			{
				base.Text = value;
				Invalidate();
			}
		}

		public StringAlignment TextAlign
		{
			get { return _textAlign; }
			set
			{
				_textAlign = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Double buffering is enabled once the handle exists, so frequent state repaints don't
		/// flicker. An UnpushedImage set earlier becomes the initial BackgroundImage.
		/// </summary>
		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			DoubleBuffered = true;
			if (UnpushedImage != null)
			{
				BackgroundImage = UnpushedImage;
			}
		}

		/// <summary>
		/// Only the left button presses the control; other buttons leave the state untouched.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs mevent)
		{
			base.OnMouseDown(mevent);
			if (mevent.Button == MouseButtons.Left)
			{
				_controlState = ControlState.Pressed;
				BackgroundImage = PressedImage;
				ForeColor = PressedTextColor;
				Invalidate();
			}
		}

		/// <summary>
		/// Releasing resets the state to Unpressed, so the next paint shows the unpressed look
		/// while the pointer is still over the control. It stays that way until another enter or
		/// hover event arrives.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs mevent)
		{
			base.OnMouseUp(mevent);
			if (mevent.Button == MouseButtons.Left)
			{
				BackgroundImage = UnpushedImage;
				ForeColor = UnpressedTextColor;
				_controlState = ControlState.Unpressed;
				Invalidate();
			}
		}

		protected override void OnMouseHover(EventArgs e)
		{
			base.OnMouseHover(e);
			BackgroundImage = MouseHoverImage;
			SetMouseHoverProperties();
		}

		/// <summary>
		/// Entering gives hover feedback at once, because OnMouseHover fires only after the pointer
		/// rests.
		/// </summary>
		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			SetMouseHoverProperties();
		}

		/// <summary>
		/// Leaving always returns to Unpressed, even while the left button is held.
		/// </summary>
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			BackgroundImage = UnpushedImage;
			ForeColor = UnpressedTextColor;
			_controlState = ControlState.Unpressed;
			Invalidate();
		}

		/// <summary>
		/// Click is forwarded only for MouseEventArgs from the left button. A Click raised with
		/// plain EventArgs or another button is swallowed.
		/// </summary>
		protected override void OnClick(EventArgs e)
		{
			var mouseArgs = e as MouseEventArgs;
			if (mouseArgs != null && mouseArgs.Button == MouseButtons.Left)
			{
				base.OnClick(e);
			}
		}

		/// <summary>
		/// Paints in a fixed order: background, border, then either the state's image or its text.
		/// </summary>
		protected override void OnPaint(PaintEventArgs pevent)
		{
			var backgroundBrush = new SolidBrush(_btnBgColor);
			pevent.Graphics.FillRectangle(backgroundBrush, ClientRectangle);
			backgroundBrush.Dispose();

			Pen borderPen = null;
			Image image = null;
			Color textColor = UnpressedTextColor;

			// Pressed and MouseHover create a pen only when their border colour is set. Unpressed
			// has no case, so it leaves the pen null.
			switch (_controlState)
			{
				case ControlState.Pressed:
					if (PressedImage != null)
					{
						image = PressedImage;
					}
					textColor = PressedTextColor;
					if (!PressedBorderColor.IsEmpty)
					{
						borderPen = new Pen(PressedBorderColor, PressedBorderWidth);
					}
					break;
				case ControlState.MouseHover:
					if (MouseHoverImage != null)
					{
						image = MouseHoverImage;
					}
					textColor = MouseHoverTextColor;
					if (!MouseHoverBorderColor.IsEmpty)
					{
						borderPen = new Pen(MouseHoverBorderColor, MouseHoverBorderWidth);
					}
					break;
			}

			// A null pen switches to the unpressed text colour and border. Example: Pressed with
			// PressedBorderColor empty draws UnpushedImage with UnpressedTextColor. If
			// UnpushedImage is null, PressedImage is kept.
			if (borderPen == null)
			{
				if (UnpushedImage != null)
				{
					image = UnpushedImage;
				}
				textColor = UnpressedTextColor;
				borderPen = new Pen(UnpressedBorderColor, UnpressedBorderWidth);
			}

			DrawBorder(pevent.Graphics, borderPen);
			// An image replaces the text and is centred. A 32x32 image in a 100x40 client area
			// lands at (34, 4); a larger image gets a negative offset and is clipped.
			if (image != null)
			{
				pevent.Graphics.DrawImage(image, new Point((ClientRectangle.Width - image.Width) / 2, (ClientRectangle.Height - image.Height) / 2));
			}
			else
			{
				DrawText(pevent.Graphics, textColor);
			}
			borderPen.Dispose();
		}

		/// <summary>
		/// TextAlign drives both horizontal and vertical alignment, so Center centres the text both
		/// ways. Null or empty text draws nothing.
		/// </summary>
		protected void DrawText(Graphics g, Color textColor)
		{
			if (!string.IsNullOrEmpty(Text))
			{
				using (var format = new StringFormat { Alignment = TextAlign, LineAlignment = TextAlign })
				using (var textBrush = new SolidBrush(textColor))
				{
					g.DrawString(Text, Font, textBrush, ClientRectangle, format);
				}
			}
		}

		/// <summary>
		/// DrawRectangle includes the right and bottom edges. For a 100x40 control the outline
		/// spans pixels 0..99 and 0..39; full client size would push those edges out of view.
		/// </summary>
		protected void DrawBorder(Graphics g, Pen borderPen)
		{
			var borderRectangle = new Rectangle(0, 0, ClientRectangle.Width - 1, ClientRectangle.Height - 1);
			g.DrawRectangle(borderPen, borderRectangle);
		}

		private void SetMouseHoverProperties()
		{
			BackgroundImage = MouseHoverImage;
			ForeColor = MouseHoverTextColor;
			_controlState = ControlState.MouseHover;
			Invalidate();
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
