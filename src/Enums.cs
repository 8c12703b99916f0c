/*
 * Six enumerations whose members carry explicit, consecutive integer values starting at 0, so each
 * value can be stored or compared as a plain int.
 */
namespace FluxRevision
{
    public enum AC_TYPE
    {
        A = 0,
        B = 1,
        SCOUT = 2,
        C = 3,
        T = 4,
        C_coll = 5,
        A_float = 6,
        B_float = 7,
        C_float = 8,
        /// <summary>
        /// custom is the highest AC_TYPE value at 9, and the trailing comma lets further members be
        /// appended.
        /// </summary>
        custom = 9,
    }

    public enum COMPUTE_MODE
    {
        MAXEERQ = 0,
        MAXSLOPE = 1,
        BESTPRODUCT = 2,
        FIXED = 3,
        LOWESTDEVIATION = 4,
    }

    public enum FILE_VERSION
    {
        /// <summary>
        /// Values are offset from the numbers in their names: VERSIONE_2 is 0 and VERSIONE_5 is 3,
        /// so converting between them needs a shift of 2.
        /// </summary>
        VERSIONE_2 = 0,
        VERSIONE_3 = 1,
        VERSIONE_4 = 2,
        VERSIONE_5 = 3,
    }

    public enum MODE
    {
        average = 0,
        flux = 1,
    }

    public enum SENSOR_TYPE
    {
        DIGITAL = 0,
        ANALOG_0_1V = 1,
        ANALOG_0_5V = 2,
        ANALOG_4_20mA = 3,
        TIME = 4,
        LAT = 5,
        LONG = 6,
        QUOTE = 7,
    }

    public enum TRACK_TYPE
    {
        ON = 0,
        OFF = 1,
        AUTOSAMPLE = 2,
    }
}
