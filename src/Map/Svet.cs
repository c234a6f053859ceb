using System;
using System.Windows.Forms;
using System.Drawing;
using System.Text;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.IO;

namespace zalvofen
{
    /// <summary>
    /// Třída reprezentující svět
    /// </summary>
    class Svet
    {
        /// <summary>
        /// Pocet piv, při kterém zemře
        /// </summary>
        public const int cBeerToDeath = 12;


        public int width = 0;
        public int height = 0;
        public int startX = 0, startY = 0;
        public bool noTexture = false;
        private Hrac hrac;
        public char[][] map; //celá mapa 
        private Matrix[,] mapMatrix; //matice pro umísťění objektů v mapě
        private Device device; //zařízení na kterém se vykresluje (grafická karta)
        private Stena stena = null;
        private Strop strop = null;
        private Podlaha podlaha = null;
        private byte[,] wallDirection; //směr stěn u políček mapy 
        private MapObject[,] objects; //pole všech objektů na mapě
        private LahevObject lastBeer; //poslední nalezené pivo
        private ChipsyObject lastChips; //posledni nalezeny chipas
        public bool isPlayerMovable = true; //možnost pohybu hráče
        private int beer = 0; //aktualni pocet piv co nam dava bohy
        private int beerCounter = 0; //kolik jsme kundou posbirali    
        private int chipsCounter = 0;

        //text pro zemřeni a pro help
        private Microsoft.DirectX.Direct3D.Font beerdeath_d3dfont; //font
        private DatLoader dat;
        private RenderForm rf; //formulář pro vykreslení textu
        private Microsoft.DirectX.Direct3D.Font help_d3dfont; //font
        private string helpText; //text napovedy

        public float renderTime = 1; //cas od posledního vykreslení
        private float fallingDownTimer = 0;
        private float sousedMaxPosition = 0; //maximalni otoceni sousedy
        private float sousedActualPosition = 0;
        private float sousedCycle = 0;
        private int sousedCycleDir = 0; //smer ve kterem se ted otacime
        private System.Random rnd;

        private bool showHelp = false; //jestli se ma vypisovat napoveda

        /// <summary>
        /// Konstruktor světa
        /// </summary>
        /// <param name="device">zařízení pro vykreslení</param>
        public Svet(Device device, DatLoader dat)
        {
            ReInitialize(device, dat);
        }

        public void SetRenderForm(RenderForm rf)
        {
            this.rf = rf;
        }

        /// <summary>
        /// Inicializuje svet - po restartu graficke karty (cistiho nastaveni)
        /// </summary>
        /// <param name="dev">zarizeni na ktere se ma vykreslovat</param>
        public void ReInitialize(Device dev, DatLoader dat)
        {
            this.dat = dat;
            stena = new Stena(dev, dat);
            strop = new Strop(dev, dat);
            podlaha = new Podlaha(dev, dat);

            rnd = new System.Random();

            //text
            beerdeath_d3dfont = new Microsoft.DirectX.Direct3D.Font(dev, new System.Drawing.Font(FontFamily.GenericSansSerif, 30));
            help_d3dfont = new Microsoft.DirectX.Direct3D.Font(dev, new System.Drawing.Font(FontFamily.GenericSansSerif, 10));

            device = dev;
            helpText = new StreamReader(dat.GetItem("text/help.txt"), Encoding.UTF8).ReadToEnd();
        }

        /// <summary>
        /// Načte mapu ze souboru
        /// </summary>
        /// <param name="filename">cesta k souboru mapy</param>
        /// <returns>true pokud provedeno uspěšně</returns>
        public bool LoadMap(string filename)
        {
            try
            {
                StreamReader f = File.OpenText(filename); //otevření souboru

                //první rádek která obsahuje velikost mapy
                string line = f.ReadLine();
                string[] dim = line.Split('x');
                width = int.Parse(dim[0]);
                height = int.Parse(dim[1]);
                map = new char[height][]; //načtení planu mapy
                mapMatrix = new Matrix[height, width]; //vytoření matice pro objekty
                objects = new MapObject[height, width]; //vytvoření pole pro objekty
                wallDirection = new byte[height, width]; //vytvoření pole pro směry stěn

                //načtení a zpracování celého souboru s mapou
                for (int i = 0; i < height; ++i)
                {
                    map[i] = f.ReadLine().ToCharArray();
                }
                f.Close(); //konec načítání mapy

                //vytvoření jednotlivých objektů a
                //lepší prohledávání mapy podle sloupců, řádků
                for (int x = 0; x < width; x++)
                {
                    for (int y = 0; y < height; y++)
                    {
                        byte c = 0;
                        //zpracování stěn na políčku
                        if ((map[y][x] == '*' || (map[y][x] >= 'a' && map[y][x] <= 'n') ||
                            (map[y][x] >= 'A' && map[y][x] <= 'G')))
                        {
                            c = 0; //nastaví se všechny potřebné směry zdí mapy 
                                    //pro christmasLight(skyDome změněna orientace)
                                    //a ve zjednodušených směrech pro objekty
                            if (x > 0)
                                if ((map[y][x - 1] != '*' && !(map[y][x - 1] >= 'a' && map[y][x - 1] <= 'n')))
                                    c |= 1;
                            if (x < width - 1)
                                if ((map[y][x + 1] != '*' && !(map[y][x + 1] >= 'a' && map[y][x + 1] <= 'n')))
                                    c |= 4;
                            if (y > 0)
                                if ((map[y - 1][x] != '*' && !(map[y - 1][x] >= 'a' && map[y - 1][x] <= 'n')))
                                    c |= 2;
                            if (y < height - 1)
                                if ((map[y + 1][x] != '*' && !(map[y + 1][x] >= 'a' && map[y + 1][x] <= 'n')))
                                    c |= 8;
                            if ((map[y][x] == '*' || (map[y][x] >= 'a' && map[y][x] <= 'n')))
                                wallDirection[y, x] = c;
                            //vytvoření podle instance objektu
                            if (map[y][x] >= 'A' && map[y][x] <= 'G')
                            {
                                objects[y, x] = new Dvere(device, dat, map[y][x]);
                                ((Dvere)objects[y, x]).wallDirection = c;
                            }
                        }
                        if (map[y][x] == '+') //teleporty
                        {
                            objects[y, x] = new Teleport(device, dat, map[y][x]);
                            objects[y, x].setSvet(this);
                            objects[y, x].setObjectPos(x, y);
                        }

                        if (map[y][x] == 'T') //lahvove piva
                        {
                            objects[y, x] = new LahevObject(device, dat, map[y][x]);
                            objects[y, x].setSvet(this);
                            objects[y, x].setObjectPos(x, y);
                            lastBeer = (LahevObject)objects[y, x];
                        }

                        if (map[y][x] == 'U') //chipsy
                        {
                            objects[y, x] = new ChipsyObject(device, dat, map[y][x]);
                            objects[y, x].setSvet(this);
                            objects[y, x].setObjectPos(x, y);
                            lastChips = (ChipsyObject)objects[y, x];
                        }

                        if (map[y][x] == 'S') //start polohu si uložime
                        {
                            startX = y;
                            startY = x;
                        }

                        //uložení matice objektu - jejich posunutí v mapě
                        mapMatrix[y, x] = Matrix.Identity * Matrix.Translation(y * 2, 0, x * 2);
                    }
                }

                ResetObjectParams();
                setHrac(-(startX * 2 + 1), -(startY * 2 + 1), true);
                return true;
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show("Nepovedlo se nacist mapu.");
                System.Console.WriteLine(e);
                return false;
            }
        }

        /// <summary>
        /// Detekce kolize hrace s objektem
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public bool KolizeObjects(int x, int y)
        {
            if (objects[x, y] != null)
                return objects[x, y].DetectCollision();
            else
                return false;
        }

        /// <summary>
        /// aktivovani objektu na urcite pozici
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void UseObject(int x, int y)
        {
            if (objects[x, y] != null)
                objects[x, y].UseObject();
        }

        /// <summary>
        /// Získání hráče
        /// </summary>
        /// <returns></returns>
        public Hrac getHrac()
        {
            return hrac;
        }

        /// <summary>
        /// Globalní pozice hráče v souvislosti s mapou
        /// </summary>
        /// <param name="hrac"></param>
        public void setHrac(Hrac hrac, bool noEvents)
        {
            setHrac(hrac.x, hrac.y, noEvents);
        }

        public void setHrac(Hrac hrac)
        {
            setHrac(hrac.x, hrac.y);
        }

        public void setHrac(float x, float y)
        {
            setHrac(x, y, false);
        }

        /// <summary>
        /// Pozice hráče
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void setHrac(float x, float y, bool noEvents)
        {
            //výstupní/vstupní event z/na políčka s objektem
            bool returnValue = false;
            if (!noEvents && isPlayerMovable)
            {
                if ((int)(-hrac.x / 2) != (int)(-x / 2) ||
                    (int)(-hrac.y / 2) != (int)(-y / 2))
                {
                    //OUT
                    if (objects[(int)(-hrac.x) / 2, (int)(-hrac.y) / 2] != null)
                        returnValue |= objects[(int)(-hrac.x) / 2, (int)(-hrac.y) / 2].PlayerOut();
                    //OVER
                    if (objects[(int)(-x) / 2, (int)(-y) / 2] != null)
                        returnValue |= objects[(int)(-x) / 2, (int)(-y) / 2].PlayerOver();
                    if (returnValue)
                        return;
                }
            }
            hrac.x = x;
            hrac.y = y;
        }

        /// <summary>
        /// Nastavi hrace na startovni pozici - zaroven se resetuji parametry mistnich objektu na default
        /// </summary>
        public void setHracHP()
        {
            ResetObjectParams();
            setHrac(-(startX * 2 + 1), -(startY * 2 + 1));
        }

        /// <summary>
        /// Metoda pro vykreslení celého obsahu světa
        /// </summary>
        public void Render()
        {

            stena.noTexture = noTexture;
            strop.noTexture = noTexture;
            podlaha.noTexture = noTexture;

            //vykreslení plánu
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    //nastavení matice pozice objektu
                    device.Transform.World = mapMatrix[y, x];
                    //kreslení objektů v mapě (postupný výpis celé mapy)
                    if (map[y][x] == '*' || (map[y][x] >= 'a' && map[y][x] <= 'n'))
                    {
                        stena.type = map[y][x];
                        stena.wallDirection = wallDirection[y, x];
                        stena.Render();
                    }
                    if (map[y][x] != '*' && !(map[y][x] >= 'a' && map[y][x] <= 'n'))
                    {
                        strop.type = map[y][x];

                        strop.noTexture = noTexture;
                        strop.Render();

                        podlaha.type = map[y][x];

                        podlaha.Render();
                    }
                    if (objects[y, x] != null)
                    {
                        objects[y, x].renderTime = renderTime;
                        objects[y, x].noTexture = noTexture;
                        objects[y, x].Render();
                    }
                }
            }
        }

        /// <summary>
        /// Prida a vykresli hodnotu piva
        /// </summary>
        public void beerAdd()
        {
            if (beer < cBeerToDeath)
            {
                beer++;
                beerCounter++;
            }
            if (beer >= cBeerToDeath)//smrt
                isPlayerMovable = false;
        }

        /// <summary>
        /// Zbavi nas piva
        /// </summary>
        public void beerRemove()
        {
            if (beer > 0)
                beer--;
            chipsCounter++;
        }

        /// <summary>
        /// Ziskat kolik jste vypil baru!
        /// </summary>
        /// <returns></returns>
        public int beerGet()
        {
            return beer;
        }

        /// <summary>
        /// Resetovani parametru objektu na default -> zaridni se o to hrac
        /// </summary>
        public void ResetObjectParams()
        {
            beer = 0;
            isPlayerMovable = true;
        }

        /// <summary>
        /// metoda vyvolana po vykresleni vseho na obrazovku (a vykresleni zakladniho textu)
        /// </summary>
        public void postRender()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine();
            sb.AppendLine("Sebráno:");
            sb.AppendFormat("  Pivo: {0}", beerCounter);
            sb.AppendLine();
            sb.AppendFormat("  Chipsy: {0}", chipsCounter);
            sb.AppendLine();
            int beerProcents = (int)((float)beer / (float)cBeerToDeath * 100);
            if (beerProcents < 0)
                beerProcents = 0;
            sb.AppendFormat("Opilost: {0}%", beerProcents);
            //vypise do leveho horniho rohu kolik je piv..
            rf.drawText(null, sb.ToString(), rf.ClientRectangle, DrawTextFormat.WordBreak, Color.Yellow);
            rf.drawText(null, "Klávesa Tab pro help", rf.ClientRectangle, DrawTextFormat.WordBreak | DrawTextFormat.Bottom | DrawTextFormat.Right, Color.Yellow);
            //kdyz je spravnou hranici tak to vypise na obrazovku
            if (beer >= cBeerToDeath)
            {
                beerdeath_d3dfont.DrawText(null, "Jsi mrtvej!\nPříliš mnoho alkoholu pro tvoje tělo!\nZmáčkni klávesu H nebo R pro resuscitaci...", rf.ClientRectangle, DrawTextFormat.Center | DrawTextFormat.VerticalCenter, Color.Red);
                device.Transform.View *= Matrix.RotationZ(-(float)Math.PI / 2); //otoceni kamery o 90 stupnů v opilosti
            }
            if (showHelp)
            {
                help_d3dfont.DrawText(null, helpText, new Rectangle((rf.Width - 260) / 2, (rf.Height - 350) / 2, 260, 350), DrawTextFormat.WordBreak, Color.White);
            }
        }

        /// <summary>
        /// metodavyvolavna před vyrenderovaním vseho na okno (ale poté co jsme se otočili kam potřebujeme pro opilé dostání o kolem)
        /// </summary>
        public void preRender()
        {
            if (beer > 0)
            {
                //nastaveni maximalni hodnoty otoceni kamery sousedy
                sousedMaxPosition = ((float)beer / cBeerToDeath) * ((float)(Math.PI / 20)); //cim viceX piv tim viceX se opije hose 
                if (sousedCycle > 0.3f)
                {
                    //rikani si sousedama kam se jeste klonit!
                    sousedCycle = 0;
                    sousedCycleDir = rnd.Next(-5, 5);
                    if (rnd.Next(1, 100) % 2 == 1)
                        sousedCycleDir = -sousedCycleDir;
                }
                float p = sousedActualPosition + sousedCycleDir * ((float)beer / cBeerToDeath) * (renderTime * 0.3f) * (float)(Math.PI / 20);
                if (Math.Abs(p) > sousedMaxPosition)
                {
                    sousedCycleDir = -sousedCycleDir;
                }
                sousedActualPosition += sousedCycleDir * ((float)beer / cBeerToDeath) * (renderTime * 0.3f) * (float)(Math.PI / 20);
                sousedCycle += renderTime;
            }
            else
            {
                ////nakonec si stoupnem davame
                sousedMaxPosition = 0;
                sousedActualPosition = 0;
                sousedCycleDir = 0;
                sousedCycle = 0;
            }
                
            if (beer >= cBeerToDeath)
            {
                //nastaveni na default 
                sousedMaxPosition = 0;
                sousedActualPosition = 0;
                sousedCycleDir = 0;
                sousedCycle = 0;

                if (fallingDownTimer < 1)
                    fallingDownTimer += renderTime;
                else
                    fallingDownTimer = 1;
                float value = (float)Math.Pow(16, fallingDownTimer) / 16.0f;
                device.Transform.View = Matrix.Translation(0, value * 1.5f, 0) * device.Transform.View * Matrix.RotationZ(value * -(float)Math.PI / 2);
            }
            else
                    if (beer > 0)
                    {
                        //nahodne tahani do stran jak pro opice - Forest Gump
                        device.Transform.View *= Matrix.Translation(0, 1.85f, 0) * Matrix.RotationZ((float)-Math.Sin(sousedActualPosition) * -(float)Math.PI / 2) * Matrix.Translation(0, -1.85f, 0);
                        fallingDownTimer = 0; //na nulu
                    }
                    else
                    {
                        fallingDownTimer = 0; //pro jistotu
                    }

        }

        /// <summary>
        /// Zobrazeni napovedy
        /// </summary>
        public void ToggleHelp()
        {
            showHelp = !showHelp;
        }
    }
}
