/*
 * A Windows Forms control that draws one bitmap as a textured square through a Direct3D device and
 * animates it by rotating it in 3D on a timer. Each timer tick runs SetupCamera, which lets
 * PictureTumbling subscribers edit a shared PictureTumblerEventArgs and copies its angle, axis,
 * aspect ratio and field of view into the device transforms; Invalidate then drives Render through
 * Paint. The Tumble, Rotate and Pendulum methods are ready-made handlers for that event.
 * SetupDevice rebuilds device, texture and vertex buffer on load, on Bitmap change and after
 * render failures, and a shared failure counter stops the timer at three until
 * PictureTumblingReset.
 */
namespace BasicsWinCtrl
{
	public class PictureTumblerWinCtrl :
		BaseControl
	{
		/// <summary>
		/// Probes for hardware Direct3D support by creating a device with the same parameters
		/// SetupDevice uses and disposing it at once; any exception during creation yields false.
		/// </summary>
		public bool CanCreateDirectXDevice()
		{
			try
			{
				var PresentationParameters = new Microsoft.DirectX.Direct3D.PresentParameters
					{ Windowed = true, SwapEffect = Microsoft.DirectX.Direct3D.SwapEffect.Discard };
				var Device_ = new Microsoft.DirectX.Direct3D.Device(0,
					Microsoft.DirectX.Direct3D.DeviceType.Hardware, this,
					Microsoft.DirectX.Direct3D.CreateFlags.HardwareVertexProcessing,
					new[] { PresentationParameters });
				if (Device_ != null)
				{
					Device_.Dispose();
					return true;
				}
				else return false;
			}
			catch { return false; }
		}

		private Microsoft.DirectX.Direct3D.Device device = null;
		/// <summary>
		/// Four corners of a 2x2 square at z = 0, drawn as a triangle strip; the u texture
		/// coordinate runs opposite to x (x = 1 gives u = 0).
		/// </summary>
		private Microsoft.DirectX.Direct3D.CustomVertex.PositionTextured[] cvt_Rectangle;
		private Microsoft.DirectX.Direct3D.VertexBuffer vb = null;
		private System.Windows.Forms.Timer tim = null;
		private Microsoft.DirectX.Direct3D.Texture texture = null;
		private System.Drawing.Bitmap Bitmap_ = null;
		/// <summary>
		/// Timer period in milliseconds; the property setter clamps it to the min and max on the
		/// next line.
		/// </summary>
		private int PictureTumblingInterval_ms_ = 50;
		private int PictureTumblingInterval_ms_min = 1, PictureTumblingInterval_ms_max = 10000;
		/// <summary>
		/// Fixed quarter-turn about Z, composed after the animated rotation in every world matrix.
		/// </summary>
		private static Microsoft.DirectX.Vector3 RotAxis0 = new Microsoft.DirectX.Vector3(0f, 0f, 1f);
		private static float RotAngle0 = Basics.ClassExtensions.ToFloat(System.Math.PI / 2.0);
		private Microsoft.DirectX.Vector3 RotAxis = new Microsoft.DirectX.Vector3(RotAxis0.X, RotAxis0.Y, RotAxis0.Z);
		private float RotAngle = 0f;
		private float AspectRatio = 1f;
		private float FieldOfViewY = Basics.ClassExtensions.ToFloat(System.Math.PI / 2.0);
		/// <summary>
		/// One instance is reused for every tick, so handlers see the values left by the previous
		/// call unless they overwrite them.
		/// </summary>
		private PictureTumblerEventArgs args = null;
		/// <summary>
		/// Counts device and render failures from SetupCamera and Render; reaching the max stops
		/// animation and blocks device and timer setup.
		/// </summary>
		private int RenderExceptionCount = 0, RenderExceptionCountMax = 3;

		public PictureTumblerWinCtrl(System.Drawing.Bitmap Bitmap)
		{
			Bitmap_ = Bitmap;
			ClientSize = new System.Drawing.Size(800, 300);
			cvt_Rectangle = new Microsoft.DirectX.Direct3D.CustomVertex.PositionTextured[]
			{
				new Microsoft.DirectX.Direct3D.CustomVertex.PositionTextured(1f, -1f, 0f, 0f, 0.999f),
				new Microsoft.DirectX.Direct3D.CustomVertex.PositionTextured(1f, 1f, 0f, 0f, 0f),
				new Microsoft.DirectX.Direct3D.CustomVertex.PositionTextured(-1f, -1f, 0f, 0.999f, 0.999f),
				new Microsoft.DirectX.Direct3D.CustomVertex.PositionTextured(-1f, 1f, 0f, 0.999f, 0f)
			};
			// Direct3D covers the whole client area, so WinForms background erasing is switched
			// off.
			SetStyle(System.Windows.Forms.ControlStyles.Opaque | System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
			args = new PictureTumblerEventArgs(RotAngle, RotAxis, FieldOfViewY, AspectRatio);
			Paint += (object sender, System.Windows.Forms.PaintEventArgs e) => { Render(); };
			// Captured flag holding the previous emptiness, so the timer is stopped only on the
			// change to empty and restarted only on the change back.
			var SizeIsEmpty = false;
			SizeChanged += (object sender, System.EventArgs e) =>
			{
				if (Size.IsEmpty) { if (!SizeIsEmpty) StopTimer(); }
				else { if (SizeIsEmpty) SetupTimer(); Invalidate(); }
				SizeIsEmpty = Size.IsEmpty;
			};
			GotFocus += (object sender, System.EventArgs e) =>
			{
				// After a stall, focus rebuilds the device with a cleared counter; otherwise it
				// restarts the timer.
				if (PictureTumblingStalled()) PictureTumblingReset(); else SetupTimer();
			};
			Load += (object sender, System.EventArgs e) => { if (!IsDisposed) SetupDevice(); };
		}

		public event System.EventHandler BitmapChanged;

		public System.Drawing.Bitmap Bitmap
		{
			get { return Bitmap_; }
			set
			{
				lock (this)
				{
					// The texture is built from the bitmap, so the device is rebuilt before
					// BitmapChanged is raised.
					Bitmap_ = value; SetupDevice();
					BitmapChanged?.Invoke(this, System.EventArgs.Empty);
				}
			}
		}

		public event PictureTumblerEventHandler PictureTumbling;
		public event System.EventHandler PictureTumblingInterval_ms_Changed;

		public int PictureTumblingInterval_ms
		{
			get { return PictureTumblingInterval_ms_; }
			set
			{
				// For example, 0 becomes 1 and 20000 becomes 10000.
				PictureTumblingInterval_ms_ = System.Math.Max(
					PictureTumblingInterval_ms_min, System.Math.Min(PictureTumblingInterval_ms_max, value));
				if (tim != null) tim.Interval = PictureTumblingInterval_ms;
				PictureTumblingInterval_ms_Changed?.Invoke(this, System.EventArgs.Empty);
			}
		}

		/// <summary>
		/// True once three failures have been counted.
		/// </summary>
		public bool PictureTumblingStalled() => RenderExceptionCount >= RenderExceptionCountMax;

		public void PictureTumblingReset() { RenderExceptionCount = 0; SetupDevice(); }

		public void PictureTumblerEventHandler_Tumble(
			object sender, PictureTumblerEventArgs args)
		{
			// The axis keeps only a Z component swinging between 0 and 1, while the field of view
			// stays between 0.4π and 0.8π.
			args.RotAxisX = 0f * Basics.ClassExtensions.ToFloat(
				1.0 + System.Math.Sin(System.Environment.TickCount / 5000f));
			args.RotAxisY = 0f * Basics.ClassExtensions.ToFloat(
				1.0 + System.Math.Sin(System.Environment.TickCount / 4300f));
			args.RotAxisZ = 0.5f * Basics.ClassExtensions.ToFloat(
				1.0 + System.Math.Sin(System.Environment.TickCount / 8600f));
			args.RotAngle =
				(
					6.28f * Basics.ClassExtensions.ToFloat(System.Math.Sin(System.Environment.TickCount / 4000f))
					+ 0.05f * RotAxis.X
				) % 6.28f;
			args.FieldOfViewY = Basics.ClassExtensions.ToFloat(
				System.Math.PI * (0.4 + 0.2 * (1.0 + System.Math.Sin(System.Environment.TickCount / 12000.0))));
		}

		public void PictureTumblerEventHandler_RotateX(
			object sender, PictureTumblerEventArgs args)
		{
			// Theta swings from 0 to 1, so the angle goes from 0 to π and back; the field of view
			// is 0.5π at both ends and widens to about 0.8π at angle π/2, where |a(a−π)| peaks at
			// π²/4 ≈ 2.47.
			var Theta = 0.5 * (1.0 + System.Math.Cos(System.Environment.TickCount / 5800.0));
			args.RotAxisX = 1f; args.RotAxisY = 0f; args.RotAxisZ = 0f;
			args.RotAngle = Basics.ClassExtensions.ToFloat(System.Math.PI * Theta);
			args.FieldOfViewY = Basics.ClassExtensions.ToFloat(
				System.Math.PI * (0.5 + 0.12 * System.Math.Abs(args.RotAngle * (args.RotAngle - System.Math.PI))));
		}

		public void PictureTumblerEventHandler_RotateY(
			object sender, PictureTumblerEventArgs args)
		{
			var Theta = 0.5 * (1.0 + System.Math.Cos(System.Environment.TickCount / 5800.0));
			args.RotAxisX = 0f; args.RotAxisY = 1f; args.RotAxisZ = 0f;
			args.RotAngle = Basics.ClassExtensions.ToFloat(System.Math.PI * Theta);
			args.FieldOfViewY = Basics.ClassExtensions.ToFloat(
				System.Math.PI * (0.5 + 0.12 * System.Math.Abs(args.RotAngle * (args.RotAngle - System.Math.PI))));
		}

		public void PictureTumblerEventHandler_RotateZ(
			object sender, PictureTumblerEventArgs args)
		{
			// The field of view is fixed at 0.63π, and the small X tilt plus the previous frame's
			// axis X give the angle a slight wobble.
			args.RotAxisY = 0f; args.RotAxisZ = 1f;
			args.FieldOfViewY = Basics.ClassExtensions.ToFloat(System.Math.PI * 0.63);
			args.RotAxisX = Basics.ClassExtensions.ToFloat(
				0.05 * System.Math.Sin(System.Environment.TickCount / 5000.0));
			args.RotAngle = Basics.ClassExtensions.ToFloat(
				(2.0 * System.Math.PI * System.Math.Sin(System.Environment.TickCount / 18000.0)
				+ 0.3 * RotAxis.X) % (2.0 * System.Math.PI));
		}

		public void PictureTumblerEventHandler_PendulumZ(
			object sender, PictureTumblerEventArgs args)
		{
			// Only the axis and field of view (0.5π to 0.8π) are set; the angle is left as args
			// already holds it.
			args.RotAxisX = args.RotAxisY = 0f; args.RotAxisZ = 1f;
			args.FieldOfViewY = Basics.ClassExtensions.ToFloat(
				System.Math.PI * (0.5 + 0.15 * (1.0 + System.Math.Sin(System.Environment.TickCount / 8600.0))));
		}

		private void SetupDevice()
		{
			try
			{
				// The old device is released before the stall check, so a stalled control ends
				// with no device.
				if (device != null) { device.Dispose(); device = null; }
				if (RenderExceptionCount >= RenderExceptionCountMax) return;
				var PresentationParameters = new Microsoft.DirectX.Direct3D.PresentParameters
					{ Windowed = true, SwapEffect = Microsoft.DirectX.Direct3D.SwapEffect.Discard };
				device = new Microsoft.DirectX.Direct3D.Device(
					0, Microsoft.DirectX.Direct3D.DeviceType.Hardware,
					this, Microsoft.DirectX.Direct3D.CreateFlags.HardwareVertexProcessing,
					new[] { PresentationParameters });
				texture = new Microsoft.DirectX.Direct3D.Texture(device, Bitmap
					, Microsoft.DirectX.Direct3D.Usage.None, Microsoft.DirectX.Direct3D.Pool.Managed);
				vb = new Microsoft.DirectX.Direct3D.VertexBuffer(
					typeof(Microsoft.DirectX.Direct3D.CustomVertex.PositionTextured),
					cvt_Rectangle.Length, device,
					Microsoft.DirectX.Direct3D.Usage.Dynamic | Microsoft.DirectX.Direct3D.Usage.WriteOnly,
					Microsoft.DirectX.Direct3D.CustomVertex.PositionTextured.Format, Microsoft.DirectX.Direct3D.Pool.Default);
				// Fills the new buffer at once and again each time it raises Created.
				vb_Created(this, System.EventArgs.Empty);
				vb.Created += new System.EventHandler(vb_Created);
			}
			catch
			{
				// Failures here are only reported to a FormFromControl status label and do not add
				// to the failure count.
				if (ParentForm is FormFromControl)
					(ParentForm as FormFromControl).StatusLabel_Text =
						"PictureTumblerWinCtrl.SetupDevice: Unable to create DirectX device.";
			}
		}

		private void StopTimer() { if (tim != null) tim.Stop(); }
		private void SetupTimer()
		{
			// The timer is created and its Tick hooked only once; it starts only when
			// PictureTumbling has subscribers.
			StopTimer();
			if (RenderExceptionCount >= RenderExceptionCountMax) return;
			if (tim == null)
			{
				tim = new System.Windows.Forms.Timer();
				tim.Tick += new System.EventHandler(tim_Tick);
			}
			if (PictureTumbling != null)
			{
				tim.Interval = PictureTumblingInterval_ms;
				tim.Start();
			}
		}

		private void tim_Tick(object sender, System.EventArgs e)
		{
			// Updates the transforms, then requests a repaint that runs Render.
			SetupCamera(); Invalidate();
		}

		private void SetupCamera()
		{
			if (PictureTumblingStalled()) return;
			if (PictureTumbling != null)
			{
				try
				{
					// All subscribers run in order on the same args, so the last writer of each
					// value wins; their exceptions are reported but not counted.
					PictureTumbling.Invoke(this, args);
					RotAngle = args.RotAngle; RotAxis = args.RotAxis;
					AspectRatio = args.AspectRatio; FieldOfViewY = args.FieldOfViewY;
				}
				catch (System.Exception exception)
				{
					ExceptionRequest("PictureTumblerWinCtrl.SetupCamera: Exception invoking PictureTumbling event handler.", exception);
				}
			}
			try
			{
				device.Transform.Projection =
					Microsoft.DirectX.Matrix.PerspectiveFovLH(FieldOfViewY, AspectRatio, 0f, 0.1f);
				device.Transform.View = Microsoft.DirectX.Matrix.LookAtLH(
					new Microsoft.DirectX.Vector3(0, 0, 1),
					new Microsoft.DirectX.Vector3(0, 0, 0),
					new Microsoft.DirectX.Vector3(-1, 0, 0));
				device.RenderState.CullMode = Microsoft.DirectX.Direct3D.Cull.None;
				// Animated rotation first, then the fixed quarter-turn.
				device.Transform.World = Microsoft.DirectX.Matrix.RotationAxis(RotAxis, RotAngle) *
					Microsoft.DirectX.Matrix.RotationAxis(RotAxis0, RotAngle0);
			}
			catch (System.Exception exception)
			{
				// A missing or lost device fails here and counts toward the stall; below the max
				// the device is rebuilt for another try.
				RenderExceptionCount++;
				ExceptionRequest("PictureTumblerWinCtrl.SetupCamera: Exception assgning projection view.", exception);
				if (RenderExceptionCount >= RenderExceptionCountMax) StopTimer(); else SetupDevice();
			}
		}

		private void Render()
		{
			try
			{
				// Starts the timer on the first paint with a non-empty size.
				if (!Size.IsEmpty && tim == null) SetupTimer();
				SetupCamera();
				device.RenderState.Lighting = false;
				device.Clear(Microsoft.DirectX.Direct3D.ClearFlags.Target, BackColor, 10f, 0);
				if (texture != null)
				{
					device.BeginScene();
					device.VertexFormat = Microsoft.DirectX.Direct3D.CustomVertex.PositionTextured.Format;
					device.SetStreamSource(0, vb, 0);
					device.SetTexture(0, texture);
					// Four strip vertices give 4 − 2 = 2 triangles.
					device.DrawPrimitives(
						Microsoft.DirectX.Direct3D.PrimitiveType.TriangleStrip, 0, cvt_Rectangle.Length - 2);
					device.EndScene();
				}
				device.Present();
			}
			catch (System.Exception exception)
			{
				RenderExceptionCount++;
				ExceptionRequest("PictureTumblerWinCtrl.Render: Exception rendering image data.", exception);
				if (RenderExceptionCount >= RenderExceptionCountMax) StopTimer(); else SetupDevice();
			}
		}

		/// <summary>
		/// Copies the four corners into the vertex buffer.
		/// </summary>
		private void vb_Created(object sender, System.EventArgs e) 
			{ vb.SetData(cvt_Rectangle, 0, Microsoft.DirectX.Direct3D.LockFlags.None); }
	}
}
