/*
 * Fits a least-squares line of sensor value against time over a time window and turns its slope
 * into a flux by multiplying by the measure's ack factor, divided by 1000 for ppb sensors. The
 * constructor computes ack when it is exactly 1.0, reads discard and minimum-window settings from
 * XmlHandler, and fits the window already stored in the sensor's limits. CalculateBestRegression
 * either refits a clamped fixed window or searches window sizes and positions, scoring fits by the
 * chosen mode. Each path writes results back into the sensor and sets offset and indiceQualita
 * here.
 */
using System;

namespace FluxRevision
{
	/// <summary>
	/// Gas Flux computation Class
	/// </summary>
	public class FluxCurve
	{				
		//variabili che si devono resettare quando ripartono i calcoli
		double leftLimitMIN, rightLimitMAX;
		
		/// <summary>
		/// One fit: the line's offset and slope, erreQ as r squared, and LL and RL as window times.
		/// It also holds qualita as slope times r squared squared, the mean and sample standard
		/// deviation of the windowed values, and slope_err as the slope's standard error.
		/// </summary>
		private struct PartialResultRegression : ICloneable
		{
			public double offset, slope, erreQ, LL, RL, qualita, average, stddev, slope_err;
			public object Clone()
			{
				PartialResultRegression newPRR = new PartialResultRegression();
				newPRR.offset = this.offset;
				newPRR.slope = this.slope;
				newPRR.erreQ = this.erreQ;
				newPRR.LL = this.LL;
				newPRR.RL = this.RL;
				newPRR.qualita = this.qualita;
                newPRR.average = this.average;
                newPRR.stddev = this.stddev;
                newPRR.slope_err = this.slope_err;
				return newPRR;
			}
		}
		/// <summary>
		/// Template cloned at the start of each search. The field compared by the chosen mode is
		/// then overwritten with an extreme, so the first real fit replaces it.
		/// </summary>
		PartialResultRegression regressioneBase;

		public bool track;
		public FM_Sample[] arrayPunti;
        public Measure measure;
        public FM_Sensor sensor;    

		public static double DefaultAck = 0.33;
		int numeroPuntiInizialiScartati;
		int numeroPuntiFinaliScartati;
		public int numeroMinimoPuntiConsiderati;
		private const int INVALID_ACK = -999999;
		/// <summary>
		/// Caps how many start positions and window sizes are tried, because step is the sample
		/// count divided by this. For example, 250 samples give step 2, while 60 give 0, which is
		/// raised to 1.
		/// </summary>
		int maxNumberRegressionPoint = 100;

		public double offset;
		public double indiceQualita;
		public FluxCurve(Measure measure, FM_Sensor sensor)
		{
            this.measure = measure;
            this.sensor = sensor;
                        
            // An ack of exactly 1.0 marks "not yet computed". The result is stored back into the
            // measure, so another FluxCurve built on the same measure reuses it.
            if (measure.ack == 1.0)
            {
                // Need to calc the ack
                measure.ack = CalculateAck(measure.pressure, measure.temperature, measure.accumulationChamber);
            }

			//vengono posti i valori iniziali e finali in funzione del parametri impostabili
            
			arrayPunti = sensor.samples;
			numeroPuntiInizialiScartati = XmlHandler.num_discarded_points_start;
			numeroPuntiFinaliScartati = XmlHandler.num_discarded_points_end;
			numeroMinimoPuntiConsiderati = XmlHandler.minimum_number_of_points;
			// Example: with 30 samples, 5 discarded at each end and a minimum of 25, the clamp
			// keeps 25. Then 30-25-10 = -5 < 1, so the minimum becomes 19, and start index 5 plus
			// 19 reaches 24, the last kept index.
			if(numeroMinimoPuntiConsiderati>arrayPunti.Length)
				numeroMinimoPuntiConsiderati=arrayPunti.Length;
			// Shrinks the minimum window so that it fits between the discarded head and tail: a
			// window of n spans the samples from its start to n further on, so n stays below the
			// usable count. If the discards alone exceed the sample count, this goes negative and
			// the index below falls outside the array.
			if((arrayPunti.Length - numeroMinimoPuntiConsiderati - numeroPuntiInizialiScartati - numeroPuntiFinaliScartati)<1)
				numeroMinimoPuntiConsiderati=arrayPunti.Length - numeroPuntiInizialiScartati - numeroPuntiFinaliScartati - 1; 

			//i punti vengono selezionati
			leftLimitMIN = arrayPunti[numeroPuntiInizialiScartati].time;
			rightLimitMAX = arrayPunti[arrayPunti.Length -numeroPuntiFinaliScartati-1].time;

			// Fits the limits the sensor already holds, so results and offset are filled in as
			// soon as construction ends.
			CalculateUserRegression();
		}

		/// <summary>
		/// Accumulates sums over each sample whose time lies within LL and RL inclusive, so array
		/// order does not matter. n counts those samples.
		/// </summary>
		private PartialResultRegression CalculateOneRegression(double LL, double RL, FM_Sample[] array)
		{
			PartialResultRegression result = new PartialResultRegression();
			double sumTime = 0;
			double sumAbsorbance = 0;
			double sumTime2 = 0;
			double sumAbsorbance2 = 0;
			double sumAbsorbanceTime = 0;
			int n = 0;
			for(int i = 0; i < array.Length; i++)
			{
				double time = array[i].time;
				double absorbance = array[i].value;
				if(time>=LL && time <= RL)
				{
					sumTime += time;
					sumAbsorbance += absorbance;
					sumTime2 += Math.Pow(time,2);
					sumAbsorbance2 += Math.Pow(absorbance,2);
					sumAbsorbanceTime += time * absorbance;
					n++;
				}
			}                
            // Sample variance uses the sum of squares minus the squared sum over n, divided by
            // n-1. For values 1, 2, 3 this gives 14-36/3 = 2, then 2/2 = 1, so stddev is 1.
            // Rounding below zero is clamped to 0.
            result.average = sumAbsorbance / n;
            double avg_sqr = sumAbsorbance * sumAbsorbance;
            double avg_sqr_divn = avg_sqr / n;
            double sum_sqr_minus_sqr_of_means = sumAbsorbance2 - avg_sqr_divn;
            double var = sum_sqr_minus_sqr_of_means / (n - 1);
            if (var <= 0)
            {
                result.stddev = 0;
            }
            else
            {
                result.stddev = Math.Sqrt(var);
            }

			// With fewer than three samples, the fit fields and limits are zeroed and qualita is
			// set to -100. The mean and stddev are kept. Returning here also avoids the n-2
			// divisor below.
			if(n<3)
			{
				result.erreQ=0;
				result.slope=0;
				result.slope_err=0;
				result.offset=0;
				result.LL = 0;
				result.RL = 0;
				result.qualita = -100;
				return result;
			}

			double times = sumTime / n;
			double absorbances = sumAbsorbance / n;

			double sumTimeSqare = (Math.Pow(sumTime,2))/n;
			double sumAbsorbanceSquare = (Math.Pow(sumAbsorbance,2))/n;

			// devST is the sum of t*y minus mean t times sum y, and devSM2 is the sum of t squared
			// minus (sum t) squared over n. For t = 0, 1, 2 and y = 1, 3, 5: devST = 13-9 = 4 and
			// devSM2 = 5-3 = 2, so the slope is 2 and the offset is 3-2 = 1.
			double devST = sumAbsorbanceTime - times * sumAbsorbance;
			double devSM2 = sumTime2 - sumTimeSqare;
			double b1;
			double b0 = 0;
			if (devSM2 != 0)
			{
				b1 = devST / devSM2;

				b0 = absorbances - b1 * times;
				// r squared is devST squared over devSM2 times the y spread. In the example the y
				// spread is 35-27 = 8, so 16/(2*8) = 1.
				double denominatore = devSM2 * (sumAbsorbance2 - sumAbsorbanceSquare);
				double erre2;
				if(denominatore != 0)
					erre2 = Math.Pow(devST,2)/denominatore;
				else
					erre2=0;
		
				result.offset = b0;
				result.slope = b1;
				// Values below 1E-6 are stored as 0. Every other value, including one slightly
				// above 1 from rounding, is kept as is.
				if (erre2>1)
					result.erreQ = erre2;
				else if (erre2 < 1E-6)
					result.erreQ = 0;
				else
					result.erreQ = erre2;
				result.LL = LL;
				result.RL = RL;
				// Uses r squared before the 1E-6 flooring. For example, slope 2 and r squared 0.9
				// give 2*0.81 = 1.62.
				result.qualita = b1 * Math.Pow(erre2, 2);
			}
			else
			{
				// All selected samples share one time, so no line can be fitted. Slope, offset, r
				// squared and qualita become 0 while the limits are kept.
				b1 = 0;
				b0 = 0;
				result.offset = 0;
				result.slope = b1;
				result.erreQ = 0;
				result.LL = LL;
				result.RL = RL;
				result.qualita = 0;
			}

			// A second pass sums squared residuals against the fitted line and squared time
			// deviations from the mean. slope_err is then sqrt(residual sum/(n-2)/time
			// deviations), and a perfect fit gives 0.
			double sumOfSquaredResiduals = 0;
			double sumTime2b = 0;
			double mediaTime = sumTime / n;
			for(int i = 0; i < array.Length ; i++)
			{
                double time = array[i].time;
                double absorbance = array[i].value;
				if(time>=LL && time <= RL)
				{
					double predicted = b1 * time + b0;
					double residual = absorbance - predicted;
					sumOfSquaredResiduals += Math.Pow(residual, 2);
					double d1 = (time - mediaTime);
					sumTime2b +=  Math.Pow(d1, 2);
				}
			}			
			
			double varianza = sumOfSquaredResiduals / (n-2);
			result.slope_err = Math.Sqrt(varianza / sumTime2b);

			return result;
			
		}

		/// <summary>
		/// Slides a window spanning n index positions from the first kept sample, moving the start
		/// by step until the window end would pass the last kept index. If no window fits, the
		/// template is returned with its extreme value in place.
		/// </summary>
		private PartialResultRegression CalculateAllRegressionsWithFixedDimension(int n, COMPUTE_MODE regressionMode)
		{
			//viene impostata la regressione migliore temporanea
			PartialResultRegression bestPRR = (PartialResultRegression)regressioneBase.Clone();

			//si puo' gia assegnare come qualita' i bordi selezionati in maniera ottimistica
			if(regressionMode == COMPUTE_MODE.MAXSLOPE)
			{
				bestPRR.slope = double.MinValue;
			}
			else if (regressionMode == COMPUTE_MODE.MAXEERQ)
			{
				bestPRR.erreQ = double.MinValue;
			}
			else if (regressionMode == COMPUTE_MODE.BESTPRODUCT)
			{
				bestPRR.qualita = double.MinValue;
            }
            else if (regressionMode == COMPUTE_MODE.LOWESTDEVIATION)
            {
                bestPRR.stddev = double.MaxValue;
            }


			int step = arrayPunti.Length/maxNumberRegressionPoint;
			if (step==0) step = 1;
			int extremaSinistra =  numeroPuntiInizialiScartati;
			int extremaDestra = arrayPunti.Length-numeroPuntiFinaliScartati-1;
			
			while(true)
			{
				// Example: with kept indices 5 to 24, n = 19 and step 1, start 5 ends at 24 and is
				// fitted. Start 6 would end at 25, so the loop stops.
				if(extremaSinistra + n > extremaDestra) 
				{
					break;
				}
				
				//si calcola ogni regressione
				double LL = arrayPunti[extremaSinistra].time;
				double RL = arrayPunti[extremaSinistra+n].time;

				PartialResultRegression newRegression = CalculateOneRegression(LL, RL, arrayPunti);

				//vengono confrontati i risultati da ogni regressione per trovare quella con erreQ migliore
				if(regressionMode == COMPUTE_MODE.MAXSLOPE)
				{
					// The >= comparison means a later window wins ties in the slope, r squared and
					// product modes. The lowest-deviation mode uses a strict comparison, so the
					// earlier window keeps a tie.
					if(newRegression.slope >= bestPRR.slope)
						bestPRR = newRegression;
				}
				else if(regressionMode == COMPUTE_MODE.MAXEERQ)
				{
					if(newRegression.erreQ >= bestPRR.erreQ)
						bestPRR = newRegression;
				}
                else if (regressionMode == COMPUTE_MODE.BESTPRODUCT)
                {
                    if (newRegression.qualita >= bestPRR.qualita)
                        bestPRR = newRegression;
                }
                else if (regressionMode == COMPUTE_MODE.LOWESTDEVIATION)
                {
                    if (newRegression.stddev < bestPRR.stddev)
                        bestPRR = newRegression;
                }

                extremaSinistra+=step;
			}          
			return bestPRR;
		}

		/// <summary>
		/// Picks the chamber's area and volume, with any type not listed falling to the custom
		/// branch. The factor is 86400*P/(83145.1*(T+273.15)) times volume/1e6 divided by area. For
		/// type A at 1013 and 20 this is about 3.591*0.09500, roughly 0.341.
		/// </summary>
		private double CalculateAck(double pressure, double temperature, AC_TYPE acType)
		{
			double ackArea, ackVolume;
			if (acType == AC_TYPE.A)
			{
				ackArea = 0.0308;
				ackVolume = 2926;
			}
			else if (acType == AC_TYPE.B)
			{
				ackArea = 0.0317;
				ackVolume = 6186;
			}
			else if (acType == AC_TYPE.SCOUT)
			{
				ackArea = 0.0314;
				ackVolume = 5978;
			}
			else if (acType == AC_TYPE.C)
			{
				ackArea = 0.0712;
				ackVolume = 6878;
			}
			else if (acType == AC_TYPE.T)
			{
				ackArea = 0.0394;
				ackVolume = 11203;
			}
			else if (acType == AC_TYPE.C_coll)
			{
				ackArea = 0.070685835;
				ackVolume = 7453;
			}
			else if (acType == AC_TYPE.A_float)
			{
				ackArea = 0.0291;
				ackVolume = 4772;
			}
			else if (acType == AC_TYPE.B_float)
			{
				ackArea = 0.0291;
				ackVolume = 8247;
			}
			else if (acType == AC_TYPE.C_float)
			{
				ackArea = 0.067;
				ackVolume = 11231;
			}
            else
            {  // CUSTOM 
                // The configured area is divided by 10000 to match the scale of the listed areas.
                ackArea = XmlHandler.chamber_area / 10000.0;
                ackVolume = XmlHandler.chamber_volume;
            }
			return (86400 * pressure)/(83145.100 * (temperature + 273.15)) * (ackVolume/1000000) / ackArea  ;
		}

		public void CalculateBestRegression(COMPUTE_MODE regressionMode)
		{
			PartialResultRegression bestPRR = (PartialResultRegression)regressioneBase.Clone();

			if(regressionMode == COMPUTE_MODE.FIXED)
			{
				// In fixed mode, a left limit at or beyond the second-to-last sample's time is
				// reset to the first sample's time. A right limit is capped at the last sample's
				// time.
				if(sensor.leftLimit >= arrayPunti[arrayPunti.Length-2].time)
					sensor.leftLimit = arrayPunti[0].time;
				if(sensor.rightLimit >= arrayPunti[arrayPunti.Length-1].time)
					sensor.rightLimit = arrayPunti[arrayPunti.Length-1].time;
				
				PartialResultRegression p = CalculateOneRegression(sensor.leftLimit, sensor.rightLimit, arrayPunti);
				sensor.slope = p.slope;
                sensor.slope_err = p.slope_err;
				// Flux is slope times ack. The division below applies only when the unit string is
				// exactly "ppb", since the comparison is case-sensitive.
				sensor.flux = p.slope * measure.ack;
				if(sensor.unit=="ppb")
					sensor.flux/=1000;
				sensor.errq = p.erreQ;
				offset = p.offset;               
				sensor.leftLimit = p.LL;
				sensor.rightLimit = p.RL;
				indiceQualita = p.qualita;
                sensor.average = p.average;
                sensor.standardDeviation = p.stddev;
			}
			else
			{
				//viene impostata la regressione migliore temporanea
				//si puo' gia assegnare come qualita' i bordi selezionati in maniera ottimistica

				if(regressionMode == COMPUTE_MODE.MAXSLOPE)
				{
					bestPRR.slope = double.MinValue;
				}
				else if (regressionMode == COMPUTE_MODE.MAXEERQ)
				{
					bestPRR.erreQ = double.MinValue;
				}
				else if (regressionMode == COMPUTE_MODE.BESTPRODUCT)
				{
					bestPRR.qualita = double.MinValue;
                }
                else if (regressionMode == COMPUTE_MODE.LOWESTDEVIATION)
                {
                    bestPRR.stddev = double.MaxValue;
                }

				int step = arrayPunti.Length/maxNumberRegressionPoint;
				if (step==0) step = 1;
				//per n da numeroMinimoPuntiConsiderati a arrayPunti.Length - numeroPuntiInizialiScartati - numeroPuntiFinaliScartati

				for(int n = numeroMinimoPuntiConsiderati; n<=arrayPunti.Length - numeroPuntiInizialiScartati - numeroPuntiFinaliScartati; n+=step)
				{
					// Window sizes run from the minimum up to the usable sample count in
					// increments of step. Each size returns its own best window, and the same mode
					// rules and tie handling pick among them.
					PartialResultRegression newRegression = CalculateAllRegressionsWithFixedDimension(n, regressionMode);

					//vengono confrontati i risultati per trovare quella con erreQ migliore
					if(regressionMode == COMPUTE_MODE.MAXSLOPE)
					{
						if(newRegression.slope >= bestPRR.slope)
							bestPRR = newRegression;
					}
					else if(regressionMode == COMPUTE_MODE.MAXEERQ)
					{
						if(newRegression.erreQ >= bestPRR.erreQ)
							bestPRR = newRegression;
					}
					else if (regressionMode == COMPUTE_MODE.BESTPRODUCT)
					{
						if (newRegression.qualita >= bestPRR.qualita)
							bestPRR = newRegression;
                    }
                    else if (regressionMode == COMPUTE_MODE.LOWESTDEVIATION)
                    {
                        if (newRegression.stddev < bestPRR.stddev)
                            bestPRR = newRegression;
                    }
                }

				sensor.slope = bestPRR.slope;
                sensor.slope_err = bestPRR.slope_err;
				sensor.flux = sensor.slope * measure.ack;
				if(sensor.unit=="ppb")
					sensor.flux/=1000;
				sensor.errq = bestPRR.erreQ;
				offset = bestPRR.offset;  
				sensor.leftLimit = bestPRR.LL;
				sensor.rightLimit = bestPRR.RL;
				indiceQualita = bestPRR.qualita;
                sensor.average = bestPRR.average;
                sensor.standardDeviation = bestPRR.stddev;
			}
		}
		/// <summary>
		/// Fits exactly the sensor's current limits, with no search. If fewer than three samples
		/// fall inside, the limits are written back as 0 and slope, flux and r squared become 0.
		/// </summary>
		public void CalculateUserRegression() //regressione scelta dall'utente
		{
			PartialResultRegression p = CalculateOneRegression(sensor.leftLimit, sensor.rightLimit, arrayPunti);
			sensor.slope = p.slope;
            sensor.slope_err = p.slope_err;
            sensor.flux = sensor.slope * measure.ack;
			if(sensor.unit=="ppb")
				sensor.flux/=1000;
			sensor.errq = p.erreQ;
            sensor.average = p.average;
            sensor.standardDeviation = p.stddev;
            offset = p.offset;  
            sensor.leftLimit = p.LL;
            sensor.rightLimit = p.RL;                        
			indiceQualita = p.qualita;
		}
	}
}
