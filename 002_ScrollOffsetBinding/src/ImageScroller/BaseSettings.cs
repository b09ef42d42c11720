/*
 * Holds the viewer's default settings: two folder paths and one group of colour values stored as
 * packed ints. BaseSettings creates a single BaseSettingsGroup in its constructor, and GetGroup
 * hands out that same instance for every group number, so a change made through one caller is seen
 * by all.
 */
namespace ImageScroller
{
    public class BaseSettings
    {
        BaseSettingsGroup baseSettingsGroup;
        private string imageFolder;
        private string xmlFolder;

        public string ImageFolder
        {
            get { return imageFolder; }
            // The setter always appends a slash, so callers pass the folder without one: "./pics"
            // is stored as "./pics/". The constructor writes the field directly, which skips this
            // step.
            set { imageFolder = value + "/"; }
        }

        public string XmlFolder
        {
            get { return xmlFolder; }
            set { xmlFolder = value + "/"; }
        }

        public BaseSettings()
        {
            baseSettingsGroup = new BaseSettingsGroup();
            imageFolder = "./pano_largexl/";
            xmlFolder = "./pano_xml/";
        }

        public BaseSettingsGroup GetGroup(int groupNr)
        {
            return baseSettingsGroup;
        }
    }


    public class BaseSettingsGroup
    {
        private int colorText;
        private int colorLine;
        private int colorPoint;

        public BaseSettingsGroup()
        {
            this.ColorText = -1;   // white
            this.ColorLine = -1;   // white
            this.ColorPoint = unchecked((int)0xffff0000);  // red
        }

        public int ColorText
        {
            get { return colorText; }
            set { colorText = value; }
        }

        public int ColorLine
        {
            get { return colorLine; }
            set { colorLine = value; }
        }

        public int ColorPoint
        {
            get { return colorPoint; }
            set { colorPoint = value; }
        }
    }
}
