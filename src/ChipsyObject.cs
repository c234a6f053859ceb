using System;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using System.Runtime;

namespace zalvofen
{
	/// <summary>
	/// Chips pickup: stepping on it removes one beer. It then stays hidden for over 5 s and regrows
	/// over 2 s. With 0.5 s frames it is back on the 16th frame, and a player still on it takes it
	/// on the 17th.
	/// </summary>
	class ChipsyObject : MapObject
	{
		public const float cRotateTimer = 3.0f;				//!< Doba rotace jednoho kola.
		public const float cRegenerationWaiting = 5.0f;		//!< Doba po kterou vypadnuti nepujde znova vzit.
		public const float cRegeneration = 2.0f;			//!< Doba kterou se objekt zregiuje do puvodni velikosti.

		/// <summary>
		/// @brief Konstruktor.
		/// </summary>
		/// 
		/// <param name="dev">Mé representace Direct3D device.</param>
		/// <param name="dat">Moje representace datového souboru.</param>
		/// <param name="type">Typ objektu</param>
		/// 
		public ChipsyObject(Device dev, DatLoader dat, char type)
			: base(dev, dat, type)
		{
			try{ mesh = Mesh.FromStream(dat.GetItem("meshes/chicken.x"),MeshFlags.Managed, dev, out eMaterials);
			}
			catch(Exception e)
			{
				MessageBox.Show("Nepovedlo se nacist objekt Chipsu.");
				Console.WriteLine(e);
				return;				
			}

			textures = new Texture[eMaterials.Length];
			materials = new Material[eMaterials.Length];

			for(int i=0; i<materials.Length; i++)
			{
				materials[i] = eMaterials[i].Material3D;
				// Ambient copies diffuse, so ambient light shows the material's own colour.
				materials[i].Ambient=materials[i].Diffuse;
				try
				{
					if (eMaterials[i].TextureFilename != null)
						textures[i] = TextureLoader.FromStream(dev, dat.GetItem(eMaterials[i].TextureFilename));			
				}
				catch(Exception e)
				{
					MessageBox.Show("Nepovedlo se nacist textury pro Chipsy.");
					Console.WriteLine(e);
					return;				
				}
			}
		}

		public override void Render()
		{
			//regenerace
			if (picked)
			{
				// Both limits are strict: the wait ends only past 5 s and regrowth only past 2 s.
				if (pickedWaiting > cRegenerationWaiting)
				{
					regenerationTimer += renderTime;
					if (regenerationTimer > cRegeneration)
					{
						picked=false;
						pickedWaiting=0.0f;
						regenerationTimer=0.0f;
					}
				}
				else
				{
					pickedWaiting += renderTime;
				}
			}
			else
			{
				//podotknu ze objekt musi byt jen zvednut pokud je na nem hrac, kdyz stoji prostredecek, ne jen v ramci kolize.
				if (isPlayerOn)
				{
					// A player who never stepped off sets off a full new cycle.
					pickedWaiting = 0.0f;
					regenerationTimer=0.0f;
					//objekt zvednut
					picked=true;
					//zmen svet
					svet.beerRemove();
				}
			}

			rotateTime += renderTime;
			if (rotateTime > cRotateTimer)
				rotateTime = 0;
			// Spin time keeps advancing while hidden; nothing is drawn until regrowth starts.
			if (picked && regenerationTimer == 0.0f)
				return;

			float rotate = rotateTime/cRotateTimer;

			//animuj
            float regSize = 1f;
			if (picked)
			{
				// Regrowth is reset before it passes 2 s, so the scale stays within 0..1; 1 s in
				// gives half size.
				regSize = regenerationTimer/cRegeneration;
			}
			Matrix prevWorld = device.Transform.World;
			// Applied left to right: drop 0.25, scale, tilt 45° about Z, one turn about Y per 3 s,
			// then move to (1, y, 1). At full size the height bobs between 1.0 and 1.5.
			device.Transform.World = 
				Matrix.Translation(0f, -0.25f, 0f)
				* Matrix.Scaling(regSize, regSize, regSize)
				* Matrix.RotationZ(-(float)Math.PI/4)
				* Matrix.RotationY(rotate*(float)Math.PI*2)
				* Matrix.Translation(1.0f, 0.5f+regSize*(0.75f+(float)Math.Sin(rotate*(float)Math.PI*2)*0.25f), 1f)
				* prevWorld;
			
			for(int i=0; i<materials.Length; i++)
			{
				Material oldMat = device.Material;
				device.Material = materials[i];
				if (!noTexture)
					device.SetTexture(0,textures[i]);	
				mesh.DrawSubset(i);
				device.Material = oldMat;
			}
		}

		/// <summary>
		/// Taken the moment the player steps on; isPlayerOn lets Render take it again once it
		/// regrows.
		/// </summary>
		public override bool PlayerOver()
		{
			isPlayerOn=true;	//hrac stoji na objektu
			if (!picked)
			{
				picked=true;
				svet.beerRemove();		//odeber pivo
			}
			return false;
		}

		public override bool PlayerOut()
		{
			isPlayerOn=false;
			return false;
		}

		private Material[] materials;						//Materialy animaci.
		private Texture[] textures;							//Textury animaci.

		private Mesh mesh;									//Mesh Chipsy.
		private ExtendedMaterial[] eMaterials = null;		//Extended material.

		private float rotateTime=0f;						//Rotovaci cas.
		private bool isPlayerOn=false;						//Hrac je na objektu.
		private bool picked = false;						//Objekt byl sebran.
		private float pickedWaiting = 0.0f;					//Cekani na regenerace.
		private float regenerationTimer = 0.0f;				//Regeneracni timer.
	}
}
