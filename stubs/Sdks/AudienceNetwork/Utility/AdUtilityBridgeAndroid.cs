// Stand-in for the Audience Network Unity SDK's IAdUtilityBridge and its Android bridge (src/AudienceNetwork/Utility
// holds AdUtility and the default bridge): sizes come from the screen, converted to density-independent units.
using UnityEngine;

namespace AudienceNetwork.Utility
{
    public interface IAdUtilityBridge
    {
        double deviceWidth();
        double deviceHeight();
        double width();
        double height();
        double convert(double deviceSize);
        void prepare();
    }

    public class AdUtilityBridgeAndroid : IAdUtilityBridge
    {
        public double deviceWidth()
        {
            return Screen.width;
        }

        public double deviceHeight()
        {
            return Screen.height;
        }

        public double width()
        {
            return convert(deviceWidth());
        }

        public double height()
        {
            return convert(deviceHeight());
        }

        public double convert(double deviceSize)
        {
            float density = Screen.dpi > 0f ? Screen.dpi / 160f : 1f;
            return deviceSize / density;
        }

        public void prepare()
        {
        }
    }
}
