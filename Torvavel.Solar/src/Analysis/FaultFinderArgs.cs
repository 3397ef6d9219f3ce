/*
 * Holds the inputs for a fault-finding analysis: timestamp-keyed series of irradiance, power, DC
 * voltage and temperature, plus the coefficients, intervals and thresholds that go with them. The
 * constructor fills in defaults. IsValid checks that the minimum set of series and coefficients is
 * present, and Check turns a failed check into an exception so callers can validate before
 * running.
 */
using System;
using System.Collections.Generic;
using Torvavel.Solar.Algorithms;

namespace Torvavel.Solar.Analysis
{
    public sealed class FaultFinderArgs
    {
        /// <summary>
        /// Each series maps a timestamp to its sample, so a given timestamp appears at most once
        /// per series.
        /// </summary>
        public Dictionary<DateTime, DataPoint> IrrValues { get; set; }
        public Dictionary<DateTime, DataPoint> PowerValues { get; set; }
        public Dictionary<DateTime, DataPoint> UdcValues { get; set; }
        public TimeSpan TrippingTime { get; set; }
        public double PowerTempKoeff { get; set; }
        public double VoltageTempKoeff { get; set; }
        public TimeSpan NormalizeInterval { get; set; }
        public bool FilterByTime { get; set; }
        /// <summary>
        /// only used to compare with e-Logger yields
        /// </summary>
        public double KWp { get; set; }
        /// <summary>
        /// one day, if the system produces maximum power for 2 hours
        /// </summary>
        public TimeSpan FullLoadHours { get; set; }
        public Dictionary<DateTime, DataPoint> TempValues { get; set; }

        /// <summary>
        /// relative part of sampled power-values of common power quotient.
        /// Is normally set in algorithm
        /// </summary>
        public double AveragePowerQuotient { get; set; }

        /// <summary>
        /// normally set in algorithm
        /// </summary>
        public double AverageDcVoltage { get; set; }

        /// <summary>
        /// used for skipping inverter power samples check 
        /// </summary>
        public double MinimalInverterPowerFactor { get; set; }

        /// <summary>
        /// threshold for fault detection by measuring quotients
        /// </summary>
        public double QuotientFaultThreshold { get; set; }

        public FaultFinderArgs()
        {
            // initialize default values
            PowerTempKoeff = 0.4;
            // Because this default is nonzero, filling UdcValues alone is enough to satisfy the
            // voltage branch of IsValid.
            VoltageTempKoeff = 0.3;
            FullLoadHours = TimeSpan.FromHours(2);
            NormalizeInterval = TimeSpan.FromMinutes(5);
            // All four series start empty rather than null, so a freshly built instance fails
            // IsValid until at least irradiance and power samples are added.
            IrrValues = new Dictionary<DateTime, DataPoint>();
            PowerValues = new Dictionary<DateTime, DataPoint>();
            TempValues = new Dictionary<DateTime, DataPoint>();
            UdcValues = new Dictionary<DateTime, DataPoint>();
            // NaN compares unequal to every value, itself included, so code that reads these two
            // averages must test them with double.IsNaN rather than ==.
            AverageDcVoltage = double.NaN;
            AveragePowerQuotient = double.NaN;
            TrippingTime = TimeSpan.FromHours(2);
            KWp = 0;
            MinimalInverterPowerFactor = 0.25;
            FilterByTime = false;
            QuotientFaultThreshold = 0.15;
        }

        public void Check()
        {
            // Callers that prefer a boolean result can call IsValid directly instead of catching
            // this ArgumentException.
            if (!IsValid())
                throw new ArgumentException("FaultFinder arguments are not valid.");
        }

        public bool IsValid()
        {
            // Requires irradiance and power samples, a nonzero power coefficient and a nonzero
            // normalize interval, plus either temperature samples or voltage samples. For example,
            // a default instance with irradiance, power and temperature samples filled in passes.
            return HasIrradiationValues()
                   && HasPowerValues()
                   && HasPowerTempKoeff()
                   && IsNormalizedIntervalSet()
                   && (HasTemperatureValues() || HasVoltageValues());
        }

        private bool IsNormalizedIntervalSet()
        {
            // Only an exactly zero interval is rejected; a negative interval passes this check.
            return NormalizeInterval != TimeSpan.Zero;
        }

        private bool HasPowerTempKoeff()
        {
            // This is an exact comparison, so any nonzero coefficient, negative or tiny, counts as
            // set.
            return PowerTempKoeff != 0;
        }

        private bool HasPowerValues()
        {
            return !IsNullOrEmpty(PowerValues);
        }

        private bool HasIrradiationValues()
        {
            return !IsNullOrEmpty(IrrValues);
        }

        private bool HasVoltageValues()
        {
            // Voltage samples count only together with a nonzero voltage coefficient, so with a
            // zero coefficient temperature samples become mandatory.
            return !IsNullOrEmpty(UdcValues) && VoltageTempKoeff != 0;
        }

        public bool HasTemperatureValues()
        {
            return !IsNullOrEmpty(TempValues);
        }

        private static bool IsNullOrEmpty(Dictionary<DateTime, DataPoint> points)
        {
            // The series properties have public setters and can be assigned null, which is treated
            // the same as an empty dictionary.
            return points == null || points.Count == 0;
        }
    }
}
