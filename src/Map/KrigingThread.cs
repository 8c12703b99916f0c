/*
 * Runs a two-step kriging interpolation of control points onto a grid as a thread entry point,
 * driving the progress form of the MainForm held in main, which must be assigned before Kriging
 * starts.
 */
namespace FluxRevision.Map
{
    public class KrigingThread
    {
        public bool stop = false;
        Vec[,] matrix;
        Vec[] cp;
        double distanceRange;
        public MainForm main;

        double a, nugget, sill_nugget;

        public KrigingThread(Vec[,] m, Vec[] v, double d)
        {
            a = nugget = sill_nugget = 0;
            matrix = m;
            cp = v;
            distanceRange = d;
        }

        public void Kriging()
        {
            main.ShowForm(cp.Length);
            main.SetProgressFormDesc("Running kriging interpolation step 1/2");
            // The variogram parameters are filled by reference and passed unchanged to the second
            // step; a stop request between the steps closes the progress form and skips the grid
            // computation.
            FluxRevision.Map.Kriging.variogramParam(ref a, ref nugget, ref sill_nugget, cp, distanceRange);
            if (Notify.GetStop())
            {
                main.CloseProgressForm();
                return;
            }

            main.SetProgressMax(matrix.GetLength(0));
            main.SetProgressFormDesc("Running kriging interpolation step 2/2");
            matrix = FluxRevision.Map.Kriging.calc_krig(cp, matrix, a, nugget, sill_nugget, 1);

            main.CloseProgressForm();
        }
    }
}
