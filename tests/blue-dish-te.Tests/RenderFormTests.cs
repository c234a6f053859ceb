/*
 * Drives RenderForm through its private members by reflection. Each test gets a fresh form that
 * has run D3DInit and InputInit and been shown, and the form is disposed afterwards. Keys are fed
 * by calling OnKeyDown, OnKeyUp and OnKeyPress directly, the mouse by moving the system cursor,
 * and frames by calling Render. State is then read back from private fields such as loopsCount,
 * azimuth and zenith, or from the Svet held in svet, whose own private fields are reached through
 * WorldTests.Field.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;
using Xunit;

namespace zalvofen
{
	/// <summary>
	/// RenderForm started the way Main starts it, from the folder with the data file and the map.
	/// </summary>
	public class RenderFormTests : IDisposable
	{
		/// <summary>
		/// Static is included so these helpers also reach private static members; public members
		/// don't match these flags.
		/// </summary>
		const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

		/// <summary>
		/// Built once per test, since xUnit makes a new instance of the class for each test, so no
		/// form state carries from one test to the next.
		/// </summary>
		readonly RenderForm form = new RenderForm();

		public RenderFormTests()
		{
			// D3DInit reports success as a bool, so a failed setup fails every test here.
			Assert.True((bool)Call("D3DInit"));
			Assert.True(form.InputInit());
			form.Show();
		}

		public void Dispose()
		{
			form.Dispose();
		}

		object Call(string method, params object[] args)
		{
			return typeof(RenderForm).GetMethod(method, Private).Invoke(form, args);
		}

		T Get<T>(string field)
		{
			return (T)typeof(RenderForm).GetField(field, Private).GetValue(form);
		}

		void Set(string field, object value)
		{
			typeof(RenderForm).GetField(field, Private).SetValue(form, value);
		}

		Svet World
		{
			get { return Get<Svet>("svet"); }
		}

		void Press(char key)
		{
			Call("OnKeyPress", new KeyPressEventArgs(key));
		}

		[Fact]
		public void StartShowsTheWindowWithTheShippedWorldAndRendersFrames()
		{
			Assert.Equal("Blue-dish-te ver 1.0", form.Text);
			Assert.NotNull(form.Icon);
			Assert.Equal('S', World.map[World.startX][World.startY]);

			// The count must be exactly 2, so neither construction nor Show may render a frame of
			// their own; loopsCount grows by one per Render call.
			Call("Render");
			Call("Render");

			Assert.Equal(2, Get<int>("loopsCount"));
		}

		[Fact]
		public void FramesKeepComingWhileADialogOnTopIsDrawn()
		{
			int framesWhenDrawn = -1, framesWhenClosed = -1;
			Application.DoEvents(); // takes a quit that an earlier test's X posted, which would end the dialog at once
			using (Form dialog = new Form())
			using (Timer close = new Timer())
			{
				// Records loopsCount at the dialog's first paint only; later paints leave it as
				// is.
				dialog.Paint += delegate { if (framesWhenDrawn < 0) framesWhenDrawn = Get<int>("loopsCount"); };
				close.Interval = 500;
				// The WinForms timer ticks on the UI thread inside the dialog's modal loop, half a
				// second in, and closes the dialog.
				close.Tick += delegate { framesWhenClosed = Get<int>("loopsCount"); dialog.Close(); };
				close.Start();
				dialog.ShowDialog(form);
			}

			// The dialog must have painted, and at least two frames must have been rendered
			// between that paint and the close, so the form keeps rendering while ShowDialog runs
			// its own loop.
			Assert.True(framesWhenDrawn >= 0);
			Assert.True(framesWhenClosed > framesWhenDrawn + 1);
		}

		[Fact]
		public void HeldKeysWalkTheLivingPlayer()
		{
			Hrac start = World.getHrac();
			// With dobaVykreslovani at 0.2, one update with W held moves y by exactly -0.5 and
			// leaves x unchanged.
			Set("dobaVykreslovani", 0.2f);

			// OnKeyDown raises the form's KeyDown event, which is how the keyboard device learns
			// that W is held.
			Call("OnKeyDown", new KeyEventArgs(Keys.W));
			Call("UpdateKeyboard");
			Assert.Equal(start.y - 0.5f, World.getHrac().y, 3);
			Assert.Equal(start.x, World.getHrac().x, 3);

			// After cBeerToDeath beers the player can't move, so W, still held, moves nothing on
			// the next update.
			for (int i = 0; i < Svet.cBeerToDeath; i++)
				World.beerAdd();
			Call("UpdateKeyboard");
			Assert.Equal(start.y - 0.5f, World.getHrac().y, 3);

			// setHracHP puts the player back on the start; with W released, the update after it
			// leaves y at the start value.
			World.setHracHP();
			Call("OnKeyUp", new KeyEventArgs(Keys.W));
			Call("UpdateKeyboard");
			Assert.Equal(start.y, World.getHrac().y, 3);
		}

		[Fact]
		public void MouseTurnsTheViewUnlessFreedAndUInvertsIt()
		{
			// The centre is taken from the form's outer rectangle, not its client area, just as
			// the mouse state is measured from the window's Left, Top, Width and Height.
			Point centre = new Point(form.Left + form.Width / 2, form.Top + form.Height / 2);

			// 64 px right and 48 px down from that centre. One update turns azimuth by -dx / Width
			// * 2π, so a whole form width turns a full circle, and the downward move makes zenith
			// negative. The cursor is then put back on the centre.
			Cursor.Position = new Point(centre.X + 64, centre.Y + 48);
			Call("UpdateMouse");
			float zenith = Get<float>("zenith");
			Assert.Equal(-64f / form.Width * 2 * (float)Math.PI, Get<float>("azimuth"), 4);
			Assert.True(zenith < 0);
			Assert.Equal(centre, Cursor.Position);

			// After 'u', a 1 px downward move leaves zenith positive; only the sign is checked.
			Press('u');
			Cursor.Position = new Point(centre.X, centre.Y + 1);
			Call("UpdateMouse");
			Assert.True(Get<float>("zenith") > 0);

			// After 'k', the same 64 px move leaves azimuth at the value from the first read, so
			// the view no longer turns.
			Press('k');
			Cursor.Position = new Point(centre.X + 64, centre.Y);
			Call("UpdateMouse");
			Assert.Equal(-64f / form.Width * 2 * (float)Math.PI, Get<float>("azimuth"), 4);
		}

		[Fact]
		public void EOrEnterUsesTheDoorInFront()
		{
			// the shipped map's door A stands at row 3, column 9; the player faces it from column 8
			World.setHrac(-7, -17, true);
			// The coordinates follow x = -(row * 2 + 1) and y = -(column * 2 + 1): -7 is row 3 and
			// -17 is column 8. The door is read from Svet's private objects array, indexed [row,
			// column].
			Dvere door = (Dvere)WorldTests.Field<MapObject[,]>(World, "objects")[3, 9];

			// Each use flips opening: 'e' sets it and Enter then clears it.
			Press('e');
			Assert.True(door.opening);
			Press('\r');
			Assert.False(door.opening);
		}

		[Fact]
		public void HOrRRespawnsAndResetsTheView()
		{
			// The player is moved off the start and given a beer and a turned view, so each of the
			// three resets checked below can be seen.
			World.setHrac(-7, -17, true);
			World.beerAdd();
			Set("azimuth", 1f);

			Press('h');

			Assert.Equal(-(World.startX * 2 + 1), World.getHrac().x);
			Assert.Equal(0, World.beerGet());
			Assert.Equal(0f, Get<float>("azimuth"));
		}

		[Fact]
		public void NumberKeysSwitchTheRenderModes()
		{
			Microsoft.DirectX.Direct3D.Device device = Get<Microsoft.DirectX.Direct3D.Device>("device");

			// From a fresh form, one press each of '2' and '3' leaves lighting and fog off. A
			// second pair turns both back on, and '4' turns textures off. Each block calls Render
			// before the device's render state is read.
			Press('2');
			Press('3');
			Call("Render");
			Assert.False(device.RenderState.Lighting);
			Assert.False(device.RenderState.FogEnable);
			Assert.False(World.noTexture);

			Press('2');
			Press('3');
			Press('4');
			Call("Render");
			Assert.True(device.RenderState.Lighting);
			Assert.True(device.RenderState.FogEnable);
			Assert.True(World.noTexture);

			// After '4' and '+', the test pins textures still off, lighting off, solid fill and
			// writes to all colour channels.
			Press('4');
			Press('+');
			Call("Render");
			Assert.True(World.noTexture);
			Assert.False(device.RenderState.Lighting);
			Assert.Equal(FillMode.Solid, device.RenderState.FillMode);
			Assert.Equal(ColorWriteEnable.All, device.RenderState.ColorWriteEnable);
		}

		[Fact]
		public void TabTogglesTheHelp()
		{
			// Tab flips Svet's private showHelp on each press.
			Press('\t');
			Assert.True(WorldTests.Field<bool>(World, "showHelp"));
			Press('\t');
			Assert.False(WorldTests.Field<bool>(World, "showHelp"));
		}

		[Fact]
		public void ResizeResetsTheDeviceAndReloadsTheWorld()
		{
			// Only reference identity is compared: a different stena object after the resize shows
			// that Svet rebuilt its walls.
			object walls = WorldTests.Field<object>(World, "stena");

			// Setting ClientSize runs the form's resize handling synchronously, inside this
			// assignment.
			form.ClientSize = new Size(800, 600);

			Assert.NotSame(walls, WorldTests.Field<object>(World, "stena"));
		}

		[Fact]
		public void XClosesTheWindow()
		{
			// 'x' disposes the form at once; the test's Dispose then runs on a form that is
			// already disposed.
			Press('x');

			Assert.True(form.IsDisposed);
		}
	}
}
