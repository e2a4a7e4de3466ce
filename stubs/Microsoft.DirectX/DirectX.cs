// Stand-in for Managed DirectX 9 (namespaces Microsoft.DirectX and Microsoft.DirectX.Direct3D),
// only the members 003 PictureTumblerWinCtrl calls. A plain renderer that lets the code run: the
// matrices are computed as Direct3D defines them, but the device draws no 3-D scene; Clear fills
// the control with the colour and Present shows the texture drawn in the scene flat over the
// control's client area with GDI+.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.DirectX
{
	public struct Vector3
	{
		public float X, Y, Z;

		public Vector3(float valueX, float valueY, float valueZ)
		{
			X = valueX;
			Y = valueY;
			Z = valueZ;
		}

		internal static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X); }
		internal static float Dot(Vector3 a, Vector3 b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z; }
		internal Vector3 Normalized()
		{
			float Length = (float)Math.Sqrt(Dot(this, this));
			return Length == 0 ? this : new Vector3(X / Length, Y / Length, Z / Length);
		}
	}

	/// <summary>A 4x4 row-major matrix for row vectors, as Direct3D uses it.</summary>
	public struct Matrix
	{
		public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;

		public static Matrix operator *(Matrix a, Matrix b)
		{
			float[] A = a.ToArray(), B = b.ToArray(), C = new float[16];
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					for (int k = 0; k < 4; k++) C[4 * i + j] += A[4 * i + k] * B[4 * k + j];
			return FromArray(C);
		}

		/// <summary>Rotation by angle (radians) about the axis.</summary>
		public static Matrix RotationAxis(Vector3 axisRotation, float angle)
		{
			Vector3 n = axisRotation.Normalized();
			float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle), t = 1 - c;
			return FromArray(new[]
			{
				t * n.X * n.X + c, t * n.X * n.Y + s * n.Z, t * n.X * n.Z - s * n.Y, 0,
				t * n.X * n.Y - s * n.Z, t * n.Y * n.Y + c, t * n.Y * n.Z + s * n.X, 0,
				t * n.X * n.Z + s * n.Y, t * n.Y * n.Z - s * n.X, t * n.Z * n.Z + c, 0,
				0, 0, 0, 1f,
			});
		}

		/// <summary>Left-handed perspective projection from the vertical field of view.</summary>
		public static Matrix PerspectiveFovLH(float fieldOfViewY, float aspectRatio, float znearPlane, float zfarPlane)
		{
			float h = 1 / (float)Math.Tan(fieldOfViewY / 2), w = h / aspectRatio, q = zfarPlane / (zfarPlane - znearPlane);
			return FromArray(new[] { w, 0, 0, 0, 0, h, 0, 0, 0, 0, q, 1, 0, 0, -znearPlane * q, 0 });
		}

		/// <summary>Left-handed view matrix looking from the eye at the target.</summary>
		public static Matrix LookAtLH(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
		{
			Vector3 z = new Vector3(cameraTarget.X - cameraPosition.X, cameraTarget.Y - cameraPosition.Y, cameraTarget.Z - cameraPosition.Z).Normalized();
			Vector3 x = Vector3.Cross(cameraUpVector, z).Normalized();
			Vector3 y = Vector3.Cross(z, x);
			return FromArray(new[]
			{
				x.X, y.X, z.X, 0, x.Y, y.Y, z.Y, 0, x.Z, y.Z, z.Z, 0,
				-Vector3.Dot(x, cameraPosition), -Vector3.Dot(y, cameraPosition), -Vector3.Dot(z, cameraPosition), 1,
			});
		}

		private float[] ToArray() { return new[] { M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44 }; }

		private static Matrix FromArray(float[] m)
		{
			return new Matrix
			{
				M11 = m[0], M12 = m[1], M13 = m[2], M14 = m[3], M21 = m[4], M22 = m[5], M23 = m[6], M24 = m[7],
				M31 = m[8], M32 = m[9], M33 = m[10], M34 = m[11], M41 = m[12], M42 = m[13], M43 = m[14], M44 = m[15],
			};
		}
	}
}

namespace Microsoft.DirectX.Direct3D
{
	public enum SwapEffect { Discard = 1, Flip = 2, Copy = 3 }
	public enum DeviceType { Hardware = 1, Reference = 2, Software = 3 }
	[Flags] public enum CreateFlags { SoftwareVertexProcessing = 0x20, HardwareVertexProcessing = 0x40 }
	[Flags] public enum Usage { None = 0, WriteOnly = 0x8, Dynamic = 0x200 }
	public enum Pool { Default = 0, Managed = 1, SystemMemory = 2 }
	public enum Cull { None = 1, Clockwise = 2, CounterClockwise = 3 }
	[Flags] public enum ClearFlags { Target = 1, ZBuffer = 2, Stencil = 4 }
	public enum PrimitiveType { PointList = 1, LineList = 2, LineStrip = 3, TriangleList = 4, TriangleStrip = 5, TriangleFan = 6 }
	[Flags] public enum LockFlags { None = 0 }
	[Flags] public enum VertexFormats { None = 0, Position = 0x2, Texture1 = 0x100 }

	public class PresentParameters
	{
		public bool Windowed { get; set; }
		public SwapEffect SwapEffect { get; set; }
	}

	public class Transforms
	{
		public Matrix Projection { get; set; }
		public Matrix View { get; set; }
		public Matrix World { get; set; }
	}

	public class RenderStates
	{
		public Cull CullMode { get; set; }
		public bool Lighting { get; set; }
	}

	public class CustomVertex
	{
		public struct PositionTextured
		{
			public const VertexFormats Format = VertexFormats.Position | VertexFormats.Texture1;
			public float X, Y, Z, Tu, Tv;

			public PositionTextured(float xvalue, float yvalue, float zvalue, float u, float v)
			{
				X = xvalue; Y = yvalue; Z = zvalue; Tu = u; Tv = v;
			}
		}
	}

	public class Texture : IDisposable
	{
		internal Bitmap Bitmap;

		/// <summary>
		/// The device, usage and pool are ignored: the texture holds only its own copy of the
		/// bitmap, where Managed DirectX loads the image into a texture on the device.
		/// </summary>
		public Texture(Device device, Bitmap image, Usage usage, Pool pool)
		{
			Bitmap = image == null ? null : new Bitmap(image);
		}

		public void Dispose()
		{
			if (Bitmap != null) Bitmap.Dispose();
			Bitmap = null;
		}
	}

	public class VertexBuffer : IDisposable
	{
		internal Array Data;

		public VertexBuffer(Type typeVertexType, int numVerts, Device device, Usage usage, VertexFormats vertexFormat, Pool pool)
		{
			Data = Array.CreateInstance(typeVertexType, numVerts);
		}

		/// <summary>Raised when the buffer is created again after a device reset (never here).</summary>
		public event EventHandler Created;

		public void SetData(object stream, int lockAtOffset, LockFlags flags)
		{
			var Source = (Array)stream;
			Array.Copy(Source, 0, Data, lockAtOffset, Math.Min(Source.Length, Data.Length - lockAtOffset));
		}

		public void Dispose() { }
	}

	public class Device : IDisposable
	{
		private Control Window;
		private Color Background = Color.Black;
		private Texture[] Textures = new Texture[8];
		private Bitmap Scene;

		/// <summary>
		/// Adapter, device type, behaviour flags and present parameters are ignored here, so no
		/// Direct3D device is created and, past the null check, construction cannot fail as it can
		/// in Managed DirectX.
		/// </summary>
		public Device(int adapter, DeviceType deviceType, Control renderWindow, CreateFlags behaviorFlags, params PresentParameters[] presentationParameters)
		{
			if (renderWindow == null) throw new ArgumentNullException("renderWindow");
			Window = renderWindow;
			Transform = new Transforms();
			RenderState = new RenderStates();
		}

		public Transforms Transform { get; private set; }
		public RenderStates RenderState { get; private set; }
		public VertexFormats VertexFormat { get; set; }

		public void Clear(ClearFlags flags, Color color, float zdepth, int stencil)
		{
			// Only a clear of the target has an effect here: it stores the colour that Present
			// paints and drops the picture, while depth and stencil are ignored and nothing is
			// painted until Present, unlike Direct3D, which clears the surfaces at once.
			if ((flags & ClearFlags.Target) != 0) { Background = color; Scene = null; }
		}

		public void BeginScene() { }
		public void EndScene() { }

		/// <summary>
		/// The vertex buffer is ignored, as are the vertices and transforms when DrawPrimitives
		/// runs, so nothing is projected as Direct3D would do.
		/// </summary>
		public void SetStreamSource(int streamNumber, VertexBuffer streamData, int offsetInBytes) { }

		public void SetTexture(int stage, Texture texture)
		{
			Textures[stage] = texture;
		}

		/// <summary>Keeps the texture of stage 0 as the picture to show.</summary>
		public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount)
		{
			Scene = Textures[0] != null ? Textures[0].Bitmap : null;
		}

		/// <summary>Shows the background and the picture over the window's client area.</summary>
		public void Present()
		{
			if (Window == null) throw new ObjectDisposedException("Device");
			if (!Window.IsHandleCreated || Window.ClientSize.IsEmpty) return;
			using (Graphics Graphics_ = Window.CreateGraphics())
			{
				Graphics_.Clear(Background);
				if (Scene != null) Graphics_.DrawImage(Scene, new Rectangle(Point.Empty, Window.ClientSize));
			}
		}

		public void Dispose()
		{
			Window = null;
		}
	}
}
