/*
 * Exercises Svet, Kolize and the map objects on a Direct3D device made over a new, never shown
 * Form, with a small map written to a temporary file for each test. Positions go through Tile,
 * which turns a tile's row and column into the player's x and y. Time goes through Frames, which
 * calls Svet.Render in half-second steps, so doors, teleports and returning bottles and chips
 * advance only while frames run. Stepping is done with setHrac, which is where pickups are taken;
 * private fields are read with Field, which RenderFormTests uses too.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace zalvofen
{
	/// <summary>
	/// The world (Svet, Kolize, the map objects) on the stand-in device, as D3DInit joins them.
	/// </summary>
	public class WorldTests
	{
		// row 1: start, floor, beer, chips, open edge; row 2: teleport, door, floor, teleport, open edge
		const string TestMap = "6x4\n******\n*S TU \n*+A + \n******\n";

		/// <summary>
		/// Each test gets its own svet with the test map loaded, since xUnit builds the class
		/// afresh per test.
		/// </summary>
		readonly Svet svet;

		public WorldTests()
		{
			Microsoft.DirectX.Direct3D.Device device = new Microsoft.DirectX.Direct3D.Device(0, DeviceType.Hardware, new Form(),
				CreateFlags.SoftwareVertexProcessing, new PresentParameters());
			device.RenderState.FogDensity = 0.05f;
			// LoadMap reads TestMap from a temporary file that is deleted once loaded; its result
			// is asserted, so a map that fails to load fails at setup.
			svet = new Svet(device, DatLoader.LoadDataFile("blue-dish-te.dat"));
			string path = Path.GetTempFileName();
			File.WriteAllText(path, TestMap);
			Assert.True(svet.LoadMap(path));
			File.Delete(path);
		}

		internal static T Field<T>(object owner, string name)
		{
			// Reads only instance non-public fields declared on the object's own runtime type, so
			// a private field of a base class isn't found.
			return (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(owner);
		}

		/// <summary>
		/// Tile centres sit at odd negative coordinates two units apart: Tile(1, 2) gives x = -3
		/// and y = -5. A fractional row such as 0.6 gives a point between centres (x = -2.2).
		/// </summary>
		static Hrac Tile(float row, float column)
		{
			Hrac hrac = new Hrac();
			hrac.x = -(row * 2 + 1);
			hrac.y = -(column * 2 + 1);
			return hrac;
		}

		void StepTo(int row, int column)
		{
			svet.setHrac(Tile(row, column));
		}

		void Frames(float seconds)
		{
			// renderTime is fixed at 0.5 and the loop steps by that field, so Frames(1) calls
			// Render twice and Frames(9) eighteen times.
			svet.renderTime = 0.5f;
			for (float t = 0; t < seconds; t += svet.renderTime)
				svet.Render();
		}

		[Fact]
		public void ShippedMapLoadsWithThePlayerOnTheStart()
		{
			// Shares the fixture's device, read from svet's private field, and loads the map
			// shipped in the working folder instead of TestMap.
			Svet shipped = new Svet(Field<Microsoft.DirectX.Direct3D.Device>(svet, "device"), DatLoader.LoadDataFile("blue-dish-te.dat"));

			Assert.True(shipped.LoadMap("semestralka.map"));

			Assert.Equal('S', shipped.map[shipped.startX][shipped.startY]);
			Assert.Equal(-(shipped.startX * 2 + 1), shipped.getHrac().x);
			Assert.Equal(-(shipped.startY * 2 + 1), shipped.getHrac().y);
		}

		[Fact]
		public void LoadMapBuildsEachObjectAtItsTile()
		{
			MapObject[,] objects = Field<MapObject[,]>(svet, "objects");

			Assert.Equal(6, svet.width);
			Assert.Equal(4, svet.height);
			Assert.IsType<LahevObject>(objects[1, 3]);
			Assert.IsType<ChipsyObject>(objects[1, 4]);
			Assert.IsType<Teleport>(objects[2, 1]);
			Assert.IsType<Dvere>(objects[2, 2]);
			Assert.IsType<Teleport>(objects[2, 4]);
			Assert.Null(objects[1, 2]);
			Assert.Equal(Tile(1, 1), svet.getHrac());
		}

		[Fact]
		public void CollisionsKeepThePlayerOutOfWallsClosedDoorsAndOffTheEdge()
		{
			// UpravPohyb takes the old and the wanted position and returns the allowed one. Row 1
			// spans x from -2 to -4, so the move to -2.2 toward the wall row stops at -2.5, half a
			// unit short of it. The move to -3.8 toward the closed door stops at -3.5. Column 6
			// lies beyond width 6, starting at y = -12, so y = -12.2 stops at -11.5.
			Kolize kolize = new Kolize(svet);

			// the wall above the start
			Assert.Equal(-2.5f, kolize.UpravPohyb(Tile(1, 1), Tile(0.6f, 1)).x);
			// the closed door below
			Assert.Equal(-3.5f, kolize.UpravPohyb(Tile(1, 2), Tile(1.4f, 2)).x);
			// the map's open right edge
			Assert.Equal(-11.5f, kolize.UpravPohyb(Tile(1, 5), Tile(1, 5.6f)).y);

			// Once the door has had a second to open, the same move into it comes back unchanged.
			svet.UseObject(2, 2);
			Frames(1);
			Assert.Equal(Tile(1.4f, 2), kolize.UpravPohyb(Tile(1, 2), Tile(1.4f, 2)));
		}

		[Fact]
		public void DoorOpensAndClosesAfterTenSecondsUnlessThePlayerStandsInIt()
		{
			// KolizeObjects still reports the door as blocking straight after UseObject. One
			// second of frames opens it, and eleven more close it again.
			svet.UseObject(2, 2);
			Assert.True(svet.KolizeObjects(2, 2));
			Frames(1);
			Assert.False(svet.KolizeObjects(2, 2));
			Frames(11);
			Assert.True(svet.KolizeObjects(2, 2));

			svet.UseObject(2, 2);
			Frames(1);
			// The player enters the door tile from the one above and stays there, and the door is
			// still open eleven seconds later.
			StepTo(1, 2);
			StepTo(2, 2);
			Frames(11);
			Assert.False(svet.KolizeObjects(2, 2));

			// Using the open door closes it within a second; this is checked with the player still
			// on the door tile.
			svet.UseObject(2, 2);
			Frames(1);
			Assert.True(svet.KolizeObjects(2, 2));
		}

		[Fact]
		public void BeerMakesDrunkAndTooMuchKills()
		{
			// From the start, the player walks to (1, 2) and onto the bottle at (1, 3), drinks one
			// beer and can still move.
			StepTo(1, 2);
			StepTo(1, 3);
			Assert.Equal(1, svet.beerGet());
			Assert.True(svet.isPlayerMovable);
			// the bottle is gone until it comes back: stepping on it again drinks nothing
			StepTo(1, 2);
			StepTo(1, 3);
			Assert.Equal(1, svet.beerGet());
			// the bottle comes back after a while, and the player still standing there drinks it
			Frames(9);
			Assert.Equal(2, svet.beerGet());

			// Each pass steps off, waits for the bottle and steps back on for one more beer.
			// Starting at 2, the loop adds cBeerToDeath - 2 to reach cBeerToDeath.
			for (int i = 2; i < Svet.cBeerToDeath; i++)
			{
				StepTo(1, 2);
				Frames(9);
				StepTo(1, 3);
			}

			Assert.Equal(Svet.cBeerToDeath, svet.beerGet());
			// At cBeerToDeath the player can't move, and stepping onto (1, 2) leaves the count as
			// it is.
			Assert.False(svet.isPlayerMovable);
			StepTo(1, 2);
			Assert.Equal(Svet.cBeerToDeath, svet.beerGet());
		}

		[Fact]
		public void ChipsTakeOneBeerButNeverBelowZero()
		{
			// Chips eaten at zero beers leave the count at zero rather than negative.
			StepTo(1, 4);
			Assert.Equal(0, svet.beerGet());

			StepTo(1, 3);
			Assert.Equal(1, svet.beerGet());
			// the chips are gone until they come back, then the player standing there eats them
			StepTo(1, 4);
			Assert.Equal(1, svet.beerGet());
			Frames(9);
			Assert.Equal(0, svet.beerGet());
			// chipsCounter counts both eatings, including the first one at zero beers.
			Assert.Equal(2, Field<int>(svet, "chipsCounter"));
		}

		[Fact]
		public void TeleportLeadsToTheNextAndTheLastToTheFirst()
		{
			// The jump happens during a frame, not on stepping: right after StepTo the player is
			// still on (2, 1), and one second of frames later on the next teleport in the map, at
			// (2, 4).
			StepTo(2, 1);
			Assert.Equal(Tile(2, 1), svet.getHrac());
			Frames(1);
			Assert.Equal(Tile(2, 4), svet.getHrac());

			// The player already stands on (2, 4), so the test steps off to (2, 3) and back before
			// waiting; from the last teleport the jump wraps to the first.
			StepTo(2, 3);
			StepTo(2, 4);
			Frames(1);
			Assert.Equal(Tile(2, 1), svet.getHrac());
		}

		[Fact]
		public void RespawnPutsThePlayerBackOnTheStartSober()
		{
			StepTo(1, 2);
			StepTo(1, 3);
			Assert.Equal(1, svet.beerGet());

			// setHracHP puts the player on the start tile, sets the beer count to zero and leaves
			// the player able to move.
			svet.setHracHP();

			Assert.Equal(Tile(1, 1), svet.getHrac());
			Assert.Equal(0, svet.beerGet());
			Assert.True(svet.isPlayerMovable);
		}
	}
}
