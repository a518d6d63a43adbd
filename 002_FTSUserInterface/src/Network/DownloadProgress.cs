using System;

namespace FTSUserInterface.Network
{
    /// <summary>
    /// Container for information about the progress of a download
    /// </summary>
    public struct DownloadProgress
    {
        /// <summary>
        /// Create a new DownloadProgress structure
        /// </summary>
        /// <param name="totalFileSize">Total file size</param>
        /// <param name="bytesDownloaded">The current amount downloaded</param>
        /// <param name="millisecondsSpent">Number of milliseconds spent downloading</param>
        public DownloadProgress(long totalFileSize, long bytesDownloaded, long millisecondsSpent)
            : this()
        {
            TotalFileSize_Bytes = totalFileSize;
            BytesDownloaded = bytesDownloaded;
            TimeSpendDownloading = millisecondsSpent;
        }

        /// <summary>
        /// Total file size
        /// </summary>
        public long TotalFileSize_Bytes { get; private set; }

        /// <summary>
        /// The current amount downloaded
        /// </summary>
        public long BytesDownloaded { get; private set; }

        /// <summary>
        /// Number of milliseconds spent downloading
        /// </summary>
        public long TimeSpendDownloading { get; private set; }


        /// <summary>
        /// Actual text about the download progress. E.x; "5MB of 10MB downloaded" or "2240B downloaded"
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // A total of zero or less means the size is unknown, so only the downloaded amount is
            // reported.
            if (TotalFileSize_Bytes <= 0)
            {
                if (BytesDownloaded > (1 << 20))
                {
                    // Shifting by 20 divides by 1,048,576 and truncates. Example: 5,500,000 bytes
                    // gives "5 MB". The values are integers, so decimals in the format always show
                    // zeros.
                    return $"{BytesDownloaded >> 20:F0} MB downloaded";
                }
                else if (BytesDownloaded > (1 << 10))
                {
                    return $"{BytesDownloaded >> 10:F1} kB downloaded";
                }
                else
                {
                    return $"{BytesDownloaded:F2} bytes downloaded";
                }
            }
            else
            {
                // The unit follows the total, so both numbers use the same unit. Example: 3,000 of
                // 10,000 bytes gives "2.0 kB of 9.0 kB".
                if (TotalFileSize_Bytes > (1 << 20))
                {
                    return $"{BytesDownloaded >> 20:F0} MB of {TotalFileSize_Bytes >> 20:F0} MB downloaded";
                }
                else if (TotalFileSize_Bytes > (1 << 10))
                {
                    return $"{BytesDownloaded >> 10:F1} kB of {TotalFileSize_Bytes >> 10:F1} kB downloaded";
                }
                else
                {
                    return $"{BytesDownloaded:F2} bytes of {TotalFileSize_Bytes:F2} bytes downloaded";
                }
            }
        }

        /// <summary>
        /// Percent complete, number 0 to 100
        /// </summary>
        /// <returns></returns>
        public double PercentProgress()
        {
            // Example: 512 of 2048 bytes gives 25. An unknown total (zero or less) gives 0.
            if (TotalFileSize_Bytes <= 0)
            {
                return 0d;
            }
            return 100d * BytesDownloaded / TotalFileSize_Bytes;
        }

        /// <summary>
        /// Overall download speed measured in kilobyte/second.
        /// </summary>
        /// <returns>Float containing download speed in kB/s</returns>
        public double AverageDownloadSpeed()
        {
            // The bytes are truncated to whole kB, the time is kept to the millisecond. Example:
            // 1,048,576 bytes in 2,500 ms gives 1024 / 2.5 = 409.6 kB/s.
            var seconds = TimeSpendDownloading / 1000d;
            return (BytesDownloaded / 1024L) / (double)seconds;
        }

        /// <summary>
        /// Hash code 
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Built only from the fields Equals compares, so equal values give equal hashes.
            return (int)(TotalFileSize_Bytes * BytesDownloaded);
        }

        /// <summary>
        /// Value equals comparison between this structure and the provided object
        /// </summary>
        /// <param name="obj">Object to compare against</param>
        /// <returns>True iff (1) the provided object is a DownloadProgress and (2) its fields have the same values as this instance</returns>
        public override bool Equals(object obj)
        {
            if (!(obj is DownloadProgress))
            {
                return false;
            }
            return Equals((DownloadProgress)obj);
        }

        /// <summary>
        /// Value equals comparison between this structure and the provided download progress instance
        /// </summary>
        /// <param name="other">Object to compare against</param>
        /// <returns>True iff the other has the same values as this instance</returns>
        public bool Equals(DownloadProgress other)
        {
            // Time spent is not compared. Two samples with the same sizes are equal whatever the
            // elapsed time.
            if (TotalFileSize_Bytes != other.TotalFileSize_Bytes)
            {
                return false;
            }
            return (BytesDownloaded == other.BytesDownloaded);
        }

        /// <summary>
        /// Equals comparison operator
        /// </summary>
        /// <param name="point1">First download progress to compare</param>
        /// <param name="point2">Second download progress to compare</param>
        /// <returns>True iff the properties are equal</returns>
        public static bool operator ==(DownloadProgress point1, DownloadProgress point2)
        {
            return point1.Equals(point2);
        }

        /// <summary>
        /// Not-equals comparison operator
        /// </summary>
        /// <param name="point1">First download progress to compare</param>
        /// <param name="point2">Second download progress to compare</param>
        /// <returns>True iff the properties are not equal</returns>
        public static bool operator !=(DownloadProgress point1, DownloadProgress point2)
        {
            return !point1.Equals(point2);
        }
    }
}
