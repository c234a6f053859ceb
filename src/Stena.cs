/*
 * Holds the textures and geometry for one wall cell and draws it. The constructor loads five
 * textures and builds four vertex buffers, each a 2-unit-wide, 3-unit-tall face on one side of a
 * 2x2 cell whose corner is at the origin. Render picks a texture from type, then draws only the
 * faces whose bits are set in wallDirection. Callers set type, wallDirection and noTexture after
 * construction and place the cell through the device's world transform before each Render.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace zalvofen
{
	/// <summary>
	/// Trida uchovavajici jednu kostku ze sveta.
	/// </summary>
	class Stena
	{
		/// <summary>
		/// Kept because Render draws through the same device that created the textures and buffers.
		/// </summary>
		private Device device;		//Ukazatel na nas Device, musime kvuli vertex bufferum

		private Texture orig;
		private Texture my_a;
		private Texture my_b;
		private Texture my_c;
		private Texture my_n;

		private VertexBuffer va=null;
		private VertexBuffer vb=null;
		private VertexBuffer vc=null;
		private VertexBuffer vd=null;

		public char type = '*';		//typ textury ze souboru (definovano v Svet.nactiMapu)
		/// <summary>
		/// Bit 1 is the front face (z=0), 2 the left (x=0), 4 the back (z=2) and 8 the right (x=2);
		/// for example 5 draws only front and back, and 0 draws nothing.
		/// </summary>
		public int wallDirection = 0;	//ktere steny vyreslovat ze 4 (kazdy bit muze byt 0 - nedelej, 1 - dela)
		/// <summary>
		/// When true, Render binds no texture, so the faces use whatever texture is already set on
		/// stage 0.
		/// </summary>
		public bool noTexture = false;

		public Stena(Device dev, DatLoader dat)
		{
			device = dev;//nagrabuj device

			// If any load throws, the message is shown and the textures after it stay null, but
			// the vertex buffers are still built.
			try { //nacti textury
				orig = TextureLoader.FromStream(device,dat.GetItem("textury/stena.jpg"));
				if (orig == null) throw new Exception("Nelze nacist texturu.");
				my_a = TextureLoader.FromStream(device,dat.GetItem("textury/my/myzed_a.jpg"));
				if (my_a == null) throw new Exception("Nelze nacist texturu.");
				my_b = TextureLoader.FromStream(device,dat.GetItem("textury/my/myzed_b.jpg"));
				if (my_b == null) throw new Exception("Nelze nacist texturu.");
				my_c = TextureLoader.FromStream(device,dat.GetItem("textury/my/myzed_c.jpg"));
				if (my_c == null) throw new Exception("Nelze nacist texturu.");
				my_n = TextureLoader.FromStream(device,dat.GetItem("textury/my/myzed_num.jpg"));
				if (my_n == null) throw new Exception("Nelze nacist texturu.");
			} catch(Exception e){
				System.Windows.Forms.MessageBox.Show("Nepovedlo se nacist textury pro steny.");
				Console.WriteLine(e);
			}
			//z vertex bufferu - aby se steny generovali jako strip, takze potom uz nebude treba posouvat steny
			//   protoze budou mit striktni smer - predni zastyguje prostor mezi P0 a P1, leva mezi P0 a P2
			//   a tak zbytek.
			//vytvor bufer pro predni stranu, R1
			va = new VertexBuffer(typeof(CustomVertex.PositionNormalTextured), 5, device, 
				Usage.WriteOnly, CustomVertex.PositionNormalTextured.Format, Pool.Managed);
			// Lock(0,0) maps the whole buffer. Vertices 1 and 3 are equal, so a three-triangle
			// strip gives (0,1,2), a degenerate (1,2,3) and (2,3,4), which together cover the quad
			// x 0..2, y 0..3 at z=0.
			CustomVertex.PositionNormalTextured[] verts = (CustomVertex.PositionNormalTextured[])va.Lock(0,0);
			verts[0] = new CustomVertex.PositionNormalTextured(2f,0f,0f, 0.0f, 0.0f, -1.0f, 1.0f, 1.0f);
			verts[1] = new CustomVertex.PositionNormalTextured(0f,0f,0f, 0.0f, 0.0f, -1.0f, 0.0f, 1.0f);
			verts[2] = new CustomVertex.PositionNormalTextured(2f,3f,0f, 0.0f, 0.0f, -1.0f, 1.0f, 0.0f);
			verts[3] = new CustomVertex.PositionNormalTextured(0f,0f,0f, 0.0f, 0.0f, -1.0f, 0.0f, 1.0f);
			verts[4] = new CustomVertex.PositionNormalTextured(0f,3f,0f, 0.0f, 0.0f, -1.0f, 0.0f, 0.0f);
			va.Unlock();

			//vytvor bufer pro levou stranu, R2 - prohozena x a z mapping (-1 0 0)
			vb = new VertexBuffer(typeof(CustomVertex.PositionNormalTextured), 5, device, 
				Usage.WriteOnly, CustomVertex.PositionNormalTextured.Format, Pool.Managed);
			// Same five-vertex layout as the front, laid along z 0..2 at x=0 with a normal
			// pointing to -x.
			verts = (CustomVertex.PositionNormalTextured[])vb.Lock(0,0);
			verts[0] = new CustomVertex.PositionNormalTextured(0f,0f,0f, -1f, 0f, 0.0f, 1.0f, 1.0f);
			verts[1] = new CustomVertex.PositionNormalTextured(0f,0f,2f, -1f, 0f, 0.0f, 0.0f, 1.0f);
			verts[2] = new CustomVertex.PositionNormalTextured(0f,3f,0f, -1f, 0f, 0.0f, 1.0f, 0.0f);
			verts[3] = new CustomVertex.PositionNormalTextured(0f,0f,2f, -1f, 0f, 0.0f, 0.0f, 1.0f);
			verts[4] = new CustomVertex.PositionNormalTextured(0f,3f,2f, -1f, 0f, 0.0f, 0.0f, 0.0f);
			vb.Unlock();

			//vytvor bufer pro zadni stranu, R3 - prohozena x a z mapping (0 0 1)
			vc = new VertexBuffer(typeof(CustomVertex.PositionNormalTextured), 5, device, 
				Usage.WriteOnly, CustomVertex.PositionNormalTextured.Format, Pool.Managed);
			// Back face at z=2, wound from x=0 to x=2 so its normal points to +z.
			verts = (CustomVertex.PositionNormalTextured[])vc.Lock(0,0);
			verts[0] = new CustomVertex.PositionNormalTextured(0f,0f,2f, 0.0f, 0f, 1.0f, 1.0f, 1.0f);
			verts[1] = new CustomVertex.PositionNormalTextured(2f,0f,2f, 0.0f, 0f, 1.0f, 0.0f, 1.0f);
			verts[2] = new CustomVertex.PositionNormalTextured(0f,3f,2f, 0.0f, 0f, 1.0f, 1.0f, 0.0f);
			verts[3] = new CustomVertex.PositionNormalTextured(2f,0f,2f, 0.0f, 0f, 1.0f, 0.0f, 1.0f);
			verts[4] = new CustomVertex.PositionNormalTextured(2f,3f,2f, 0.0f, 0f, 1.0f, 0.0f, 0.0f);
			vc.Unlock();

			//vytvor bufer pro pravou stranu, R4
			vd = new VertexBuffer(typeof(CustomVertex.PositionNormalTextured), 5, device, 
				Usage.WriteOnly, CustomVertex.PositionNormalTextured.Format, Pool.Managed);
			// Right face at x=2, running from z=2 to z=0 with a normal pointing to +x.
			verts = (CustomVertex.PositionNormalTextured[])vd.Lock(0,0);
			verts[0] = new CustomVertex.PositionNormalTextured(2f,0f,2f, 1.0f, 0f, 0f, 1.0f, 1.0f);
			verts[1] = new CustomVertex.PositionNormalTextured(2f,0f,0f, 1.0f, 0f, 0f, 0.0f, 1.0f);
			verts[2] = new CustomVertex.PositionNormalTextured(2f,3f,2f, 1.0f, 0f, 0f, 1.0f, 0.0f);
			verts[3] = new CustomVertex.PositionNormalTextured(2f,0f,0f, 1.0f, 0f, 0f, 0.0f, 1.0f);
			verts[4] = new CustomVertex.PositionNormalTextured(2f,3f,0f, 1.0f, 0f, 0f, 0.0f, 0.0f);
			vd.Unlock();
		}

		public void Render()
		{
			if (!noTexture)
			{
				// Only 'a', 'b', 'c' and 'n' pick their own texture; any other type, including the
				// default '*', uses the plain wall texture.
				switch(type)
				{
					case 'a': device.SetTexture(0,my_a); break;
					case 'b': device.SetTexture(0,my_b); break;
					case 'c': device.SetTexture(0,my_c); break;
					case 'n': device.SetTexture(0,my_n); break;
					default : device.SetTexture(0,orig); break;
				}
			}

			// Set on every call because other objects may change the vertex format between wall
			// renders.
			device.VertexFormat = CustomVertex.PositionNormalTextured.Format;

			if ((wallDirection&1) == 1)
			{
				device.SetStreamSource(0, va, 0);
				// Three primitives match the five-vertex strip, of which two triangles are
				// visible.
				device.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 3);//vyreslime steny
			}
			if ((wallDirection&2) == 2)
			{
				device.SetStreamSource(0, vb, 0);
				device.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 3);
			}
			if ((wallDirection&4) == 4)
			{
				device.SetStreamSource(0, vc, 0);
				device.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 3);
			}
			if ((wallDirection&8) == 8)
			{
				device.SetStreamSource(0, vd, 0);
				device.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 3);
			}
		}
	}	
}
