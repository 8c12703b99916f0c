using System;

namespace FluxRevision
{
	public class RegressionThread
	{
		public bool stop = false;

		public ListForm form;

		public COMPUTE_MODE regressionMode;

		/// <summary>
		/// In FIXED mode, the limits of the first tracked sensor become the common bounds for every
		/// later tracked sensor, in this and later measures. That first sensor itself is neither
		/// refitted nor revised. In other modes both limits are set to 0 before
		/// CalculateBestRegression.
		/// </summary>
		public void AutoRegression() {
			int i = 0;
			DateTime now = DateTime.Now;

			double leftLimit = 0.0;
			double rightLimit = 0.0;
			bool  useCommonBounds = false;
			if (regressionMode == COMPUTE_MODE.FIXED)
				useCommonBounds = true;
			
			foreach (Measure m in form.measureList) {
				// stop is checked once per measure, so a measure already started always finishes.
				if (stop)
					break;
				if (m.selected) {
					if (useCommonBounds) {
						foreach (FM_Sensor sensor in m.sensors) {
							if (sensor.track == TRACK_TYPE.ON) {
								if (useCommonBounds) {
									leftLimit = sensor.leftLimit;
									rightLimit = sensor.rightLimit;
									useCommonBounds = false;
								}
								else {
									FluxCurve fc = new FluxCurve(m, sensor);
									sensor.leftLimit = leftLimit;
									sensor.rightLimit = rightLimit;
									fc.CalculateBestRegression(regressionMode);
									m.ReviseFile(now, sensor.device, sensor.id);
								}
							}
						}
					}
					else {
						foreach (FM_Sensor sensor in m.sensors) {
							if (sensor.track == TRACK_TYPE.ON) {
								FluxCurve fc = new FluxCurve(m, sensor);
								sensor.leftLimit = leftLimit;
								sensor.rightLimit = rightLimit;
								fc.CalculateBestRegression(regressionMode);
								m.ReviseFile(now, sensor.device, sensor.id);
							}
						}
					}
					form.UpdateRow(m, now);
					form.UpdateGraphIfOpened(m);
				}
				// Counts every measure, selected or not, so progress reaches the list length.
				i++;
				form.UpdateProgressLabel(i + " / " + form.measureList.Length);
			}
			form.InformThreadHasFinished();
		}
	}
}
