/*
 * Formats data sizes passed as any numeric object. Both public methods first convert the input to
 * bytes through getBytesSize. They then either pick a readable unit by size thresholds, or express
 * the amount in one requested unit. Null input gives an empty string, and so does any conversion
 * failure, after LogManager logs it.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Base.Utilities
{
    public static class HumanizeDataSize
    {
        public static string GetHumanizedDataSize(object value, DataSizeUnitEnum inputUnit, DataSizeUnitEnum minimumOutputUnit)
        {
            try
            {
                if (value == null)
                {
                    return "";
                }
                bool isDouble = false;
                double doubleBytes = 0;
                if (value is double)
                {
                    doubleBytes = (double)value;
                    isDouble = true;
                }
                if (isDouble)
                {
                    return getHumanizedValue(getBytesSize(doubleBytes, inputUnit), minimumOutputUnit);
                }
                else
                {
                    return getHumanizedValue(getBytesSize(Convert.ToDouble(value), inputUnit), minimumOutputUnit);
                }
            }
            catch (Exception ex)
            {
                // Callers get "" rather than an exception.
                LogManager.WriteException(ex, "Error while humanizing data size", true);
                return "";
            }
        }

        /// <summary>
        /// Gets data size in the required unit. The number does not contain the unit.
        /// </summary>
        /// <param name="value">data size in inputUnit</param>
        /// <param name="inputUnit">unit of the input value. Example DataSizeUnitEnum.Bytes</param>
        /// <param name="requiredUnit">required unit</param>
        /// <returns>data size in the required unit without the unit</returns>
        public static string GetHumanizedDataSizeInRequiredUnit(object value, DataSizeUnitEnum inputUnit, DataSizeUnitEnum requiredUnit)
        {
            try
            {
                if (value == null)
                {
                    return "";
                }
                bool isDouble = false;
                double doubleBytes = 0;
                if (value is double)
                {
                    doubleBytes = (double)value;
                    isDouble = true;
                }
                if (isDouble)
                {
                    return getHumanizedDataSizeInRequiredUnit(getBytesSize(doubleBytes, inputUnit), requiredUnit);
                }
                else
                {
                    return getHumanizedDataSizeInRequiredUnit(getBytesSize(Convert.ToDouble(value), inputUnit), requiredUnit);
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex, "Error while humanizing data size", true);
                return "";
            }
        }

        private static string getHumanizedDataSizeInRequiredUnit(double bytes, DataSizeUnitEnum requiredUnit)
        {
            double finalResult = 0;
            switch (requiredUnit)
            {
                case DataSizeUnitEnum.Bytes:
                    finalResult = bytes;
                    break;
                case DataSizeUnitEnum.KB:
                    finalResult = bytes / 1024;
                    break;
                case DataSizeUnitEnum.MB:
                    finalResult = bytes / (1024 * 1024);
                    break;
                case DataSizeUnitEnum.GB:
                    finalResult = bytes / (1024 * 1024 * 1024);
                    break;
                case DataSizeUnitEnum.TB:
                    // The 1024^4 divisor uses a long factor because it exceeds int range; 1024^3
                    // still fits in an int.
                    finalResult = bytes / (1024L * 1024 * 1024 * 1024);
                    break;
            }

            // Results above 10 are rounded to whole numbers except in GB and TB: 15,872 bytes in
            // KB is 15.5, which rounds to 16, while 1,536 bytes stays 1.5. An unrecognised unit
            // leaves 0.
            if (finalResult > 10 && requiredUnit != DataSizeUnitEnum.GB && requiredUnit != DataSizeUnitEnum.TB)
            {
                finalResult = Math.Round(finalResult, digits: 0);
            }
            // At most two decimals and no trailing zeros: 4.8828 prints as "4.88" and 2.0 as "2".
            return finalResult.ToString("0.##");
        }

        private static string getHumanizedValue(double bytes, DataSizeUnitEnum minimumOutputUnit)
        {
            // Create a function that returns a string with format "Size Unit"
            Func<double, DataSizeUnitEnum, string> getHumanized = (size, unit) => size.ToString("0.##") + " " + unit.GetDescription();

            // Zero bytes prints as 0 in the minimum unit. Later tests compare minimumOutputUnit by
            // underlying value, so a larger minimum skips the smaller-unit branches.
            if (bytes == 0)
            {
                return getHumanized(0, minimumOutputUnit);
            }
            else if (minimumOutputUnit <= DataSizeUnitEnum.KB && bytes < 10 * 1024)
            {
                return getHumanized(bytes / 1024, DataSizeUnitEnum.KB);
            }
            else if (minimumOutputUnit <= DataSizeUnitEnum.KB && bytes < 100 * 1024)
            {
                return getHumanized(Math.Round(bytes / 1024, digits: 0), DataSizeUnitEnum.KB);
            }
            else if (minimumOutputUnit <= DataSizeUnitEnum.MB && bytes < 10 * 1024 * 1024)
            {
                // With MB as the minimum, 2,048 bytes skips the KB branches and comes out as 0 in
                // MB, since 0.00195 formats as 0.
                return getHumanized(bytes / (1024 * 1024), DataSizeUnitEnum.MB);
            }
            else if (minimumOutputUnit <= DataSizeUnitEnum.MB && bytes < 1024 * 1024 * 1024)
            {
                // A 50 MB input with a KB minimum is 52,428,800 bytes; it fails the KB and 10 MB
                // tests and lands here as 50 in MB.
                return getHumanized(Math.Round(bytes / (1024 * 1024), digits: 0), DataSizeUnitEnum.MB);
            }
            else if (minimumOutputUnit <= DataSizeUnitEnum.GB && bytes < 1024L * 1024 * 1024 * 1024)
            {
                return getHumanized(bytes / (1024 * 1024 * 1024), DataSizeUnitEnum.GB);
            }
            // Anything from 1 TB up, or any minimum above GB, ends in TB with decimals kept.
            return getHumanized(bytes / (1024L * 1024 * 1024 * 1024), DataSizeUnitEnum.TB);
        }

        private static double getBytesSize(double value, DataSizeUnitEnum inputUnit)
        {
            // Multiplies by powers of 1024 in double arithmetic; an unrecognised unit is treated
            // as bytes.
            switch (inputUnit)
            {
                case DataSizeUnitEnum.Bytes:
                    return value;
                case DataSizeUnitEnum.KB:
                    return value * 1024;
                case DataSizeUnitEnum.MB:
                    return value * 1024 * 1024;
                case DataSizeUnitEnum.GB:
                    return value * 1024 * 1024 * 1024;
                case DataSizeUnitEnum.TB:
                    return value * 1024 * 1024 * 1024 * 1024;
                default:
                    return value;
            }
        }
    }
}
