/*
 * Carries the values for one image as plain get/set properties, with no validation and no computed
 * members. Until they are assigned, the integers stay 0 and the strings stay null.
 */
namespace ScrollOffsetBinding
{
    public class ImageData
    {
        private string imageId;
        private string imageTitle;
        /// <summary>
        /// Nothing here ties the start position, the left and right angles and the width to each
        /// other, so any relation between them must be kept by the code that fills them.
        /// </summary>
        private int imageStartPosX;
        private int imageAngleLeft;
        private int imageAngleRight;
        private int imageWidth;        

        public string ImageId
        {
            get { return this.imageId; }
            set { this.imageId = value; }
        }

        public string ImageTitle
        {
            get { return this.imageTitle; }
            set { this.imageTitle = value; }
        }

        public int ImageStartPosX
        {
            get { return this.imageStartPosX; }
            set { this.imageStartPosX = value; }
        }

        public int ImageAngleLeft
        {
            get { return this.imageAngleLeft; }
            set { this.imageAngleLeft = value; }
        }

        public int ImageAngleRight
        {
            get { return this.imageAngleRight; }
            set { this.imageAngleRight = value; }
        }

        public int ImageWidth
        {
            get { return this.imageWidth; }
            set { this.imageWidth = value; }
        }        
    }
}
