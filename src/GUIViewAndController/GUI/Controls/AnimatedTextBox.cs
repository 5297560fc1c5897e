/*
 * Text box that keeps native text painting and overlays a border whose colour follows the mouse.
 * WndProc lets the base class handle each message first, then records press, hover and leave in a
 * state field and calls Invalidate. Each resulting WM_PAINT redraws the border on the window
 * device context.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SyviTec.GUIViewAndController.GUI.Controls
{
	[Description("Animated TextBox")]
	[ToolboxBitmap(typeof(TextBox))]
	public sealed class AnimatedTextBox : TextBox
	{
		private const int WmKeyDown = 0x0100;
		private const int WmPaint = 0x000F;
		private const int WmMouseMove = 0x0200;
		private const int WmLButtonDown = 0x0201;
		private const int WmMouseHover = 0x02A1;
		private const int WmMouseLeave = 0x02A3;

		private Color _unpressedTextColor;
		private Color _pressedTextColor;
		private Color _mouseHoverTextColor;
		private Color _unpressedBorderColor;
		private Color _pressedBorderColor;
		private Color _mouseHoverBorderColor;
		/// <summary>
		/// Selects the border colour in DrawBorder; starts Unpressed.
		/// </summary>
		private ControlState _controlState = ControlState.Unpressed;
		private int _unpressedBorderWidth = 1;
		private int _pressedBorderWidth = 1;
		private int _mouseHoverBorderWidth = 1;
		private StringAlignment _textAlign = StringAlignment.Center;
		private IContainer components = null;

		/// <summary>
		/// GetWindowDC returns a context for the whole window, including the non-client frame, and
		/// each context must be handed back with ReleaseDC.
		/// </summary>
		[DllImport("user32", EntryPoint = "GetWindowDC", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern IntPtr GetWindowDC(IntPtr hwnd);

		[DllImport("user32.dll", EntryPoint = "ReleaseDC", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDc);

		public AnimatedTextBox()
		{
			Height = 25;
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

		protected override void WndProc(ref Message m)
		{
			// The base call comes first so the native paint finishes before the border is drawn;
			// the other order would let the text box paint over the border.
			base.WndProc(ref m);
			switch (m.Msg)
			{
				case WmPaint:
				{
					IntPtr windowDc = GetWindowDC(Handle);
					Graphics graphics = Graphics.FromHdc(windowDc);
					DrawBorder(graphics);
					ReleaseDC(Handle, windowDc);
					graphics.Dispose();
					break;
				}
				case WmLButtonDown:
					_controlState = ControlState.Pressed;
					Invalidate();
					break;
				case WmMouseLeave:
					_controlState = ControlState.Unpressed;
					Invalidate();
					break;
				// Any pointer movement counts as hover. After a click, moving the mouse switches
				// the border from the pressed colour back to the hover colour.
				case WmMouseMove:
				case WmMouseHover:
					_controlState = ControlState.MouseHover;
					Invalidate();
					break;
				// Typing makes the native control redraw its text, so a repaint is queued to
				// restore the border.
				case WmKeyDown:
					Invalidate();
					break;
			}
		}

		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			DoubleBuffered = true;
		}

		/// <summary>
		/// Uses Width and Height, not the client size, because the window DC's origin is the
		/// window's top-left corner. The pen here is always one pixel wide.
		/// </summary>
		private void DrawBorder(Graphics g)
		{
			Pen borderPen;
			switch (_controlState)
			{
				case ControlState.Pressed:
					borderPen = new Pen(PressedBorderColor);
					break;
				case ControlState.Unpressed:
					borderPen = new Pen(UnpressedBorderColor);
					break;
				case ControlState.MouseHover:
					borderPen = new Pen(MouseHoverBorderColor);
					break;
				// A state outside the three named values draws no border.
				default:
					return;
			}

			var borderRectangle = new Rectangle(0, 0, Width - 1, Height - 1);
			g.DrawRectangle(borderPen, borderRectangle);
			borderPen.Dispose();
		}

		private void InitializeComponent()
		{
			components = new Container();
		}
	}
}
