namespace Torvavel.Solar.Models
{
    /// <summary>
    /// The channel types used by the Solar API
    /// </summary>
    public enum ChannelType
    {
        Unknown = 0,
        Temperature1 = 1,
        Temperature2 = 2,
        Insolation = 3,
        Digital1 = 4,
        Digital2 = 5,
        Digital3 = 6,
        Digital1Energy = 7,
        Digital2Energy = 8,
        Digital3Energy = 9,
        UACMeanLine1 = 10,
        UACMeanLine2 = 11,
        UACMeanLine3 = 12,
        LogPeriode = 13,
        DevWork = 14,
        DevWorkPerKwp = 15,
        UACMeanL1 = 16,
        UACMeanL2 = 17,

        /// <summary>
        /// AC line voltage mean (L3) (V)
        /// </summary>
        UACMeanL3 = 18,

        /// <summary>
        /// AC line current mean (L1) (A)
        /// </summary>
        IACMeanL1 = 19,

        /// <summary>
        /// AC line current mean (L2) (A)
        /// </summary>
        IACMeanL2 = 20,

        /// <summary>
        /// AC line current mean (L3) (A)
        /// </summary>
        IACMeanL3 = 21,

        /// <summary>
        /// DC string voltage mean (V)
        /// </summary>
        UDCMean = 22,

        /// <summary>
        /// DC string current mean (A)
        /// </summary>
        IDCMean = 23,

        /// <summary>
        /// Temperature (internal) mean (°C)
        /// </summary>
        InverterTempMean = 24,

        /// <summary>
        /// Temperature (ambient) mean (°C)
        /// </summary>
        AmbientTempMean = 25,

        /// <summary>
        /// Room temp (reported by sensor card) mean (°C)
        /// </summary>
        RoomTempMean = 26,

        /// <summary>
        /// Temperature power module 1 mean (°C)
        /// </summary>
        PModuleTempMean = 27,

        /// <summary>
        /// Temperature control module mean (°C)
        /// </summary>
        PCBTempMean = 28,

        /// <summary>
        /// Rel humidity (reported by sensor card) mean (%)
        /// </summary>
        RelHumidityMean = 29,

        /// <summary>
        /// AC total apparent power mean (VA)
        /// </summary>
        SACMean = 30,

        Power = 31,
        Income = 32,
        InsolationEnergy = 33,

        /// <summary>
        /// Counter for the generated reactive work (inductive) (VArh)
        /// </summary>
        DevWorkReactiveInductive = 34,

        /// <summary>
        /// Counter for the generated reactive work (capacitive) (VArh)
        /// </summary>
        DevWorkReactiveCapacitive = 35,
        
        AcModuleTempMean = 36,
        DcModuleTempMean = 37,

        /// <summary>
        /// Temperature power module 2 mean (°C)
        /// </summary>
        DcModuleTempMean1 = 37,

        /// <summary>
        /// Temperature power module 3 mean (°C)
        /// </summary>
        DcModuleTempMean2 = 38,

        /// <summary>
        /// DC string voltage 2 mean (V)
        /// </summary>
        UDCMean2 = 39,

        /// <summary>
        /// DC string current 2 mean (A)
        /// </summary>
        IDCMean2 = 40,

        PContentDc2 = 41,

        /// <summary>
        /// Cumulative CO2 emission savings (kg)
        /// </summary>
        CO2 = 42,

        PowerPct = 43,
        SensorWindSpeed = 44,
        SensorTemperature = 45,
        SensorVelocity = 46,
        SensorEnergy = 47,
        SensorPower = 48,

        /// <summary>
        /// Total reactive power mean inductive (VAr)
        /// </summary>
        PowerReactiveInductive = 49,

        /// <summary>
        /// Total reactive power mean capacitive (VAr)
        /// </summary>
        PowerReactiveCapacitive = 50,

        /// <summary>
        /// Total reactive power mean (VAr)
        /// </summary>
        PowerReactive = 51,

        /// <summary>
        /// Total apparent power (VA)
        /// </summary>
        PowerApparent = 52,

        /// <summary>
        /// Phase angle between the AC total current mean and the AC total line voltage mean
        /// </summary>
        CosPhi = 53,

        /// <summary>
        /// Energy (maximum power point tracker 1)
        /// </summary>
        MPPEnergy1 = 54,

        /// <summary>
        /// Energy (maximum power point tracker 2)
        /// </summary>
        MPPEnergy2 = 55,

        /// <summary>
        /// Power (maximum power point tracker 1)
        /// </summary>
        MPPPower1 = 56,

        /// <summary>
        /// Power (maximum power point tracker 2)
        /// </summary>
        MPPPower2 = 57,

        /// <summary>
        /// Energy grid plus absolute
        /// </summary>
        EnergyGridPlusAbs = 58,

        /// <summary>
        /// Energy grid minus absolute
        /// </summary>
        EnergyGridMinusAbs = 59,

        /// <summary>
        /// Energy grid minus delta
        /// </summary>
        EnergyGridMinus = 60,

        /// <summary>
        /// Energy grid plus delta
        /// </summary>
        EnergyGridPlus = 61,

        /// <summary>
        /// Energy SC absolute
        /// </summary>
        DevWorkExAbs = 62,

        /// <summary>
        /// Energy load absolute
        /// </summary>
        EnergyLoadAbs = 63,

        /// <summary>
        /// Energy SC delta
        /// </summary>
        DevWorkEx = 64,

        /// <summary>
        /// Energy load delta
        /// </summary>
        EnergyLoad = 65,

        /// <summary>
        /// Energy Battery plus delta
        /// </summary>
        EnergyBattPlus = 66,

        /// <summary>
        /// Energy Battery minus delta
        /// </summary>
        EnergyBattMinus = 67,

        /// <summary>
        /// State of the GPIO port
        /// </summary>
        GPIOState = 68,

        /// <summary>
        /// Own consumption delta
        /// </summary>
        EnergyOwnConsumption = 69,

        /// <summary>
        /// Energy generator plus
        /// </summary>
        EnergyGeneratorsPlus = 70,

        /// <summary>
        /// Energy generator plus absolute
        /// </summary>
        EnergyGeneratorsPlusAbs = 71,

        /// <summary>
        /// Energy generator minus
        /// </summary>
        EnergyGeneratorsMinus = 72,

        /// <summary>
        /// Energy generator minus absolute
        /// </summary>
        EnergyGeneratorsMinusAbs = 73
    }
}
