/*
 * Runs a windowed Direct3D scene in which the player walks a loaded map. Main builds the form,
 * then D3DInit creates the device, render states, light, font, data file, world (Svet) and
 * collision helper (Kolize), then InputInit acquires DirectInput keyboard and mouse. Frames are
 * driven by WM_PAINT: WndProc calls Render and then sends itself another paint message. Each frame
 * reads keys and mouse into the player position and view angles, moves the spot light with the
 * player, builds the view matrix and draws the world. OnKeyPress handles one-shot commands, and
 * DeviceResetEvent reapplies device state after a reset.
 */
namespace zalvofen
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using Microsoft.DirectX;
	using Microsoft.DirectX.Direct3D;
	using Microsoft.DirectX.DirectInput;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Info about player.
	/// </summary>
	public struct Hrac
	{
		/// <summary>
		/// Position of player.
		/// </summary>
		public float x;
		/// <summary>
		/// Position of player.
		/// </summary>
		public float y;
	}

	/// <summary>
	/// Class that handle rendering, input and so on.
	/// </summary>
	public class RenderForm : Form
	{
		/// <summary>
		/// Used only by WndProc, to send this window a fresh WM_PAINT after each frame.
		/// </summary>
		[ DllImport("user32.dll", EntryPoint="SendNotifyMessage") ]
		public static extern int SendNotifyMessage(
			  IntPtr hWnd, // handle to window
		         int Msg, // message
	          IntPtr wParam, // first message parameter
	          IntPtr lParam  // second message parameter
		);

		/// <summary>
		/// Camera yaw and pitch in radians, computed in UpdateMouse from the accumulated mouseX and
		/// mouseY and set back to 0 on reset or map load.
		/// </summary>
		float azimuth;
		float zenith;
		Svet svet = null;
		Kolize kolize = null;

		Microsoft.DirectX.DirectInput.Device mouse = null;
		Microsoft.DirectX.DirectInput.Device keyboard = null;

		/// <summary>
		/// Running totals of mouse deltas. mouseY starts at 10 and is only read after the first
		/// vertical move, so zenith then starts from about -10/Height·π/2 rather than 0.
		/// </summary>
		int mouseX = 0;
		int mouseY = 10;
		/// <summary>
		/// While true, the cursor is hidden and recentred and keyboard and mouse movement are
		/// applied; 'k' and the map dialog change it.
		/// </summary>
		bool drzKrysu = false;
		/// <summary>
		/// Static so that Main can dispose it after Application.Run returns.
		/// </summary>
		static Microsoft.DirectX.Direct3D.Device device = null;

		/// <summary>
		/// tick marks the start of the current FPS window, LastTick the previous frame, and
		/// loopsCount the frames completed since tick.
		/// </summary>
		long tick = 0;
		long LastTick = 0;
		int loopsCount = 0;
		int fps = 0;
		/// <summary>
		/// Seconds between the last two frames, which scales walking speed in UpdateKeyboard.
		/// </summary>
		float dobaVykreslovani = 0.5f;

		bool invertMouse = false;
		bool bRenderWireFrame = false;
		bool bRenderNoLights = false;
		bool bRenderNoFog = false;
		bool bRenderNoTextures = false;
		// aplikace
		public DatLoader dat;

		/// <summary>
		/// Shared by the projection matrix here and in DeviceResetEvent, and by the fog range.
		/// </summary>
		const float camFov = (float) (Math.PI / 4);
		const float camNear = 0.1f;
		const float camFar = 100.0f;

		System.Drawing.Font winFont;
		Microsoft.DirectX.Direct3D.Font d3dFont;
		Material material;

		public RenderForm()
		{
			// The form erases nothing itself, so all drawing comes from the WM_PAINT handling in
			// WndProc.
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.Opaque, true);
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RenderForm));

			this.ClientSize = new System.Drawing.Size(640, 480);
			Text = "Blue-dish-te ver 1.0";
			Icon = ((Icon)(resources.GetObject("$this.Icon")));
			BringToFront();
			BackColor = Color.Black;
		}
		
		/// <summary>
		/// Initialize drivers Direct 3d.
		/// </summary>
		/// <returns></returns>
		private bool D3DInit()
		{
			try
			{
				// karta pro vykresleni rozhrani
				Microsoft.DirectX.Direct3D.Caps d3dCaps = Microsoft.DirectX.Direct3D.Manager.GetDeviceCaps(0, Microsoft.DirectX.Direct3D.DeviceType.Hardware);

				Microsoft.DirectX.Direct3D.DeviceType deviceType = d3dCaps.DeviceType;
				// Software vertex processing is the fallback; it changes only when both shader
				// versions are at least 2.0 and hardware transform and lighting is reported.
				CreateFlags deviceFlags = CreateFlags.SoftwareVertexProcessing;
                        
				// test datoveho zprosredkovatele
				if ((d3dCaps.VertexShaderVersion >= new System.Version(2,0)) &&
					(d3dCaps.PixelShaderVersion >= new System.Version(2, 0)))
				{   // je splnen pozadovany hardware
					deviceType = Microsoft.DirectX.Direct3D.DeviceType.Hardware;
					if (d3dCaps.DeviceCaps.SupportsHardwareTransformAndLight) 
					{   // pouzijme hardwarovou akceleraci
						deviceFlags = CreateFlags.HardwareVertexProcessing;
						Console.WriteLine("true");
					}
				}

				// Nastavení okna podle datového zprostředkovatele
				PresentParameters presentParams = new PresentParameters();
                        
				presentParams.EnableAutoDepthStencil = true;
				presentParams.AutoDepthStencilFormat = DepthFormat.D16;
				presentParams.SwapEffect = SwapEffect.Discard;
				presentParams.BackBufferCount = 1;
				presentParams.BackBufferWidth = Size.Width;
				presentParams.BackBufferHeight = Size.Height;
				// Immediate presentation does not wait for vertical sync, so the paint loop runs
				// as fast as frames can be drawn.
				presentParams.PresentationInterval = PresentInterval.Immediate;
				presentParams.BackBufferFormat = Format.X8R8G8B8;
				presentParams.Windowed = true;

				device = new Microsoft.DirectX.Direct3D.Device(
					0, 
					deviceType, 
					this, 
					deviceFlags, 
					presentParams);
				// A device reset returns render states, lights and the projection to defaults, so
				// the handler sets them all again.
				device.DeviceReset +=new EventHandler(DeviceResetEvent);
				// Nastaveni hloubky, osvetleni
				device.RenderState.CullMode = Cull.CounterClockwise;

				device.RenderState.ZBufferEnable = true;

				device.RenderState.Lighting = true;

				device.RenderState.Ambient = Color.FromArgb (0x20, 0x20, 0x20);

				device.RenderState.SpecularEnable = true;
        
				// Nastaveni projekce
				device.Transform.Projection = 
					Matrix.PerspectiveFovLH(
					camFov,
					(float)ClientSize.Width/(float)ClientSize.Height,
					camNear , camFar);

				setBestTextureFilters();

				//Mlha
				device.RenderState.FogColor = Color.Black;
				device.RenderState.FogStart = camNear;
				device.RenderState.FogEnd = camFar;
				device.RenderState.FogDensity = 0.05F;
				// Exponential fog uses the density, not start and end: the fog factor is
				// e^(-0.05·d), about 0.37 at a distance of 20.
				device.RenderState.FogVertexMode = FogMode.Exp;
				device.RenderState.FogEnable = true;

				//svetla
				CreateLights();

				winFont = new System.Drawing.Font(FontFamily.GenericSansSerif, 12);
				d3dFont = new Microsoft.DirectX.Direct3D.Font(device,winFont);

				// Relative path resolved against the working directory; LoadDataFile returns null
				// on a bad header or an IOException, and that value is still handed to Svet.
				dat = DatLoader.LoadDataFile("blue-dish-te.dat");

				// vytvoreni sveta
				svet = new Svet(device,dat);
				svet.LoadMap("semestralka.map");
				svet.SetRenderForm(this);
				// Built over this world, so it must be rebuilt whenever svet is replaced, as the
				// map dialog does.
				kolize = new Kolize(svet);


				// material pro svetla

				material = new Material();
				material.Diffuse = Color.White;
				material.Ambient = Color.White;
				material.Emissive = Color.FromArgb (0x0A, 0x0A, 0x0A);
				// kurzor
				Cursor.Position = new Point(Left + (Width/2),Top + (Height/2));
				Cursor.Hide();
				drzKrysu = true;

				return true;
			}
			catch (Exception e)
			{
				// Any failure reports the exception and returns false, which makes Main skip
				// InputInit and the message loop.
				MessageBox.Show(e.ToString());
				Console.WriteLine(e);
				return false;
			}
		}

		/// <summary>
		/// Handle reseting DirectDevice when form is resized and so on.
		/// </summary>
		/// <param name="caller"></param>
		/// <param name="args"></param>
		private void DeviceResetEvent(object caller, EventArgs args)
		{
			// Mirrors the setup in D3DInit; the projection is rebuilt from the current ClientSize,
			// so a resize also updates the aspect ratio.
			device.RenderState.CullMode = Cull.CounterClockwise;

			device.RenderState.ZBufferEnable = true;

			device.RenderState.Lighting = true;

			device.RenderState.Ambient = Color.FromArgb (0x20, 0x20, 0x20);

			device.RenderState.SpecularEnable = true;

			device.RenderState.FogColor = Color.Black;
			device.RenderState.FogStart = camNear;
			device.RenderState.FogEnd = camFar;
			device.RenderState.FogDensity = 0.05F;
			device.RenderState.FogVertexMode = FogMode.Exp;
			device.RenderState.FogEnable = true;

			setBestTextureFilters();

			// Nastaveni projekce
			device.Transform.Projection = 
				Matrix.PerspectiveFovLH(
				camFov,
				(float)ClientSize.Width/(float)ClientSize.Height,
				camNear , camFar);

			// The world is reinitialized before CreateLights, which must run last because a reset
			// clears light settings too.
			svet.ReInitialize(device, dat);
			CreateLights();
		}

		/// <summary>
		/// Create flying lamp.
		/// </summary>
		public void CreateLights()
		{
			// Only light 0 is used; its position and direction are refreshed every frame in
			// Render.
			device.Lights[0].Enabled = true;
			device.Lights[0].Type = LightType.Spot;

			device.Lights[0].Diffuse = Color.White;
			device.Lights[0].Specular = Color.Silver;
			device.Lights[0].Ambient = Color.FromArgb (0x40, 0x40, 0x40);

			// Intensity is divided by A0 + A1·d + A2·d²; at d = 10 that is 0.00025 + 0.9, about
			// 0.9, so the light weakens with distance squared.
			device.Lights[0].Attenuation0 = 0.00025f;
			device.Lights[0].Attenuation2 = 0.009f;

			// Cone angles of 32° and 36° converted to radians, for example 32·π/180 ≈ 0.559.
			device.Lights[0].InnerConeAngle = (float)( 32*Math.PI/180);
			device.Lights[0].OuterConeAngle = (float)( 36*Math.PI/180);

			device.Lights[0].Falloff = 1f;
			device.Lights[0].Range = 100f;

			// Light changes take effect on the device only after Update.
			device.Lights[0].Update();
		}

		/// <summary>
		/// Set device with best texture filters.
		/// </summary>
		public void setBestTextureFilters()
		{
			// Magnifikace
			if (device.DeviceCaps.TextureFilterCaps.SupportsMagnifyGaussianQuad == true) {
				// Each cascade takes the first supported filter in a fixed order of preference and
				// falls back to None; only sampler stage 0 is configured.
				device.SamplerState[0].MagFilter = TextureFilter.GaussianQuad;
				Console.WriteLine ("Using GaussianQuad MagFilter");
			} else if (device.DeviceCaps.TextureFilterCaps.SupportsMagnifyPyramidalQuad == true) {
				device.SamplerState[0].MagFilter = TextureFilter.PyramidalQuad;
				Console.WriteLine ("Using PyramidalQuad MagFilter");
			} else if (device.DeviceCaps.TextureFilterCaps.SupportsMagnifyAnisotropic == true) {
				device.SamplerState[0].MagFilter = TextureFilter.Anisotropic;
				Console.WriteLine ("Using Anisotropic MagFilter");
			} else if (device.DeviceCaps.TextureFilterCaps.SupportsMagnifyLinear == true) {
				device.SamplerState[0].MagFilter = TextureFilter.Linear;
				Console.WriteLine ("Using Linear MagFilter");
			} else {
				device.SamplerState[0].MagFilter = TextureFilter.None;
				Console.WriteLine ("Using None MagFilter");
			}

			// minifikace
			if (device.DeviceCaps.TextureFilterCaps.SupportsMinifyGaussianQuad == true) {
				device.SamplerState[0].MinFilter = TextureFilter.GaussianQuad;
				Console.WriteLine ("Using GaussianQuad MinFilter");
			} else if (device.DeviceCaps.TextureFilterCaps.SupportsMinifyPyramidalQuad == true) {
				device.SamplerState[0].MinFilter = TextureFilter.PyramidalQuad;
				Console.WriteLine ("Using PyramidalQuad MinFilter");
			} else if (device.DeviceCaps.TextureFilterCaps.SupportsMinifyAnisotropic == true) {
				device.SamplerState[0].MinFilter = TextureFilter.Anisotropic;
				Console.WriteLine ("Using Anisotropic MinFilter");
			} else if (device.DeviceCaps.TextureFilterCaps.SupportsMinifyLinear == true) {
				device.SamplerState[0].MinFilter = TextureFilter.Linear;
				Console.WriteLine ("Using Linear MinFilter");
			} else if (device.DeviceCaps.TextureFilterCaps.SupportsMinifyPoint == true) {
				device.SamplerState[0].MinFilter = TextureFilter.Point;
				Console.WriteLine ("Using Point MinFilter");
			} else {
				device.SamplerState[0].MinFilter = TextureFilter.None;
				Console.WriteLine ("Using None MinFilter");
			}

			// mipmapy
			if (device.DeviceCaps.TextureFilterCaps.SupportsMipMapLinear == true) {
				// Linear blending between mip levels when supported, otherwise the nearest level.
				device.SamplerState[0].MipFilter = TextureFilter.Linear;
				Console.WriteLine ("Using Linear MipFilter");
			} else {
				device.SamplerState[0].MipFilter = TextureFilter.Point;
				Console.WriteLine ("Using Point MipFilter");
			}
		}

		/// <summary>
		/// Render scene.
		/// </summary>
		private void Render()
		{
			try
			{
				// Starts the FPS window on the first frame.
				if (tick == 0)
					tick = Environment.TickCount;

				// For example, a TickCount step of 16 ms gives 0.016 s.
				dobaVykreslovani = (Environment.TickCount - LastTick)/1000f;
				LastTick = Environment.TickCount;

				// The integer division by 1000 happens before conversion, so timeElapsed is a
				// whole number of seconds: it stays 0 until 1000 ms have passed, so the FPS window
				// is at least one second and 60 frames in it give fps = 60.
				float timeElapsed = Math.Abs((Environment.TickCount - tick)/1000);

				if (timeElapsed > 0.5f)
				{
					fps = (int)(loopsCount / (timeElapsed));
					loopsCount = 0;
					tick = Environment.TickCount;
				}

				// Input is applied before the view is built, so this frame already shows it.
				UpdateKeyboard();
				UpdateMouse();

				device.Clear( ClearFlags.Target | ClearFlags.ZBuffer, BackColor, 1.0f, 0);

				device.BeginScene();

				// přesun a natočení světla
				device.Lights[0].Position = 
					new Vector3(
					-(svet.getHrac().x) - 4*(float)(Math.Sin(- azimuth)),
					2.05f - 4*(float)(Math.Sin(zenith)),
					- (svet.getHrac().y) - 4*(float)(Math.Cos(- azimuth)));
				// The light points along the view heading, tilted by zenith less 2°. The position
				// above sets it 4 units back along that heading from the negated player
				// coordinates, which are the player's place in world space since the view
				// translates by +x, +y.
				device.Lights[0].Direction = 
					new Vector3(
					(float)Math.Sin(- azimuth),
					(float)Math.Sin(zenith - 2*Math.PI/180),
					(float)Math.Cos(- azimuth));
				device.Lights[0].Update();

				// pohled
				device.Transform.View = Matrix.Identity;

				// Translation comes first, then the yaw and pitch, so the camera turns about the
				// player; -1.85 puts the eye 1.85 units above the floor plane.
				device.Transform.View *= Matrix.Translation(svet.getHrac().x,  -1.85f, svet.getHrac().y);

				device.Transform.View *= Matrix.RotationY(azimuth);

				device.Transform.View *= Matrix.RotationX(zenith);

				device.Material = material;

				svet.preRender();
				svet.renderTime = dobaVykreslovani;

				// Wireframe takes two passes: the first writes only depth, with lighting, fog and
				// texture off, and the second draws coloured wire lines with a smaller depth bias,
				// so lines behind solid faces stay hidden.
				if (bRenderWireFrame)
				{
					svet.noTexture = true;
					device.SetTexture(0, null);
					device.RenderState.Lighting = false;
					device.RenderState.FogEnable = false;
					device.RenderState.ColorWriteEnable = ColorWriteEnable.None;
					device.RenderState.DepthBias = 0.0015f;
					svet.Render();
					
					device.RenderState.ColorWriteEnable = ColorWriteEnable.All;
					device.RenderState.FillMode = FillMode.WireFrame;
					device.RenderState.DepthBias = 0.001f;

					svet.renderTime = 0;
					svet.Render();

					device.RenderState.FillMode = FillMode.Solid;
				}
				else
				{
					// Restoring lighting and fog from the flags here also undoes what the
					// wireframe branch switched off.
					device.RenderState.Lighting = !bRenderNoLights;
					device.RenderState.FogEnable = !bRenderNoFog;
					svet.noTexture = bRenderNoTextures;
					if (bRenderNoTextures)
						device.SetTexture(0, null);
					svet.Render();
				}
				svet.postRender();

				// Drawn after the world and before EndScene, so the text lies over the scene.
				printFPS(fps);

				device.EndScene();
			
				device.Present();

				// Only frames that complete are counted; an exception is logged and the frame is
				// dropped.
				loopsCount ++;
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
			}
		}

		/// <summary>
		/// Init keyboard and mouse input drivers.
		/// </summary>
		public bool InputInit()
		{
			// Klavesnice
			keyboard = new Microsoft.DirectX.DirectInput.Device(SystemGuid.Keyboard);
			if (keyboard == null)
			{
				Console.WriteLine ("No keyboard found.");
				return false;
			}
        
			// Mys
			mouse = new Microsoft.DirectX.DirectInput.Device(SystemGuid.Mouse);
			if (mouse == null)
			{
				Console.WriteLine ("No mouse found.");
				return false;
			}

			mouse.Properties.AxisModeAbsolute = true;

			// NonExclusive with Background lets both devices be read while the window is
			// unfocused, without denying them to other programs.
			keyboard.SetCooperativeLevel(this, CooperativeLevelFlags.NonExclusive | 
				CooperativeLevelFlags.Background);

			mouse.SetCooperativeLevel(this, CooperativeLevelFlags.NonExclusive | 
				CooperativeLevelFlags.Background);
			mouse.SetDataFormat(DeviceDataFormat.Mouse);

			// Acquire follows the cooperative level and data format setup, which DirectInput
			// expects to be done first.
			keyboard.Acquire();
			mouse.Acquire();
			return true;
		}
	
		/// <summary>
		/// Handle input from single keys.
		/// </summary>
		/// <param name="e">Info about key.</param>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			// Lower-casing makes capital letters act the same. On a Czech layout the 1–4 keys type
			// +, ě, š and č, which the toggles below also accept.
			char pressed = char.ToLower(e.KeyChar);

			if (pressed == 'e' ||
				pressed == '\r')
			{
				// Targets the grid cell one step ahead on tiles 2 units wide. For example, x = -5,
				// y = -3 and azimuth 0 give (int)(2.5 - 0) = 2 and (int)(1.5 + 1) = 2, so cell (2,
				// 2).
				svet.UseObject( (int) (- (svet.getHrac().x /2) - (float)Math.Sin(azimuth)),
					(int) (- (svet.getHrac().y /2) + (float)Math.Cos(azimuth)) );
			}
			else 
				if (pressed == 'h' || pressed == 'r')
			{
				svet.setHracHP();
				azimuth = 0;
				zenith = 0;
				mouseX = 0;
				mouseY = 10;
			}
			else 
				if (pressed == 'x')
			{
				// Application.Run in Main was started without a form, so only Application.Exit
				// ends the loop and lets Main dispose the device.
				Close();
				Application.Exit();
			}
			else 
				if (pressed == 'k')
			{
				// Releasing the mouse also freezes movement, because UpdateKeyboard and
				// UpdateMouse return early while drzKrysu is false.
				drzKrysu = !drzKrysu;
				if (drzKrysu)
					Cursor.Hide();
				else
					Cursor.Show();
			}
			else 
				if (pressed == 'u')
			{
				invertMouse = !invertMouse;
			}
			else 
				if (pressed == 'l') // velkej dialog
			{
				try
				{
					// The cursor is freed for the dialog and captured again afterwards, whether a
					// file was chosen or not.
					if (drzKrysu)
						Cursor.Show();
					drzKrysu = false;

					OpenFileDialog openForm = new OpenFileDialog();
					openForm.Title = "Load map";
					openForm.Filter = "Map file (*.map, *.txt)|*.map;*.txt";
					openForm.FilterIndex = 0;
					if (openForm.ShowDialog()== DialogResult.OK)
					{
						// The new world reuses the device and the data file; Kolize must be
						// rebuilt with it, and the view angles reset.
						svet = new Svet(device, dat);
						svet.LoadMap(openForm.FileName);
						svet.SetRenderForm(this);
						kolize = new Kolize(svet);


						azimuth = 0;
						zenith = 0;
						mouseX = 0;
						mouseY = 10;
					}
					this.drzKrysu = true;
					Cursor.Hide();
				}
				catch(Exception err)
				{
					Console.WriteLine("Nastala chyba s dialogem...");
					Console.WriteLine(err);
				}
			}
			else 
				if (pressed == '1' || pressed == '+')
				bRenderWireFrame = !bRenderWireFrame;
			else 
				if (pressed == '2' || pressed == 'ě')
				bRenderNoLights = !bRenderNoLights;
			else 
				if (pressed == '3' || pressed == 'š')
				bRenderNoFog = !bRenderNoFog;
			else 
				if (pressed == '4' || pressed == 'č')
				bRenderNoTextures = !bRenderNoTextures;
			else 
				if (pressed == '\t') // vypsat helpy
				svet.ToggleHelp();
			
		}

		/// <summary>
		/// Update movements from keyboard.
		/// </summary>
		private void UpdateKeyboard()
		{
			// Bit 1 marks forward or back movement and bit 2 marks sideways movement.
			int pohnul = 0;

			Hrac hracStary = svet.getHrac();
			Hrac hracNovy = hracStary;

			// rychlost pohybu
			float speed = 2.5f * dobaVykreslovani;

			// Keys are polled before the early returns, so the read happens every frame.
			Key[] iKeys = keyboard.GetPressedKeys();

			if (drzKrysu == false)
				return;


			if (svet.isPlayerMovable == false)
				return;

			// Each key adds its own step, so W and S held together cancel while still setting bit
			// 1.
			foreach (Key iKey in iKeys)
			{
				if (iKey == Key.W || iKey == Key.UpArrow) // 17
				{
					hracNovy.y -= speed*(float)Math.Cos(azimuth);
					hracNovy.x += speed*(float)Math.Sin(azimuth);
					pohnul |= 1;
				}
				else if (iKey == Key.S || iKey == Key.DownArrow) // 31
				{
					hracNovy.y += speed*(float)Math.Cos(azimuth);
					hracNovy.x -= speed*(float)Math.Sin(azimuth);
					pohnul |= 1;
				}
				else if (iKey == Key.A || iKey == Key.LeftArrow) // 30
				{
					// Strafing moves along the heading turned 90° one way or the other.
					hracNovy.y += speed*(float)Math.Cos(azimuth - (float)(Math.PI / 2));
					hracNovy.x -= speed*(float)Math.Sin(azimuth - (float)(Math.PI / 2));
					pohnul |= 2;
				}
				else if (iKey == Key.D || iKey == Key.RightArrow) // 32
				{
					hracNovy.y += speed*(float)Math.Cos(azimuth + (float)(Math.PI / 2));
					hracNovy.x -= speed*(float)Math.Sin(azimuth + (float)(Math.PI / 2));
					pohnul |= 2;
				}
			}

			if (pohnul == 0)
				return;

			// When both bits are set, the offset is divided by √2 so a diagonal move covers the
			// same distance as a straight one. For example, two 0.04 steps give a length of 0.057,
			// which becomes 0.04.
			if ((pohnul & 1) == 1 && (pohnul & 2) == 2)
			{
				hracNovy.x = hracStary.x + (hracNovy.x - hracStary.x) / (float)Math.Sqrt(2);
				hracNovy.y = hracStary.y + (hracNovy.y - hracStary.y) / (float)Math.Sqrt(2);
			}

			// Kolize gets both the old and the proposed position and returns the position actually
			// stored.
			hracNovy = kolize.UpravPohyb(hracStary, hracNovy);

			svet.setHrac(hracNovy); // posunout hrace
		}

		private void UpdateMouse ()
		{
			if (drzKrysu == false)
				return;

			if (svet.isPlayerMovable == false)
				return;

			// kurzor
			MouseState mouseState = mouse.CurrentMouseState;

			// With no motion the method returns before recentring the cursor.
			if (mouseState.X == 0 && mouseState.Y == 0)
				return;

			if (mouseState.X != 0)
			{
				// Moving across the full form width turns 360°. For example, with Width 640 and
				// mouseX 160 the yaw is -π/2.
				mouseX += mouseState.X;
				// prevedeni na uhel
				azimuth = (-mouseX / (float)Width) * 2 * (float)Math.PI;
			}
			if (mouseState.Y != 0)
			{
				mouseY += mouseState.Y;
				// prevedeni na uhel
				zenith = (-mouseY / (float)Height) * (float)Math.PI / 2;
				if (invertMouse)
					zenith = -zenith;

				if (zenith > Math.PI / 2)
				{
					zenith = (float)(Math.PI / 2);
					mouseY -= mouseState.Y;
				}
				if (zenith < -Math.PI / 2)
				{
					zenith = -(float)(Math.PI / 2);
					mouseY -= mouseState.Y;
				}
			}
			
			// Recentring keeps the hidden cursor inside the window so the next deltas keep coming.
			if (drzKrysu && (mouseState.X != 0 || mouseState.Y != 0))
				Cursor.Position = new Point(Left + (Width/2),Top + (Height/2));
		}

		/// <summary>
		/// Print FPS on screen.
		/// </summary>
		/// <param name="_fps">FPS.</param>
		private void printFPS (int _fps)
		{
			
			// Drawn at the top left of the client area.
			d3dFont.DrawText(null, "FPS: " + _fps, ClientRectangle, DrawTextFormat.WordBreak, Color.GreenYellow);

		}
		
		/// <summary>
		/// Write text on screen.
		/// </summary>
		/// <param name="sprite"></param>
		/// <param name="text">Text to draw.</param>
		/// <param name="rect">Rectangle for text.</param>
		/// <param name="format"></param>
		/// <param name="color">Color of text.</param>
		public void drawText(Microsoft.DirectX.Direct3D.Sprite sprite, string text, Rectangle rect, DrawTextFormat format, Color color)
		{
			// Lets other objects draw with this form's Direct3D font, which exists only once
			// D3DInit has run.
			d3dFont.DrawText(sprite, text, rect, format, color);
		}
		
		/// <summary>
		/// Handle managed messagest.
		/// </summary>
		/// <param name="m"></param>
		protected override void WndProc( ref Message m )
		{
			// 0x000f is WM_PAINT. After the frame is drawn and base processing is done, another
			// paint message is sent to this window, so frames follow one another without a timer.
			if (0x000f == m.Msg)
			{
				Render();
				base.WndProc (ref m);
				SendNotifyMessage(Handle, 0x000f, IntPtr.Zero, IntPtr.Zero);
			}
			else
				base.WndProc (ref m);
		}
		
		/// <summary>
		/// Main entry of program. Create render form, init it and call application Run.
		/// </summary>
		[STAThread]
		public static void Main()
		{
			RenderForm renderForm = new RenderForm();
			// InputInit runs only if D3DInit succeeded; if either fails, the form is never shown.
			if (renderForm.D3DInit() && renderForm.InputInit())
			{
				renderForm.Show();
				Application.Run();
			}
			if (device != null)
				device.Dispose();
			renderForm = null;
		}
	}
}
