/*
 * Adds a maximum size to destination settings, with a unit that only subclasses may set.
 * CalculateSizeLimit multiplies in 64-bit arithmetic, so large megabyte values do not overflow
 * int.
 */
using Wellano.Json;

namespace Wellano.Distillery.Destinations
{
    public abstract class SplittableDestinationSettings : DestinationSettings
    {
        public int                    MaxFileSize { get; set; }
        public FileSizeUnit           SizeUnit    { get; protected set; }

        protected SplittableDestinationSettings()
        {
        }

        /// <summary>
        /// MaxFileSize counts megabytes for MB, otherwise bytes; 5 MB gives 5 * 1024 * 1024 =
        /// 5242880.
        /// </summary>
        public long CalculateSizeLimit() => SizeUnit == FileSizeUnit.MB ? MaxFileSize * 1024L * 1024 : MaxFileSize;
    }
}
