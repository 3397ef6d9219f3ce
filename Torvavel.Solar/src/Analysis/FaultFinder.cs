/*
 * Detects PV plant faults by comparing measured inverter power with the power expected from
 * irradiance and either module temperature or DC voltage. The constructor copies the caller's
 * arguments and resamples every series into equal time slices, so that irradiance, power,
 * temperature and voltage readings line up on shared timestamps. Analyze derives a reference DC
 * voltage and a median power quotient when the caller supplied none, and it flags a sensor short
 * circuit. It then accumulates actual against expected energy into a percentage deviation curve.
 * When enough energy was produced, the final deviation is checked against a threshold to report a
 * dirty sensor or dirty modules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torvavel.Algorithms;
using Torvavel.Solar.Algorithms;

namespace Torvavel.Solar.Analysis 
{
    public class FaultFinder
    {
        /// <summary>
        /// Irradiance at or below this counts as low light. Such points are left out of the voltage
        /// reference and are dropped from the returned curves unless power is still above the
        /// inverter minimum.
        /// </summary>
        private const int MinimalIrLimit = 250; // in W/m²
        /// <summary>
        /// With time filtering on, only readings from 10:00 up to 13:59 are kept; for example,
        /// 09:59 and 14:00 are both dropped.
        /// </summary>
        private const int FilterMorningBeforeHour = 10;
        private const int FilterEveningAfterHour = 14;

        /// <summary>
        /// SensorShortCircuitError is raised from single readings, while the other two come only
        /// from the cumulative energy deviation.
        /// </summary>
        public enum ErrorType
        {
            SensorShortCircuitError,
            SensorDirtyError,
            ModuleDirtyError
        };

        /// <summary>
        /// For the dirt errors, the timestamp is the first irradiance key met while enumerating,
        /// not a particular faulty reading.
        /// </summary>
        public class Error
        {
            public readonly DateTime DateTime;
            public readonly ErrorType Type;

            public Error(DateTime dateTime, ErrorType errorType)
            {
                DateTime = dateTime;
                Type = errorType;
            }
        }

        public class Result
        {

            /// <summary>
            /// Every collection starts empty, so a caller can read a Result even when Analyze fills
            /// nothing into it.
            /// </summary>
            public Result()
            {
                Errors = new List<Error>();
                PowerQuotientsVoltage = new Dictionary<DateTime, double>();
                DcVoltages = new Dictionary<DateTime, double>();
                EnergyDeviationCurve = new Dictionary<DateTime, double>();
            }
            public IList<Error> Errors { get; set; }
            public Dictionary<DateTime, double> PowerQuotientsVoltage { get; set; }
            public Dictionary<DateTime, double> DcVoltages { get; set; }
            public Dictionary<DateTime, double> EnergyDeviationCurve { get; set; }
            /// <summary>
            /// Pqa and Vqa are medians of the positive values left after low-light and time
            /// filtering. EnergyDeviation stays 0 unless the energy gate in Analyze is passed.
            /// </summary>
            public double Pqa { get; set; }
            public double Vqa { get; set; }
            public double EnergyDeviation { get; set; }
        }

        /// <summary>
        /// This is a private copy holding normalized series and sign-adjusted coefficients. Analyze
        /// writes the averages it derives back into it, so a second call reuses them instead of
        /// recomputing.
        /// </summary>
        private readonly FaultFinderArgs _args;

        public FaultFinder(FaultFinderArgs args)
        {
            // The caller's arguments are validated before they are read, and the copy is validated
            // again after normalization.
            args.Check();
            _args = new FaultFinderArgs();
            _args.NormalizeInterval = args.NormalizeInterval;
            // Coefficients are forced negative and converted from percent to a fraction, so 0.4
            // and -0.4 both become -0.004 per degree.
            _args.PowerTempKoeff = -1*Math.Abs(args.PowerTempKoeff) / 100; // Power temperature coeff
            _args.VoltageTempKoeff = -1*Math.Abs(args.VoltageTempKoeff) / 100; // Voltage temperature coeff
            // Resampling gives all four series the same slice keys, so they can be joined by
            // timestamp.
            _args.IrrValues = Normalize(args.IrrValues, _args.NormalizeInterval);
            _args.PowerValues = Normalize(args.PowerValues, _args.NormalizeInterval);
            _args.TempValues = Normalize(args.TempValues, _args.NormalizeInterval);
            _args.UdcValues = Normalize(args.UdcValues, args.NormalizeInterval);
            _args.AverageDcVoltage = args.AverageDcVoltage; // electrical charateristics at STC (1000 W/m² and 25°C)
            _args.AveragePowerQuotient = args.AveragePowerQuotient;
            _args.TrippingTime = args.TrippingTime;
            _args.KWp = args.KWp; //Kilo Watt peak
            _args.FullLoadHours = args.FullLoadHours;
            _args.MinimalInverterPowerFactor = args.MinimalInverterPowerFactor;
            _args.FilterByTime = args.FilterByTime;
            _args.QuotientFaultThreshold = args.QuotientFaultThreshold;

            _args.Check();
        }

        /// <summary>
        /// Order matters here. The DC voltage reference must be set before the power quotients are
        /// computed, because each quotient is scaled by it. Both averages are also taken before
        /// low-light filtering trims udcs and pqa.
        /// </summary>
        public Result Analyze()
        {
            Result res = new Result();
            
            // ------------ calculate average dc voltage
            var udcs = GetUdcs();
            // A supplied value that is not NaN wins; otherwise the median of the DC voltages at
            // irradiance above 250 W/m² is used.
            _args.AverageDcVoltage = (!Double.IsNaN(_args.AverageDcVoltage)) ? _args.AverageDcVoltage : GetAverageDcVoltage(udcs);

            // ------------------actual power quotients 
            var pqa = GetActualPowerQuotientsWithVoltage();

            // ------------ calculate average power quotient
            _args.AveragePowerQuotient = (!Double.IsNaN(_args.AveragePowerQuotient)) ? _args.AveragePowerQuotient : GetAveragePowerQuotient(pqa);

            res.Errors = new List<Error>();
            foreach (var valuePair in _args.IrrValues) {
                var dateTime = valuePair.Key;
                if (!_args.IrrValues.ContainsKey(dateTime) || !_args.PowerValues.ContainsKey(dateTime)) continue;
                if (!_args.IrrValues[dateTime].Valid || !_args.PowerValues[dateTime].Valid) continue;
                var irrValue = _args.IrrValues[dateTime].Value;
                var powerValue = _args.PowerValues[dateTime].Value;
                
                // The short circuit check considers only valid paired readings, and only those
                // inside the time window when filtering is on.
                if (_args.FilterByTime && IsTimeFiltered(dateTime)) continue;

                if (IsShortCircuitError(irrValue, powerValue))
                {
                    // Only one short circuit error is recorded, at the first matching timestamp
                    // met while enumerating the dictionary.
                    if (res.Errors.All(x => x.Type != ErrorType.SensorShortCircuitError))
                        res.Errors.Add(new Error(dateTime, ErrorType.SensorShortCircuitError));
                }
            }


            // This removes low-light and out-of-window points from udcs and pqa in place, which
            // also changes what the Result exposes.
            FilterOutLowIrradiationValues(udcs, pqa);
            res.DcVoltages = udcs;
            res.PowerQuotientsVoltage = pqa;

            var energy = GetActualEnergy().Select(x => x.Value).Sum();
            var expectedEnergy = GetExpectedEnergy(_args.AveragePowerQuotient, _args.AverageDcVoltage).Select(x => x.Value).Sum();

            var energyDiffCurve = GetEnergyDifferenceCurve(_args.AveragePowerQuotient, _args.AverageDcVoltage);
            res.EnergyDeviationCurve = energyDiffCurve;
            res.Pqa = pqa.Select(x => x.Value).Where(x => x > 0.0).Median();
            res.Vqa = udcs.Select(x => x.Value).Where(x => x > 0.0).Median();

            // Energies are summed in joules, so dividing by 3600 and 1000 gives kWh. The deviation
            // is judged only if actual or expected energy exceeds KWp times the full load hours;
            // for example, 10 kWp and 2 h require more than 20 kWh.
            if (energy / 3600 / 1000 > _args.KWp * _args.FullLoadHours.TotalHours || expectedEnergy / 3600 / 1000 > _args.KWp * _args.FullLoadHours.TotalHours)
            {
                // The last point of the cumulative curve holds the deviation over the whole
                // evaluated period.
                double energyDiff = energyDiffCurve.OrderBy(x => x.Key).Last().Value;
                res.EnergyDeviation = energyDiff;
                // QuotientFaultThreshold is a fraction while the curve is in percent, so 0.05
                // means plus or minus 5 %. Actual energy above expected flags the sensor, and
                // actual energy below expected flags the modules.
                if (energyDiff > _args.QuotientFaultThreshold * 100)
                    res.Errors.Add(new Error(_args.IrrValues.First().Key, ErrorType.SensorDirtyError));
                if (energyDiff < -_args.QuotientFaultThreshold * 100)
                    res.Errors.Add(new Error(_args.IrrValues.First().Key, ErrorType.ModuleDirtyError));
            }
            return res;
        }

       
        private bool IsTimeFiltered(DateTime time)
        {
            return time.Hour < FilterMorningBeforeHour || time.Hour >= FilterEveningAfterHour;
        }

        /// <summary>
        /// For each irradiance timestamp, a point is dropped when irradiance is valid and at most
        /// 250 W/m² while power stays under MinimalInverterPowerFactor times KWp. Power counts as 0
        /// if it is missing or invalid, and a factor of 0.05 with 10 kWp gives a 500 W limit. When
        /// filtering is on, points outside the time window are dropped too.
        /// </summary>
        private void FilterOutLowIrradiationValues(Dictionary<DateTime, double> voltages, Dictionary<DateTime, double> powerQuotientsVoltage)
        {
            foreach (var irrValues in _args.IrrValues)
            {
                var dateTime = irrValues.Key;
                var irradiationDataPoint = irrValues.Value;
                var pvalue = 0.0;
                if (_args.PowerValues.ContainsKey(irrValues.Key) && _args.PowerValues[irrValues.Key].Valid)
                {
                    pvalue = _args.PowerValues[irrValues.Key].Value;
                }
                
                if (irradiationDataPoint.Valid && irradiationDataPoint.Value <= MinimalIrLimit && pvalue / 1000 < _args.MinimalInverterPowerFactor * _args.KWp)
                {
                    voltages.Remove(dateTime);
                    powerQuotientsVoltage.Remove(dateTime);
                }
                if (_args.FilterByTime)
                {
                    if (IsTimeFiltered(dateTime))
                    {
                        if (voltages.ContainsKey(dateTime))
                            voltages.Remove(dateTime);
                        if (powerQuotientsVoltage.ContainsKey(dateTime))
                            powerQuotientsVoltage.Remove(dateTime);
                    }
                }
            }
        }

        /// <summary>
        /// This is the median of all quotients, including the zeros GetActualPowerQuotient returns,
        /// and NaN when there are none.
        /// </summary>
        private static double GetAveragePowerQuotient(Dictionary<DateTime, double> pqas)
        {
            return (pqas.Count == 0) ? Double.NaN : pqas.Select(x=>x.Value).Median();
        }

        /// <summary>
        /// The irradiance lookups cannot miss, because GetUdcs only keeps timestamps with valid
        /// irradiance.
        /// </summary>
        private double GetAverageDcVoltage(Dictionary<DateTime, double> udcs)
        {
            if (udcs.Count == 0)
                return double.NaN;
            return udcs.Where(udc => _args.IrrValues[udc.Key].Value > MinimalIrLimit && _args.IrrValues[udc.Key].Valid).Select(udc => udc.Value).ToList().Median();
        }

        /// <summary>
        /// A quotient is computed for every timestamp with valid irradiance, power and voltage,
        /// using the current AverageDcVoltage, so this must run after that value is set.
        /// </summary>
        private Dictionary<DateTime, double> GetActualPowerQuotientsWithVoltage()
        {
            var res = new Dictionary<DateTime, double>();
            foreach (var powerValues in _args.PowerValues)
            {
                double irValue, powerValue, voltageValue;
                if (GetValuesWithVoltage(out irValue, out powerValue, out voltageValue, powerValues.Key))
                {
                    res[powerValues.Key] = GetActualPowerQuotient(irValue, voltageValue, powerValue, _args.AverageDcVoltage);
                }
            }
            return res;
        }

        /// <summary>
        /// DC voltage is collected only at timestamps where irradiance, power and voltage are all
        /// present and valid.
        /// </summary>
        private Dictionary<DateTime, double> GetUdcs()
        {
            var res = new Dictionary<DateTime, double>();
            foreach (var powerValues in _args.PowerValues)
            {
                double irValue, powerValue, voltageValue;
                if (GetValuesWithVoltage(out irValue, out powerValue, out voltageValue, powerValues.Key))
                {
                    res[powerValues.Key] = voltageValue;
                }
            }
            return res;
        }

        /// <summary>
        /// This builds a running percentage at each timestamp in time order: cumulative actual
        /// minus cumulative expected energy, divided by cumulative expected; for example, 900 J
        /// against 1000 J gives -10 %. Timestamps outside the time window, outside the
        /// first-to-last span with data, or without an expected value are skipped.
        /// </summary>
        private Dictionary<DateTime, double> GetEnergyDifferenceCurve(double pqd, double uMean)
        {
            var energy = GetActualEnergy();
            var expectedEnergy = GetExpectedEnergy(pqd, uMean);
            var ediffperc = new Dictionary<DateTime, double>();
            double cumulatedEnergy = 0;
            double cumulatedExpectedEnergy = 0;

            var firstTimeWithData = GetFirstTimeWithData();
            var lastTimeWithData = GetLastTimeWithData();

            foreach (var valuePair in energy.OrderBy(x => x.Key))
            {
                if (_args.FilterByTime && IsTimeFiltered(valuePair.Key))
                    continue;

                var dateTime = valuePair.Key;
                if (!expectedEnergy.ContainsKey(valuePair.Key) || dateTime < firstTimeWithData || dateTime > lastTimeWithData)
                    continue;
                    
                cumulatedExpectedEnergy += expectedEnergy[dateTime];
                cumulatedEnergy += valuePair.Value;

                var energyDiff = (cumulatedEnergy - cumulatedExpectedEnergy) / cumulatedExpectedEnergy * 100; // [%]
                ediffperc.Add(dateTime, energyDiff);
            }
            return ediffperc;
        }

        /// <summary>
        /// This returns the latest irradiance timestamp that has a power entry and either
        /// irradiance above 250 W/m² or power above the inverter minimum. If there is none, it
        /// falls back to the latest irradiance key.
        /// </summary>
        private DateTime GetLastTimeWithData()
        {
            foreach (var a in _args.IrrValues.OrderByDescending(x => x.Key))
            {
                if (!_args.PowerValues.ContainsKey(a.Key)) continue;
                if ((a.Value.Valid && a.Value.Value > MinimalIrLimit) || _args.PowerValues[a.Key].Value / 1000 > _args.MinimalInverterPowerFactor * _args.KWp)
                    return a.Key;
            }
            return _args.IrrValues.OrderBy(x => x.Key).Select(x => x.Key).Last();
        }

        /// <summary>
        /// This mirrors GetLastTimeWithData, scanning forward for the earliest such timestamp and
        /// falling back to the earliest key.
        /// </summary>
        private DateTime GetFirstTimeWithData()
        {
            foreach (var a in _args.IrrValues.OrderBy(x => x.Key))
            {
                if (!_args.PowerValues.ContainsKey(a.Key)) continue;
                if ((a.Value.Valid && a.Value.Value > MinimalIrLimit) || _args.PowerValues[a.Key].Value / 1000 > _args.MinimalInverterPowerFactor * _args.KWp)
                    return a.Key;
            }
            return _args.IrrValues.OrderBy(x => x.Key).Select(x => x.Key).First();
        }

        private Dictionary<DateTime, double> GetActualEnergy()
        {
            return GetEnergyFromPower(_args.PowerValues);
        }

        /// <summary>
        /// Temperature correction is preferred, and DC voltage relative to uMean is used only when
        /// no temperature series is available.
        /// </summary>
        private Dictionary<DateTime, double> GetExpectedEnergy(double pqd, double uMean)
        {
            if (TemperatureValuesAvailable())
                return GetExpectedEnergy(_args.IrrValues, _args.TempValues, pqd);
            return GetExpectedEnergy(_args.IrrValues, _args.UdcValues, uMean, pqd);
        }

        private bool TemperatureValuesAvailable()
        {
            return _args.HasTemperatureValues();
        }

        /// <summary>
        /// Irradiance under 1 W/m² while the inverter delivers more than its minimum power is
        /// treated as a shorted sensor.
        /// </summary>
        private bool IsShortCircuitError(double irrValue, double powerValue)
        {
            return irrValue < 1 && powerValue / 1000 > _args.MinimalInverterPowerFactor * _args.KWp;
        }

        /// <summary>
        /// All three lookups run before their results are combined, so every out parameter is
        /// assigned. The result is true only when all three readings exist and are valid.
        /// </summary>
        private bool GetValuesWithVoltage(out double irValue, out double powerValue, out double voltageValue, DateTime date)
        {
            var values = GetValue(_args.IrrValues, out irValue, date);
            values = GetValue(_args.PowerValues, out powerValue, date) && values;
            values = GetValue(_args.UdcValues, out voltageValue, date) && values;
            return values;
        }

        /// <summary>
        /// Expected power is irradiance times the quotient, derated by the coefficient around 25
        /// °C, and then multiplied by the slice seconds. For example, 800 W/m², quotient 5,
        /// coefficient -0.004 and 45 °C give 800*5*0.92 = 3680 W, or 1,104,000 J over 300 s.
        /// </summary>
        private Dictionary<DateTime, double> GetExpectedEnergy(Dictionary<DateTime, DataPoint> irNormalized, Dictionary<DateTime, DataPoint> tempNormalized, double pqd)
        {
            Dictionary<DateTime, double> expectedEnergyTemp = new Dictionary<DateTime, double>();
            foreach (var irr in irNormalized.Where(x=>x.Value.Valid))
            {
                DateTime date = irr.Key;
                if (tempNormalized.ContainsKey(date) && tempNormalized[date].Valid)
                    expectedEnergyTemp[date] = irr.Value.Value * pqd
                                               * (1 + _args.PowerTempKoeff * (tempNormalized[date].Value - 25))
                                               * _args.NormalizeInterval.TotalSeconds;
            }
            return expectedEnergyTemp;
        }

        /// <summary>
        /// This inverts GetActualPowerQuotient: irradiance times the quotient times U/uMean gives
        /// the expected power, which is multiplied by the slice seconds. A voltage 5 % below uMean
        /// lowers the expectation by 5 %.
        /// </summary>
        private Dictionary<DateTime, double> GetExpectedEnergy(Dictionary<DateTime, DataPoint> irNormalized, Dictionary<DateTime, DataPoint> udcNormalized, double uMean, double pqd)
        {
            Dictionary<DateTime, double> expectedEnergyTemp = new Dictionary<DateTime, double>();
            foreach (var irr in irNormalized.Where(x=>x.Value.Valid))
            {
                DateTime date = irr.Key;
                if (udcNormalized.ContainsKey(date) && udcNormalized[date].Valid)
                    expectedEnergyTemp[date] = irr.Value.Value * udcNormalized[date].Value * pqd * _args.NormalizeInterval.TotalSeconds / uMean;
            }
            return expectedEnergyTemp;
        }

        /// <summary>
        /// Invalid points are left out rather than counted as zero energy.
        /// </summary>
        private Dictionary<DateTime, double> GetEnergyFromPower(Dictionary<DateTime, DataPoint> powerNormalized)
        {
            Dictionary<DateTime, double> energy = new Dictionary<DateTime, double>();
            foreach (var power in powerNormalized.Where(x=>x.Value.Valid))
            {
                energy[power.Key] = power.Value.Value * _args.NormalizeInterval.TotalSeconds;
            }
            return energy;
        }

        /// <summary>
        /// Each reading is taken to end at its key. A 15 minute point with a 5 minute interval
        /// becomes three slices at key, key-5 min and key-10 min, each carrying the same value.
        /// Durations under half an interval round to zero slices and vanish, and where slices
        /// overlap the first one written is kept.
        /// </summary>
        private Dictionary<DateTime, DataPoint> Normalize(Dictionary<DateTime, DataPoint> dictionary, TimeSpan interval)
        {
            // split values into interval slices for matching calculations for irradiation and dc power
            Dictionary<DateTime, DataPoint> newDict = new Dictionary<DateTime, DataPoint>();
            if (dictionary == null) return newDict;
            foreach (var entry in dictionary)
            {
                int intervalNumber = (int)Math.Round(entry.Value.Duration.TotalSeconds / interval.TotalSeconds);
                for (int i = 0; i < intervalNumber; i++)
                {
                    var actualTime = entry.Key - TimeSpan.FromSeconds(i * interval.TotalSeconds);
                    if (!newDict.ContainsKey(actualTime))
                        newDict.Add(actualTime, new DataPoint() { Duration = interval, Valid = entry.Value.Valid, Value = entry.Value.Value });
                }
            }
            return newDict;
        }

        /// <summary>
        /// A missing key yields 0 and false, while a present but invalid point yields its value and
        /// still returns false.
        /// </summary>
        private bool GetValue(Dictionary<DateTime, DataPoint> values, out double value, DateTime date)
        {
            DataPoint dataPoint;
            var res = values.TryGetValue(date, out dataPoint);
            value = res ? dataPoint.Value : 0;
            return res && dataPoint.Valid;
        }

        /// <summary>
        /// Power per irradiance is scaled by uMean/U; for example, uMean 600, P 4000, U 580 and irr
        /// 800 give about 5.17. A zero product returns 0 instead of dividing.
        /// </summary>
        private double GetActualPowerQuotient(double irValue, double voltageValue, double powerValue, double uMean)
        {
            if (voltageValue * irValue == 0)
                return 0;
            return uMean * powerValue / (voltageValue * irValue);
        }
    }
}
