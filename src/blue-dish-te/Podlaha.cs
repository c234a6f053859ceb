/*
 * Builds and draws one textured 2×2 floor tile lying in the plane y = 0 with an upward normal,
 * taking its texture from the data file.
 */
namespace zalvofen
{
	using System;
	using Microsoft.DirectX;
	using Microsoft.DirectX.Direct3D;
	using System.Windows.Forms;

	class Podlaha
	{
		Device device;
		VertexBuffer vb = null;
		Texture t;

		public char type = (char) 0x20;

		/// <summary>
		/// When true, Render leaves whatever texture is already bound on stage 0; RenderForm
		/// unbinds it itself before drawing with textures off.
		/// </summary>
		public bool noTexture = false;

		/// <summary>
		/// Create floor.
		/// </summary>
		/// <param name="dev">Device.</param>
		public Podlaha (Device dev, DatLoader dat)
		{
			device = dev;
			try
			{
				t = TextureLoader.FromStream(device, dat.GetItem("textury/podlaha.jpg"));
                        
				if (t == null) 
					throw (new Exception("Nelze nacist texturu"));
			}
			catch (Exception e)
			{
				// A failed or null load only warns, so construction goes on with t unset and the
				// vertex buffer is still built.
				MessageBox.Show("Nepovedlo se nacist texturu pro podlahu.");
				Console.WriteLine(e);
			}

			vb = new VertexBuffer(
				typeof(CustomVertex.PositionNormalTextured), 
				5, device, 
				Usage.WriteOnly, 
				CustomVertex.PositionNormalTextured.Format, 
				Pool.Managed);
        
			CustomVertex.PositionNormalTextured[] verts = 
				(CustomVertex.PositionNormalTextured[]) vb.Lock(0, 0);
			// triangle 1
			verts[0]= new CustomVertex.PositionNormalTextured(2f,  0f,  0f, 0,1,0, 1, 1);
			verts[1]= new CustomVertex.PositionNormalTextured(0f,  0f,  0f, 0,1,0, 0, 1);
			verts[2]= new CustomVertex.PositionNormalTextured(2f,  0f,  2f, 0,1,0, 1, 0);
			// triangle 2
			verts[3]= new CustomVertex.PositionNormalTextured(0f,  0f,  0f, 0,1,0, 0, 1);
			verts[4]= new CustomVertex.PositionNormalTextured(0f,  0f,  2f, 0,1,0, 0, 0);
			vb.Unlock();
		}

		public void Render()
		{
			if (!noTexture)
				device.SetTexture(0, t);
			device.SetStreamSource(0, vb, 0);
			device.VertexFormat = CustomVertex.PositionNormalTextured.Format;
			// Three strip triangles over five vertices: the middle one, (1,2,3), has the origin at
			// both vertices 1 and 3, so it has no area and only the two listed triangles show.
			device.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 3);
		}
	}
}
