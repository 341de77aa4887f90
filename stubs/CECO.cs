// Stand-in: the vendor's MSIECO library (Windows power schemes), keeping the active scheme in
// memory. Only the members the programs call. Not the vendor's code.
namespace MSIECO
{
    public class CECO
    {
        public enum EnumECOPS
        {
            ECO_GAMMING,
            ECO_MOVIE,
            ECO_PRESENTATION,
            ECO_OFFICE,
            ECO_TURBOBATTERY,
            ECO_DISABLE,
            BALANCED,
            HIGH_PERFORMANCE,
            SAVING,
            MIVOLIX_UTILITY
        }

        private static EnumECOPS activeScheme = EnumECOPS.BALANCED;

        public static int GetDefaultPowerScheme()
        {
            return (int)activeScheme;
        }

        public static void SetECOPowerScheme(EnumECOPS scheme)
        {
            activeScheme = scheme;
        }
    }
}
