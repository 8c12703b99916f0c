/*
 * Static state shared across threads: a stop flag set by SetStop and read through GetStop, and
 * progress values forwarded to the MainForm in main, which must be set first.
 */
namespace FluxRevision.Map
{
    public static class Notify
    {
        public static bool krigingStop = false;

        static ProgressForm pform;
        public static MainForm main;

        public static bool GetStop()
        {
            return krigingStop;
        }

        public static void NotifyProgress(int i)
        {
            main.UpdateProgress(i);
        }

        public static void SetStop()
        {
            krigingStop = true;
        }
    }
}
