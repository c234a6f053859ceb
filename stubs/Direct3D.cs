// Stand-in for Managed DirectX 9 (Microsoft.DirectX.Direct3D), not the real library: a device that
// keeps what is set on it, clears a back buffer of its window's size, presents it on the window and
// draws no geometry; caps that support nothing special.
namespace Microsoft.DirectX.Direct3D
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	public enum DeviceType { Hardware = 1 }
	[Flags] public enum CreateFlags { SoftwareVertexProcessing = 0x20, HardwareVertexProcessing = 0x40 }
	public enum DepthFormat { D16 = 80 }
	public enum SwapEffect { Discard = 1 }
	public enum PresentInterval { Immediate = unchecked((int)0x80000000) }
	public enum Format { X8R8G8B8 = 22 }
	[Flags] public enum ClearFlags { Target = 1, ZBuffer = 2 }
	public enum Cull { CounterClockwise = 3 }
	public enum FogMode { Exp = 1 }
	[Flags] public enum ColorWriteEnable { None = 0, All = 15 }
	public enum FillMode { WireFrame = 2, Solid = 3 }
	public enum LightType { Spot = 2 }
	public enum TextureFilter { None = 0, Point = 1, Linear = 2, Anisotropic = 3, PyramidalQuad = 6, GaussianQuad = 7 }
	public enum PrimitiveType { TriangleStrip = 5 }
	[Flags] public enum Usage { WriteOnly = 8 }
	public enum Pool { Managed = 1 }
	[Flags] public enum VertexFormats { Position = 2, Normal = 16, Texture1 = 256 }
	[Flags] public enum LockFlags { None = 0 }

	public struct DeviceCaps
	{
		/// <summary>
		/// Always false here, whatever the hardware, unlike real Managed DirectX, which reports
		/// what the adapter's driver supports.
		/// </summary>
		public bool SupportsHardwareTransformAndLight { get { return false; } }
	}

	public struct FilterCaps
	{
		public bool SupportsMagnifyGaussianQuad { get { return false; } }
		public bool SupportsMagnifyPyramidalQuad { get { return false; } }
		public bool SupportsMagnifyAnisotropic { get { return false; } }
		public bool SupportsMagnifyLinear { get { return false; } }
		public bool SupportsMinifyGaussianQuad { get { return false; } }
		public bool SupportsMinifyPyramidalQuad { get { return false; } }
		public bool SupportsMinifyAnisotropic { get { return false; } }
		public bool SupportsMinifyLinear { get { return false; } }
		public bool SupportsMinifyPoint { get { return false; } }
		public bool SupportsMipMapLinear { get { return false; } }
	}

	public struct Caps
	{
		public DeviceType DeviceType;
		/// <summary>
		/// Shader versions always read 0.0 here; the real caps report the versions the driver
		/// supports.
		/// </summary>
		public Version VertexShaderVersion { get { return new Version(0, 0); } }
		public Version PixelShaderVersion { get { return new Version(0, 0); } }
		public DeviceCaps DeviceCaps { get { return new DeviceCaps(); } }
		public FilterCaps TextureFilterCaps { get { return new FilterCaps(); } }
	}

	public static class Manager
	{
		/// <summary>
		/// Ignores the adapter and fills in only the device type, unlike the real call, which
		/// queries that adapter's capabilities.
		/// </summary>
		public static Caps GetDeviceCaps(int adapter, DeviceType deviceType)
		{
			Caps caps = new Caps();
			caps.DeviceType = deviceType;
			return caps;
		}
	}

	public class PresentParameters
	{
		public bool EnableAutoDepthStencil;
		public DepthFormat AutoDepthStencilFormat;
		public SwapEffect SwapEffect;
		public int BackBufferCount;
		public int BackBufferWidth;
		public int BackBufferHeight;
		public PresentInterval PresentationInterval;
		public Format BackBufferFormat;
		public bool Windowed;
	}

	public class RenderState
	{
		public Cull CullMode { get; set; }
		public bool ZBufferEnable { get; set; }
		public bool Lighting { get; set; }
		public Color Ambient { get; set; }
		public bool SpecularEnable { get; set; }
		public Color FogColor { get; set; }
		public float FogStart { get; set; }
		public float FogEnd { get; set; }
		public float FogDensity { get; set; }
		public FogMode FogVertexMode { get; set; }
		public bool FogEnable { get; set; }
		public ColorWriteEnable ColorWriteEnable { get; set; }
		public float DepthBias { get; set; }
		public FillMode FillMode { get; set; }
	}

	public class Transforms
	{
		public Matrix Projection { get; set; }
		public Matrix View { get; set; }
		public Matrix World { get; set; }
	}

	public class Light
	{
		public bool Enabled { get; set; }
		public LightType Type { get; set; }
		public Color Diffuse { get; set; }
		public Color Specular { get; set; }
		public Color Ambient { get; set; }
		public float Attenuation0 { get; set; }
		public float Attenuation2 { get; set; }
		public float InnerConeAngle { get; set; }
		public float OuterConeAngle { get; set; }
		public float Falloff { get; set; }
		public float Range { get; set; }
		public Vector3 Position { get; set; }
		public Vector3 Direction { get; set; }

		/// <summary>
		/// Empty here; in Managed DirectX this commits the light's settings to the device.
		/// </summary>
		public void Update()
		{
		}
	}

	public class Sampler
	{
		public TextureFilter MagFilter { get; set; }
		public TextureFilter MinFilter { get; set; }
		public TextureFilter MipFilter { get; set; }
	}

	/// <summary>
	/// Numbered slots (lights, samplers) that keep what is set on them.
	/// </summary>
	public class Slots<T> where T : new()
	{
		readonly System.Collections.Generic.Dictionary<int, T> slots = new System.Collections.Generic.Dictionary<int, T>();

		public T this[int index]
		{
			get
			{
				if (!slots.ContainsKey(index))
					slots[index] = new T();
				return slots[index];
			}
		}
	}

	public struct Material
	{
		public Color Diffuse;
		public Color Ambient;
		public Color Emissive;
	}

	public class Texture
	{
		internal readonly Bitmap image;

		internal Texture(Bitmap image)
		{
			this.image = image;
		}
	}

	public static class CustomVertex
	{
		public struct PositionNormalTextured
		{
			public const VertexFormats Format = VertexFormats.Position | VertexFormats.Normal | VertexFormats.Texture1;
			public float X, Y, Z, Nx, Ny, Nz, Tu, Tv;

			public PositionNormalTextured(float x, float y, float z, float nx, float ny, float nz, float tu, float tv)
			{
				X = x; Y = y; Z = z;
				Nx = nx; Ny = ny; Nz = nz;
				Tu = tu; Tv = tv;
			}
		}
	}

	public class VertexBuffer
	{
		readonly Array vertices;

		public VertexBuffer(Type typeVertexType, int numVerts, Device device, Usage usage, VertexFormats vertexFormat, Pool pool)
		{
			vertices = Array.CreateInstance(typeVertexType, numVerts);
		}

		public Array Lock(int offsetToLock, LockFlags flags)
		{
			return vertices;
		}

		public void Unlock()
		{
		}
	}

	public class Device : IDisposable
	{
		readonly Control window;
		internal Bitmap backBuffer;

		public event EventHandler DeviceReset;

		public RenderState RenderState { get; } = new RenderState();
		public Transforms Transform { get; } = new Transforms();
		public Slots<Light> Lights { get; } = new Slots<Light>();
		public Slots<Sampler> SamplerState { get; } = new Slots<Sampler>();
		public Caps DeviceCaps { get; }
		public Material Material { get; set; }
		public VertexFormats VertexFormat { get; set; }

		public Device(int adapter, DeviceType deviceType, Control renderWindow, CreateFlags behaviorFlags, PresentParameters presentationParameters)
		{
			window = renderWindow;
			DeviceCaps = Manager.GetDeviceCaps(adapter, deviceType);
			// The back buffer takes the window's client size and ignores the behavior flags and
			// presentation parameters, which the real device uses to set up its back buffer.
			backBuffer = new Bitmap(Math.Max(1, window.ClientSize.Width), Math.Max(1, window.ClientSize.Height));
			window.Resize += WindowResized;
		}

		// As Managed DirectX does: the back buffer follows the window's size and the device is reset.
		void WindowResized(object sender, EventArgs e)
		{
			Size size = window.ClientSize;
			if (size.Width == 0 || size.Height == 0 || size == backBuffer.Size)
				return;
			backBuffer.Dispose();
			backBuffer = new Bitmap(size.Width, size.Height);
			if (DeviceReset != null)
				DeviceReset(this, EventArgs.Empty);
		}

		public void Clear(ClearFlags flags, Color color, float zdepth, int stencil)
		{
			// Only the colour target is cleared here; the depth value and stencil are ignored,
			// unlike the real device.
			if ((flags & ClearFlags.Target) != 0)
				using (Graphics g = Graphics.FromImage(backBuffer))
					g.Clear(color);
		}

		public void BeginScene()
		{
		}

		public void EndScene()
		{
		}

		public void Present()
		{
			using (Graphics g = window.CreateGraphics())
				g.DrawImageUnscaled(backBuffer, 0, 0);
		}

		public void SetTexture(int stage, Texture texture)
		{
		}

		public void SetStreamSource(int streamNumber, VertexBuffer streamData, int offsetInBytes)
		{
		}

		/// <summary>
		/// Draws nothing, unlike the real device, which renders primitives from the set stream
		/// source and texture.
		/// </summary>
		public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount)
		{
		}

		public void Dispose()
		{
			window.Resize -= WindowResized;
			backBuffer.Dispose();
		}
	}
}
