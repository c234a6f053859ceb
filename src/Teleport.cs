using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace zalvofen
{
	/// <summary>
	/// @brief Třída reprezentující teleport.
	/// </summary>
	class Teleport : MapObject
	{
		/// <summary>
		/// The whole effect lasts 0.5 s: fog rises for 0.25 s, the jump follows, then fog clears
		/// for 0.25 s.
		/// </summary>
		public const float crossFadeTime = 0.5f; //!< Doba, za kterou se projde přechod z teleportu.

		/// <summary>
		/// @brief Konstruktor.
		/// </summary>
		/// 
		/// <param name="dev">Mé representace Direct3D device.</param>
		/// <param name="dat">Moje representace datového souboru.</param>
		/// <param name="type">Typ objektu</param>
		/// 
		public Teleport(Device dev, DatLoader dat, char type)
			: base(dev, dat, type)
		{
			device = dev;

			// Read once here; the end of every fade restores this constructor-time density,
			// whatever was set since.
			origFogDensity=device.RenderState.FogDensity; //pamatuj si puvodni default hustotu mlhy

			try { //nacti textury
				tb = TextureLoader.FromStream(device, dat.GetItem("textury/teleportbottom.jpg"));
				if (tb == null) throw new Exception("Nelze nacist texturu");
				tt = TextureLoader.FromStream(device, dat.GetItem("textury/teleporttop.jpg"));
				if (tt == null) throw new Exception("Nelze nacist texturu");
			} catch(Exception e){
				MessageBox.Show("Nepovedlo se nacist texturu pro teleport.");
				Console.WriteLine(e);
			}

			//vytvor bufer pro spodni texturu, ta se kresli kvuli FogColoru, takze se neda udelat v Stena.Render
			vb = new VertexBuffer(typeof(CustomVertex.PositionNormalTextured), 5, device, 
				Usage.WriteOnly, CustomVertex.PositionNormalTextured.Format, Pool.Managed);
			// Floor quad at y = 0 facing up, built as a 5-vertex strip like the wall faces.
			CustomVertex.PositionNormalTextured[] verts = (CustomVertex.PositionNormalTextured[])vb.Lock(0,0);
			verts[0] = new CustomVertex.PositionNormalTextured(2f, 0f, 0f, 0.0f, 1.0f, 0f, 1.0f, 1.0f);
			verts[1] = new CustomVertex.PositionNormalTextured(0f, 0f, 0f, 0.0f, 1.0f, 0f, 0.0f, 1.0f);
			verts[2] = new CustomVertex.PositionNormalTextured(2f, 0f, 2f, 0.0f, 1.0f, 0f, 1.0f, 0.0f);
			verts[3] = new CustomVertex.PositionNormalTextured(0f, 0f, 0f, 0.0f, 1.0f, 0f, 0.0f, 1.0f);
			verts[4] = new CustomVertex.PositionNormalTextured(0f, 0f, 2f, 0.0f, 1.0f, 0f, 0.0f, 0.0f);
			vb.Unlock();

			//vytvor bufer pro vrchni texturu, ta se kresli presne stejne jako Stena.Render, takze se da udelat zde
			vt = new VertexBuffer(typeof(CustomVertex.PositionNormalTextured), 5, device, 
				Usage.WriteOnly, CustomVertex.PositionNormalTextured.Format, Pool.Managed);
			// Ceiling quad at y = 3 facing down.
			verts = (CustomVertex.PositionNormalTextured[])vt.Lock(0,0);
			verts[0] = new CustomVertex.PositionNormalTextured(2f, 3f, 2f, 0.0f, -1.0f, 0f, 1.0f, 1.0f);
			verts[1] = new CustomVertex.PositionNormalTextured(0f, 3f, 2f, 0.0f, -1.0f, 0f, 0.0f, 1.0f);
			verts[2] = new CustomVertex.PositionNormalTextured(2f, 3f, 0f, 0.0f, -1.0f, 0f, 1.0f, 0.0f);
			verts[3] = new CustomVertex.PositionNormalTextured(0f, 3f, 2f, 0.0f, -1.0f, 0f, 0.0f, 1.0f);
			verts[4] = new CustomVertex.PositionNormalTextured(0f, 3f, 0f, 0.0f, -1.0f, 0f, 0.0f, 0.0f);
			vt.Unlock();
		}

		public override void Render()
		{
			//pokud probiha crossfade, tak scenu zahal do mlhy a po skoku ji zase odhal
			if (doCrossfade)
			{
				int fog=0;
				// fog runs 0 to 100 and back. Fading out at elapsedTime 0.125 gives 50; fading in
				// at 0.375 gives (0.5 - 0.375) / 0.25 × 100 = 50.
				if (fadeOut) fog=(int)((elapsedTime/(crossFadeTime/2))*100);
				else fog=(int)(((crossFadeTime-elapsedTime)/(crossFadeTime/2))*100);

				// Density moves from the original toward 1. From 0.05 with fog 50: 0.05 + 0.0095 ×
				// 50 = 0.525. Colour peaks at grey (100, 100, 100).
				device.RenderState.FogDensity = origFogDensity+((1-origFogDensity)/100)*fog;
				device.RenderState.FogColor = Color.FromArgb(fog ,fog ,fog );
				
				elapsedTime += renderTime;
				// Runs once per fade: fadeOut is cleared by the first frame that ends past 0.25 s.
				// With 0.5 s frames, the jump comes on the first frame and the fade ends on the
				// second.
				if (elapsedTime > (crossFadeTime/2) && fadeOut)
				{
					PlayerJump();
					fadeOut = false;
				}				
				if (elapsedTime > crossFadeTime)
				{
					doCrossfade = false;
					device.RenderState.FogDensity=origFogDensity;
					// The fade always ends on black fog, not on the colour in use before it.
					device.RenderState.FogColor = Color.Black;
				}
			}

			device.VertexFormat = CustomVertex.PositionNormalTextured.Format;

			if (!noTexture)
				device.SetTexture(0, tb);
			device.SetStreamSource(0, vb, 0);
			device.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 3);

			if (!noTexture)
				device.SetTexture(0, tt);
			device.SetStreamSource(0, vt, 0);
			device.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 3);
		}

		/// <summary>
		/// @brief Metoda, pokud je hrac nad objektem - startuje krossfade.
		/// </summary>
		/// 
		/// <returns>Vzdy false.</returns>
		public override  bool PlayerOver()
		{
			// Calling this during a fade restarts it from zero.
			fadeOut = true;
			doCrossfade = true;
			elapsedTime = 0f;
			return false;			
		}

		/// <summary>
		/// @brief Metoda nastavujici svet a hledajici vsechna teleportacni pole.
		/// </summary>
		/// 
		/// <param name="svet">Trida uchovavajici zakladni informace o hre a hraci.</param>
		public override void setSvet(Svet svet)
		{
			base.setSvet(svet);

			// Columns in the outer loop, so the list is ordered by column, then row. "Next
			// teleport" follows this order.
			for(int y=0; y<svet.width; y++)
			{
				for(int x=0; x<svet.height; x++)
				{
					if (svet.map[x][y]=='+')
					{
						// The pair is stored swapped: intXY.x holds the column and intXY.y the
						// row.
						teleports.Add(new intXY(y, x));
					}
				}
			}
		}

		/// <summary>
		/// @brief Metoda ktera se stara o teleport hrace na jine teleportacni misto.
		/// </summary>
		public void PlayerJump()
		{
			// If this cell is not in the list, j stays -1, becomes 0, and the player goes to the
			// first teleport.
			int j=-1;
			for(int i=0; i<teleports.Count; i++)
			{
				if (((intXY)teleports[i]).x == objectX && ((intXY)teleports[i]).y == objectY)
				{
					j=i;
					break;
				}
			}
			//pokud se jedna o posledni tak skoc na prvni, jinak posun na dalsi
			j++;
			if (!(j<teleports.Count))
			{
				j=0;
			}
			// A cell's centre is -(2·index + 1) on each axis; row 2, column 4 gives (-5, -9).
			svet.setHrac(-((intXY)teleports[j]).y*2-1, -((intXY)teleports[j]).x*2-1, true);
		}

		private Texture tt;											//!< Vrchni textura pro teleport.
		private Texture tb;											//!< Spodni textura pro teleport.
		private VertexBuffer vb;									//!< Vertexbuffer pro botomni texturu.
		private VertexBuffer vt;									//!< Vertexbuffer pro topni texturu. 
		public float origFogDensity = 0.0f;							//!< Hodnota mlhy, kterou si chvili zapamatuji.
		private bool fadeOut = false;								//!< Booleanova promenna rikajici zda se jedna o faze Fade in nebo Fade out.
		private bool doCrossfade = false;							//!< Booleanova promenna rikajici zda dochazi ke Crossfadu nebo ne.
		private float elapsedTime = 0f;								//!< Promenna uchovavajici preplynuly cas, pouzivano rozsirenim efektu kroosfade.

		private ArrayList teleports = new ArrayList();				//!< Uklada si teleportacni pole.

		/// <summary>
		/// @brief Trida pro ukladani teleportacnich vstupu.
		/// </summary>
		private class intXY
		{
			public int x; //!<celociselna promenna uchovavajici prepocitanou x hodnotu.
			public int y; //!<celociselna promenna uchovavajici prepocitanou y hodnotu.

			public intXY(int x, int y)
			{
				this.x = x;
				this.y = y;
			}
		}
	}
}
