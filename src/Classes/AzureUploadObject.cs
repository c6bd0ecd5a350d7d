/*
 * Uploads one local zip file to an Azure Blob Storage container as a block blob, in blocks of up
 * to 1 MiB. A caller sets zipPath, calls PrepareForUpload to open the file and the blob client,
 * calls UploadNextBlock until uploadFinished is true, and then calls FinishUpload to commit the
 * staged block list. Dispose closes the stream if one is held. These calls share the file stream,
 * the remaining byte count and the ordered list of block ids. GetFromAx holds only static lists
 * and counters.
 */
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Azure.Storage.Blobs.Specialized;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ElleVel.Classes
{
    public class AzureUploadObject : IDisposable
    {
        internal string connectionString = Environment.GetEnvironmentVariable("PRIVIVEL_STORAGE_CONNECTION") ?? "DefaultEndpointsProtocol=https;AccountName=<storage-account-name>;AccountKey=<storage-account-key>;EndpointSuffix=core.windows.net";
        private Stream stream;
        private BlockBlobClient blobClient;
        private long bytesRemaining = 0;
        private long totalBytes = 0;
        private int offset = 0;
        List<string> blockIds = new List<string>();
        /// <summary>
        /// 1024 &lt;&lt; 10 is 1,048,576 bytes, so a 2.5 MiB file is staged as blocks of 1 MiB, 1
        /// MiB and 0.5 MiB.
        /// </summary>
        int blockSize = 1024 << 10;
        public const string ContainerName = "rhinofiles";
        public List<PartManager> PartCollection { get; set; }
        public string zipPath { get; set; }
        public string date_name { get; set; }

        public bool cancelled { get; set; } = false;
        /// <summary>
        /// This is also true before PrepareForUpload, because bytesRemaining starts at 0.
        /// </summary>
        public bool uploadFinished
        {
            get
            {
                return bytesRemaining <= 0;
            }
        }

        public long PrepareForUpload()
        {
            BlobServiceClient blobServiceClient = new BlobServiceClient(connectionString);

            BlobContainerClient containerClient = blobServiceClient.GetBlobContainerClient(ContainerName);
            // The blob is named after the file name alone, so an upload of another file with the
            // same name writes to the same blob.
            blobClient = containerClient.GetBlockBlobClient(Path.GetFileName(zipPath));
            stream = File.OpenRead(zipPath);
            bytesRemaining = totalBytes = stream.Length;
            return bytesRemaining;
        }

        private int counter = 0;

        public long UploadNextBlock()
        {
            if (bytesRemaining > 0)
            {
                long toRead = Math.Min(bytesRemaining, blockSize);
                var buffer = new byte[toRead];
                var read = stream.Read(buffer, offset, (int)toRead);
                bytesRemaining -= (read);

                if (read > 0)
                {
                    // All block ids of a blob must be the same length, so the counter is padded to
                    // six digits (7 gives "000007") before UTF-8 and Base64 encoding.
                    var blockId = Convert.ToBase64String(Encoding.UTF8.GetBytes(counter.ToString("d6")));
                    blobClient.StageBlock(blockId, new MemoryStream(buffer));
                    blockIds.Add(blockId);
                    counter++;
                }
            }
            else
            {
                return totalBytes;
            }

            // Returns the bytes staged so far, which the caller can compare with the total
            // returned by PrepareForUpload.
            return totalBytes - bytesRemaining;
        }

        public void FinishUpload()
        {
            stream.Close();
            stream.Dispose();
            // Commits the blocks in the order they were staged.
            blobClient.CommitBlockList(blockIds);
        }

        public void Dispose()
        {
            if (stream != null)
            {
                stream.Close();
                stream.Dispose();
            }
        }
    }

    /// <summary>
    /// Every member is static, so these values are shared across the process, and each list is null
    /// until it is assigned.
    /// </summary>
    class GetFromAx
    {
        public static int PrintCast1;
        public static int PrintCast2;
        public static int PrintCast3;

        public static List<string> Alloys;
        public static List<string> AlloysCode;
        public static List<double> Specific_Gravity;
        public static List<string> RingDCode;
        public static List<double> RingMM;

        public static List<string> MainTypes;
        public static List<string> MainTypesCode;

        public static List<string> Positions;
    }
}
