/*
 * Holds the state shared by every graphic object: id, type, selection flag, a packed 32-bit ARGB
 * color, a group number and a GUI language. It also declares the virtual hit-test, move and store
 * operations. The defaults here never report a hit, never move and store an empty element, so a
 * subclass only gets real behaviour by overriding them.
 */
using System.Xml.Linq;

namespace GraphicObjects
{
    public class GraphBase
    {
        #region Member variables

        private int objId;
        private GraphicObjectType objType;
        private bool selected = false;
        /// <summary>
        /// -1 has all 32 bits set, so each of the A, R, G and B properties below reads 255 until a
        /// color is assigned.
        /// </summary>
        private int objColor = -1;
        private int group = 1;
        private GuiLanguage guiLanguage;

        #endregion


        #region Properties

        public int ObjId
        {
            get { return objId; }
            set { objId = value; }
        }

        public GraphicObjectType ObjType
        {
            get { return objType; }
            set { objType = value; }
        }

        public bool Selected
        {
            get { return selected; }
            set { selected = value; }
        }

        public int ObjColor
        {
            get { return objColor; }
            set { objColor = value; }
        }

        public byte ObjColorA
        {
            get
            {
                // objColor is int and the mask is a uint literal, so the AND is done in long. For
                // a negative color such as -1 the sign-extended value still keeps 0xff in the top
                // byte, and the result is 255.
                long weight = objColor & 0xff000000;
                return (byte)(weight >> 24);
            }
        }

        public byte ObjColorR
        {
            get
            {
                int weight = objColor & 0x00ff0000;
                return (byte)(weight >> 16);
            }
        }

        public byte ObjColorG
        {
            get
            {
                int weight = objColor & 0x0000ff00;
                return (byte)(weight >> 8);
            }
        }

        public byte ObjColorB
        {
            get
            {
                int weight = objColor & 0x000000ff;
                return (byte)weight;
            }
        }

        public int Group
        {
            get { return group; }
            set { group = value; }
        }

        public GuiLanguage GuiLanguage
        {
            get { return guiLanguage; }
            set { guiLanguage = value; }
        }

        #endregion


        #region Methods

        /// <summary>
        /// GraphicObjectsList calls this on every object it hit-tests. An object that does not
        /// override it can never be found under the cursor.
        /// </summary>
        public virtual bool IsCursorOnObject(double posX, double posY)
        {
            return false;
        }

        public virtual void MoveDelta(double deltaX, double deltaY)
        {
            return;
        }

        /// <summary>
        /// GraphicObjectsList.Store adds whatever this returns, so an object type that does not
        /// override it is written as an empty Base element.
        /// </summary>
        public virtual XElement Store()
        {
            XElement xeBase = new XElement("Base");

            return xeBase;
        }

        public virtual bool IsCursorOnPoint(double posX, double posY)
        {
            return false;
        }

        #endregion
    }
}
