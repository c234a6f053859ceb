using System.Windows.Forms;

namespace zalvofen
{
    /// <summary>
    /// Třída reprezentující objekt na mapě
    /// </summary>
    class MapObject
    {
        public float renderTime; //čas od posledního vykreslení
        protected Microsoft.DirectX.Direct3D.Device device;
        protected DatLoader dat;
        protected char type;
        protected Svet svet;
        protected int objectX;
        protected int objectY;
        public bool noTexture = false;

        public MapObject(Microsoft.DirectX.Direct3D.Device dev, DatLoader dat) : this(dev, dat, ' ')
        {
        }

        public MapObject(Microsoft.DirectX.Direct3D.Device dev, DatLoader dat, char type)
        {
            device = dev;
            this.dat = dat;
            this.type = type;
        }

        /// <summary>
        /// vyvoláno při stisknutí aktivační klávesy
        /// </summary>
        public virtual void UseObject()
        {
        }

        /// <summary>
        /// vykreslení struktury 
        /// </summary>
        public virtual void Render()
        {
        }

        /// <summary>
        /// vyvolána v případě, že se hráč nachází přímo nad tímto objektem
        /// </summary>
        public virtual bool PlayerOver()
        {
            return false;
        }

        /// <summary>
        /// vyvolána v případě, že hráč opustí políčko s tímto objektem
        /// </summary>
        public virtual bool PlayerOut()
        {
            return false;
        }

        /// <summary>
        /// Detekce kolize s objektem
        /// </summary>
        public virtual bool DetectCollision()
        {
            return false;
        }

        /// <summary>
        /// Ukazatel na třídu svět
        /// </summary>
        /// <param name="svet"></param>
        public virtual void setSvet(Svet svet)
        {
            this.svet = svet;
        }

        /// <summary>
        /// pozice objektu v mapě
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void setObjectPos(int x, int y)
        {
            objectX = x;
            objectY = y;
        }
    }
}
