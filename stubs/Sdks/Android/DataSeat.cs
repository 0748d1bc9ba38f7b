// Stand-in for the maker's Android data plugin com.valvitix.DataSeat: a preload, then one report per call,
// logged as an analytics line.
using UnityEngine;

namespace com.valvitix
{
    public class DataSeat
    {
        private static bool preloaded;

        public static void preLoadDataSeat(object context)
        {
            preloaded = true;
            Debug.Log("[analytics] DataSeat preLoadDataSeat " + Application.identifier);
        }

        public static void dataSeat(object context)
        {
            if (!preloaded)
            {
                Debug.Log("[android] DataSeat: dataSeat before preLoadDataSeat, nothing sent");
                return;
            }
            Debug.Log("[analytics] DataSeat dataSeat " + Application.identifier);
        }
    }
}
