using System;
using Microsoft.DirectX;

namespace zalvofen
{
	/// <summary>
	/// @brief Trida zajistujici kolize na scene.
	/// </summary>
	class Kolize
	{
		private const float hracRadius = 0.5f;		//!< Poloměr zabráněné oblasti kolem hráče.
		private Svet svet;							//!< Svet, ve kterem se kolize resi.

		public Kolize(Svet svet)
		{
			this.svet = svet;
		}

		/// <summary>
		/// @brief Trida, ktera oresi veskere kolize.
		/// </summary>
		/// 
		/// <param name="stary">Hrac se souradnicemi, ktere byli na startu behu.</param>
		/// <param name="novy">Hrac se soradnicemi, ktere si chce sam upravit.</param>
		/// 
		/// <returns>
		/// 	novy: Hodnota vse kolizni po aplikaci na novou hodnot.
		/// </returns>
		public Hrac UpravPohyb(Hrac stary, Hrac novy)
		{
			int[,] kolSouradnice = new int[,] {{0, -1}, {1, 0}, {0, 1}, {-1, 0}, {-1, -1}, {1, -1}, {1, 1}, {-1, 1}}; //levý horní roh je (0,0)

			//omezeni, aby se hrac nemohl dostat mimo mapu
			if (-novy.x <= hracRadius)
				novy.x = -hracRadius;
			if (-novy.y <= hracRadius)
				novy.y = -hracRadius;
			// x indexes map rows and is bounded by height; y indexes columns and is bounded by
			// width.
			if (-novy.x >= svet.height*2-hracRadius)
				novy.x = -(svet.height*2-hracRadius);
			if (-novy.y >= svet.width*2-hracRadius)
				novy.y = -(svet.width*2-hracRadius);

			//pro kazde policko okolo hrace
			for (int a=0; a<8; a++)
			{				
				try
				{
					// Tiles are 2 units wide and coordinates are negated, so the cast truncates -x
					// before integer division: x = -5.3 gives 5, then tile 2. Neighbours come from
					// the old position.
					int i = (int)-stary.x/2 + kolSouradnice[a,0];
					int j = (int)-stary.y/2 + kolSouradnice[a,1];

					//policka mimo mapu preskocime
					if (i>=0 && j>=0 && 
						i<=svet.height-1 && j<=svet.width-1)
					{
						//pokud je policko okolo zed = overit pokud je hrac blizko
						if ((svet.map[i][j]=='*' || (svet.map[i][j]>='a' && svet.map[i][j]<='n') || svet.KolizeObjects(i, j)) && 
							(-novy.x > i*2-hracRadius && -novy.x < i*2+2+hracRadius && -novy.y > j*2-hracRadius && -novy.y < j*2+2+hracRadius))
						{

							//osetrim kolizi (umoznuju pohyb ostatnim smerum)
							if (a == 4 || a == 0 || a == 5) novy.y = -(j*2+2+hracRadius);
							// Diagonal neighbours (a 4..7) push the player back on both axes.
							if (a == 2 || a == 6 || a == 7) novy.y = -(j*2-hracRadius);
							if (a == 1 || a == 5 || a == 6) novy.x = -(i*2-hracRadius);
							if (a == 3 || a == 7 || a == 4) novy.x = -(i*2+2+hracRadius);
						}
					}
				}
				catch(Exception e)
				{
					// Any exception is printed and the next neighbour is checked.
					Console.WriteLine(e);
				}
			}

            return novy;
		}
	}
}
