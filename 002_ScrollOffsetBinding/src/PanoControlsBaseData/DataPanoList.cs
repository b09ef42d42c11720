/*
 * A list of panoramas that can fill in each pano's category name from a DataCat and can find a
 * pano by its number.
 */
using System.Collections.Generic;

namespace PanoControlsBaseData
{
    public class DataPanoList : List<DataPano>
    {
        public void UpdateCat1(DataCat dataCat)
        {
            DataCatItem dataCatItem = null;

            foreach (DataPano dataPano in this)
            {
                dataCatItem = dataCat.GetItem(dataPano.Cat1);
                // When no item matches Cat1, the existing Cat1Name is kept.
                if (dataCatItem != null)
                {
                    dataPano.Cat1Name = dataCatItem.ToString();
                }
            }
        }

        public DataPano GetPano(string panoNr)
        {
            foreach (DataPano dataPano in this)
            {
                // Linear, case-sensitive search; the first pano with that number is returned, or
                // null if there is none.
                if (panoNr == dataPano.PanoNr)
                {
                    return dataPano;
                }
            }
            return null;
        }
    }
}
