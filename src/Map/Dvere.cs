/*
 * Draws a sliding door slab and animates it between closed and open within one map cell. The
 * constructor loads two textures and fills four five-vertex buffers that form the slab's two broad
 * faces and two narrow edges. Each Render call first advances the open, auto-close and close
 * state, then positions the slab from doorPos and wallDirection and draws it. UseObject,
 * PlayerOver and PlayerOut only flip flags that the next Render reads, and Svet sets renderTime
 * before each Render.
 */
using System;
using System.Windows.Forms;
using System.Windows;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace zalvofen
{
    class Dvere : MapObject
    {
        private Texture door;
        private Texture lem;
        private VertexBuffer va;
        private VertexBuffer vb;
        private VertexBuffer vc;
        private VertexBuffer vd;

        /// <summary>
        /// Svet copies in the wall-neighbour bits it computed for this cell, and only bits 2 and 8
        /// are tested here.
        /// </summary>
        public int wallDirection = 0; //orientace dveří podle hlavni stěny
        public bool opened = false; //true pokud jsou dveře otevřeny
        public bool opening = false; //pokud budou otevírany/zavírany nastaví se na true
        /// <summary>
        /// Slide fraction from 0 (closed) to 0.99 (open); the slab moves twice this value, so it
        /// travels at most 1.98 units across its 2-unit cell.
        /// </summary>
        private float doorPos = 0; //posunutí dveří
        private bool playerOnPos = false;
        /// <summary>
        /// Time accumulated while fully open, compared against 10 in Render.
        /// </summary>
        private float openedTime = 0;

        public Dvere(Microsoft.DirectX.Direct3D.Device dev, DatLoader dat, char type) : base(dev, dat, type)
        {
            //načtení textur
            try
            {
                // If loading fails, the exception is reported and the constructor still goes on to
                // build the vertex buffers.
                door = Microsoft.DirectX.Direct3D.TextureLoader.FromStream(device, dat.GetItem("textury/dvere.jpg"));
                if (door == null)
                    throw new Exception("Nelze nacist texturu.");
                lem = Microsoft.DirectX.Direct3D.TextureLoader.FromStream(device, dat.GetItem("textury/dverelem.jpg"));
                if (lem == null)
                    throw new Exception("Nelze nacist texturu.");
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show("Nepovedlo se nacist textury pro steny.");
                System.Console.WriteLine(e);
            }

            CustomVertex.PositionNormalTextured[] vertex;

            // The slab is 2 wide and 3 high, spans z 0.9 to 1.1 and is centred in depth in the
            // cell; this buffer is its face at z 0.9.
            va = new VertexBuffer(typeof(CustomVertex.PositionNormalTextured), 5, device, Usage.WriteOnly, CustomVertex.PositionNormalTextured.Format, Pool.Managed);
            vertex = (CustomVertex.PositionNormalTextured[])va.Lock(0, 0);
                // Vertices 1 and 3 are the same point, so of the three strip triangles the middle
                // one has no area, and the other two make a quad.
                vertex[0] = new CustomVertex.PositionNormalTextured(2f, 0f, 0.9f, 0f, 0f, -1f, 1f, 1f);
                vertex[1] = new CustomVertex.PositionNormalTextured(0f, 0f, 0.9f, 0f, 0f, -1f, 0f, 1f);
                vertex[2] = new CustomVertex.PositionNormalTextured(2f, 3f, 0.9f, 0f, 0f, -1f, 1f, 0f);
                vertex[3] = new CustomVertex.PositionNormalTextured(0f, 0f, 0.9f, 0f, 0f, -1f, 0f, 1f);
                vertex[4] = new CustomVertex.PositionNormalTextured(0f, 3f, 0.9f, 0f, 0f, -1f, 0f, 0f);
            va.Unlock();

            // The narrow edge at x 0, joining the two faces.
            vb = new VertexBuffer(typeof(CustomVertex.PositionNormalTextured), 5, device, Usage.WriteOnly, CustomVertex.PositionNormalTextured.Format, Pool.Managed);
            vertex = (CustomVertex.PositionNormalTextured[])vb.Lock(0, 0);                
                vertex[0] = new CustomVertex.PositionNormalTextured(0f, 0f, 0.9f, -1f, 0f, 0f, 1f, 1f);
                vertex[1] = new CustomVertex.PositionNormalTextured(0f, 0f, 1.1f, -1f, 0f, 0f, 0f, 1f);
                vertex[2] = new CustomVertex.PositionNormalTextured(0f, 3f, 0.9f, -1f, 0f, 0f, 1f, 0f);
                vertex[3] = new CustomVertex.PositionNormalTextured(0f, 0f, 1.1f, -1f, 0f, 0f, 0f, 1f);
                vertex[4] = new CustomVertex.PositionNormalTextured(0f, 3f, 1.1f, -1f, 0f, 0f, 0f, 0f);                
            vb.Unlock();

            // The opposite broad face at z 1.1, facing +z.
            vc = new VertexBuffer(typeof(CustomVertex.PositionNormalTextured), 5, device, Usage.WriteOnly, CustomVertex.PositionNormalTextured.Format, Pool.Managed);
            vertex = (CustomVertex.PositionNormalTextured[])vc.Lock(0, 0);
                vertex[0] = new CustomVertex.PositionNormalTextured(0f, 0f, 1.1f, 0f, 0f, 1f, 1f, 1f);
                vertex[1] = new CustomVertex.PositionNormalTextured(2f, 0f, 1.1f, 0f, 0f, 1f, 0f, 1f);
                vertex[2] = new CustomVertex.PositionNormalTextured(0f, 3f, 1.1f, 0f, 0f, 1f, 1f, 0f);
                vertex[3] = new CustomVertex.PositionNormalTextured(2f, 0f, 1.1f, 0f, 0f, 1f, 0f, 1f);
                vertex[4] = new CustomVertex.PositionNormalTextured(2f, 3f, 1.1f, 0f, 0f, 1f, 0f, 0f);
            vc.Unlock();

            // The narrow edge at x 2.
            vd = new VertexBuffer(typeof(CustomVertex.PositionNormalTextured), 5, device, Usage.WriteOnly, CustomVertex.PositionNormalTextured.Format, Pool.Managed);
            vertex = (CustomVertex.PositionNormalTextured[])vd.Lock(0, 0);
                vertex[0] = new CustomVertex.PositionNormalTextured(2f, 0f, 1.1f, 1f, 0f, 0f, 1f, 1f);
                vertex[1] = new CustomVertex.PositionNormalTextured(2f, 0f, 0.9f, 1f, 0f, 0f, 0f, 1f);
                vertex[2] = new CustomVertex.PositionNormalTextured(2f, 3f, 1.1f, 1f, 0f, 0f, 1f, 0f);
                vertex[3] = new CustomVertex.PositionNormalTextured(2f, 0f, 0.9f, 1f, 0f, 0f, 0f, 1f);
                vertex[4] = new CustomVertex.PositionNormalTextured(2f, 3f, 0.9f, 1f, 0f, 0f, 0f, 0f);
            vd.Unlock();
        }

        /// <summary>
        /// Vykreslení
        /// </summary>
        public override void Render()
        {
            //animace otevírání dveří
            if (opened)
            {
                //dveře jsou otevřeny, počítáme čas (dveře zůstanou otevřeny 10 sekund)
                openedTime += renderTime;
                if (openedTime > 10)
                {
                    // While the player stands in the cell the door stays open, and the counter
                    // restarts for another 10.
                    if (!playerOnPos) //pokud se v tu dobu hráč nachází pod dveřmi - nechá je otevřeny
                        opening = false; //jinak je zavře
                    openedTime = 0;
                }
            }
            if (opening && doorPos < 0.99f)
            {
                //otevření dveří
                doorPos += 2f * renderTime;
                // Example: at renderTime 0.02, doorPos grows by 0.04 per frame and is capped at
                // 0.99 after 25 frames, which only then sets opened.
                if (doorPos > 0.99f)
                {
                    doorPos = 0.99f;
                    opened = true;
                }
            }
            if (!opening && doorPos > 0)
            {
                //zavření dveří
                doorPos -= 2f * renderTime;
                // opened is cleared at the first closing step, so DetectCollision blocks the cell
                // for the whole time the door slides back.
                opened = false;
                if (doorPos < 0)
                    doorPos = 0;
            }

            device.VertexFormat = CustomVertex.PositionNormalTextured.Format;
            Matrix m = device.Transform.World;

            // The slab is turned a quarter turn about Y and shifted 2 along z, so its x span 0..2
            // becomes z 2..0 and it stays inside the cell; the slide is then along z instead of x.
            if ((wallDirection & 2) == 2 || (wallDirection & 8) == 8)
            {
                //pozadovane otoceni
                m = Matrix.Identity * Matrix.RotationY((float)Math.PI / 2f) * Matrix.Translation(0f, 0f, 2f) * m;
                //posunuti dveri
                device.Transform.World = m * Matrix.Translation(0f, 0f, doorPos * 2f);
            }
            else
            {
                // Without rotation the slab slides along x by up to 1.98.
                device.Transform.World = m * Matrix.Translation(doorPos * 2f, 0f, 0f);
            }

            if (!noTexture)
                device.SetTexture(0, door);
            device.SetStreamSource(0, va, 0);
            // Each buffer holds 5 vertices, so 3 strip primitives cover it.
            device.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 3);

            if (!noTexture)
                device.SetTexture(0, lem);
            device.SetStreamSource(0, vb, 0);
            device.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 3);

            if (!noTexture)
                device.SetTexture(0, door);
            device.SetStreamSource(0, vc, 0);
            device.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 3);

            if (!noTexture)
                device.SetTexture(0, lem);
            device.SetStreamSource(0, vd, 0);
            device.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 3);
        }

        /// <summary>
        /// Stisknuti aktivace pro dveře -> otevři/zavři podle stavu opening
        /// </summary>
        public override void UseObject()
        {
            // Pressing again while the door is moving reverses its direction.
            opening = !opening;
        }

        /// <summary>
        /// Detekce kolize (true pokud je objekt zavřenej)
        /// </summary>
        public override bool DetectCollision()
        {
            // The door blocks the player while it is closed, opening or closing, and stops
            // blocking only once it is fully open.
            return !opened;
        }

        public override bool PlayerOver()
        {
            playerOnPos = true;
            // Returning false lets Svet.setHrac complete the move into the cell.
            return false;
        }

        public override bool PlayerOut()
        {
            playerOnPos = false;
            // Leaving the cell restarts the 10-unit timer, so a door that is still open closes
            // only after a full period.
            openedTime = 0;
            return false;
        }

    }
}
