using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.IO.Compression;

namespace Telnedex.IO.CMB
{
    /// <summary>
    /// Telnedex.IO.CMB
    /// API for CMB files. This class allows you to retrive information
    /// out of a .cmb build file using the FDM.
    /// </summary>
    public class CmbHeaderInfo
    {
        private enum cmbRecordType
        {
            cmbUnknown = 0,
            cmbStartType = 1,
            cmbEndType = 3,
            cmbNewLayerMinType = 5,
            cmbNewLayerMaxType = 6,
            cmbEndLayerType = 7,
            cmbMoveToType = 11,
            cmbModeType = 13,
            cmbVersionType = 14,
            cmbPauseType = 15,
            cmbTypeDataType = 16,
            cmbContNumType = 17,
            cmbContPointType = 18,
            cmbLayerEstType = 19,
            cmbThumbnailType = 20,
            cmbLastRecordType = cmbThumbnailType
        }

        static int _latestVersion = 9;
        static int _latestIncrement = 1;

        private cmbVersion _ver;
        private cmbStart _start;
        private cmbThumbnail _thumb;
        private string _cmbname;

        /// <summary>
        /// Constructor which creates a CMB object from a file on disk.
        /// This handles both zipped and non-zipped CMBs.
        /// </summary>
        /// <param name="cmbFileName">name of CMB to be opened and read</param>
        public CmbHeaderInfo(string cmbFileName)
        {
            // Assumed compressed until the first decompressing read throws; the flag then also
            // picks how RetrieveThumbnail reaches the thumbnail.
            bool bZipped = true;

            //store the name of the file, it may be handy later
            _cmbname = cmbFileName;

            // Ensure the file exists.
            if (!File.Exists(cmbFileName))
            {
                throw new CMBNotFoundException("Error: CMB file not found: " + cmbFileName);
            }

            _ver = new cmbVersion();

            // Open the CMB file for reading.
            using (FileStream fs = new FileStream(cmbFileName, FileMode.Open, FileAccess.Read))
            {
                // The file is opened once as GZip and, if that fails, read raw through the same
                // FileStream. Both streams are disposed together when the block ends.
                using (GZipStream gzipStream = new GZipStream(fs, CompressionMode.Decompress))
                {
                    // GZipStream refuses a file without a GZip header: InvalidDataException on
                    // .NET, IOException on Mono.
                    Stream strToRead = gzipStream;
                    int nRead = 0;
                    byte[] b = new byte[2];
                    try
                    {
                        // These first two bytes are skipped unchecked, so a zipped file is
                        // recognised only by GZipStream accepting it, not by comparing the bytes.
                        nRead = strToRead.Read(b, 0, 2);
                    }
                    catch (Exception e) when (e is InvalidDataException || e is IOException)
                    {
                        //this exception may occur when the file is not compressed but valid
                        // so, lets shut this exception down and see if we're valid
                        bZipped = false;

                        //reset the stream
                        strToRead = fs;
                        // GZipStream may already have advanced fs while probing, so the raw read
                        // must restart at byte 0.
                        strToRead.Seek(0,SeekOrigin.Begin);
                        nRead = strToRead.Read(b, 0, 2);
                    }

                    if (nRead != 2)
                    {
                        throw new CMBReadException("Error: CMB byte read error: " + cmbFileName);
                    }

                    // Read the version type.
                    nRead = strToRead.Read(b, 0, 2);
                    if (nRead != 2)
                    {
                        throw new CMBReadException("Error: CMB byte read error: " + cmbFileName);
                    }

                    cmbRecordType recType = readCmdType(strToRead);
                    if (recType != cmbRecordType.cmbVersionType)
                    {
                        throw new CMBReadException("Error: CMB version read error: " + cmbFileName);
                    }

                    // Read the cmb version.
                    _ver.Read(strToRead);

                    // Read in all the header information.
                    _start = new cmbStart(_ver);

                    recType = readCmdType(strToRead);
                    if (recType != cmbRecordType.cmbStartType)
                    {
                        throw new CMBReadException("Error: CMB start read error: " + cmbFileName);
                    }
                    _start.Read(strToRead);
                }
            }

            // The thumbnail is read after the header streams are closed, by reopening the file. It
            // needs _start.LayerOffset and NumLayers, so it must come after _start.Read.
            RetrieveThumbnail(cmbFileName, bZipped);
        }

        /// <summary>
        /// Constructor which uses a stream containing CMB's bytes.
        /// </summary>
        /// <param name="strReader">CMB stream</param>
        public CmbHeaderInfo(Stream strReader)
        {
            // Without a file name, ToString prints an empty name.
            _cmbname = "";
            _ver = new cmbVersion();

            //Read in the gzip 2 bytes
            int nRead = 0;
            byte[] b = new byte[2];
            // Same layout as the file constructor: two bytes skipped, two more skipped, then the
            // version and start records. The stream must already be uncompressed, because no GZip
            // detection is done here.
            nRead = strReader.Read(b, 0, 2);
            if (nRead != 2)
            {
                throw new CMBReadException("Error: CMB byte read error: ");
            }

            // Read the version type.
            nRead = strReader.Read(b, 0, 2);
            if (nRead != 2)
            {
                throw new CMBReadException("Error: CMB byte read error: ");
            }

            cmbRecordType recType = readCmdType(strReader);
            if (recType != cmbRecordType.cmbVersionType)
            {
                throw new CMBReadException("Error: CMB version read error: ");
            }

            // Read the cmb version.
            _ver.Read(strReader);

            // Read in all the header information.
            _start = new cmbStart(_ver);

            recType = readCmdType(strReader);
            if (recType != cmbRecordType.cmbStartType)
            {
                throw new CMBReadException("Error: CMB start read error: ");
            }
            _start.Read(strReader);

            //Get the thumbnail bytes
            RetrieveThumbnail(strReader);
        }

        //Properties

        /// <summary>
        /// The CMB's version
        /// </summary>
        public Int32 Version
        {
            get { return _ver.Version; }
        }

        /// <summary>
        /// The CMB's increment
        /// </summary>
        public Int32 Increment
        {
            get { return _ver.Increment; }
        }

        /// <summary>
        /// The build's slice height in millimeters
        /// </summary>
        public double SliceHeight
        {
            get { return _start.SliceHeight; }
        }

        /// <summary>
        /// The amount of part material used in the build
        /// </summary>
        public double PartVolume
        {
            get { return _start.PartVolume; }
        }

        /// <summary>
        /// The amount of support material used in the build
        /// </summary>
        public double SupportVolume
        {
            get { return _start.SupportVolume; }
        }

        /// <summary>
        /// The build's part material
        /// </summary>
        public string PartMaterial
        {
            get { return _start.PartMaterial; }
        }

        /// <summary>
        /// The build's support material
        /// </summary>
        public string SupportMaterial
        {
            get { return _start.SupportMaterial; }
        }

        /// <summary>
        /// Minimum extents for building envelope's X axis in millimeters
        /// </summary>
        public double MinX
        {
            get { return _start.MinX; }
        }

        /// <summary>
        /// Minimum extents for building envelope's Y axis in millimeters
        /// </summary>
        public double MinY
        {
            get { return _start.MinY; }
        }

        /// <summary>
        /// Minimum extents for building envelope's Z axis in millimeters
        /// </summary>
        public double MinZ
        {
            get { return _start.MinZ; }
        }

        /// <summary>
        /// Maximum extents for building envelope's X axis in millimeters
        /// </summary>
        public double MaxX
        {
            get { return _start.MaxX; }
        }

        /// <summary>
        /// Maximum extents for building envelope's Y axis in millimeters
        /// </summary>
        public double MaxY
        {
            get { return _start.MaxY; }
        }

        /// <summary>
        /// Maximum extents for building envelope's Z axis in millimeters
        /// </summary>
        public double MaxZ
        {
            get { return _start.MaxZ; }
        }

        /// <summary>
        /// Minimum cross sectional area for a layer's part material
        /// </summary>
        public double PartAreaMin
        {
            get { return _start.PartAreaMin; }
        }

        /// <summary>
        /// Maximum cross sectional area for a layer's part material
        /// </summary>
        public double PartAreaMax
        {
            get { return _start.PartAreaMax; }
        }

       
        /// <summary>
        /// Minimum cross sectional area for a layer's support material
        /// </summary>
        public double SupportAreaMin
        {
            get { return _start.SupportAreaMin; }
        }

        /// <summary>
        /// Maximum cross sectional area for a layer's support material
        /// </summary>
        public double SupportAreaMax
        {
            get { return _start.SupportAreaMax; }
        }

        /// <summary>
        /// Minimum width for a layer's part material
        /// </summary>
        public double PartWidthMin
        {
            get { return _start.PartWidthMin; }
        }

        /// <summary>
        /// Maximum width for a layer's part material
        /// </summary>
        public double PartWidthMax
        {
            get { return _start.PartWidthMax; }
        }

        /// <summary>
        /// Minimum width for a layer's support material
        /// </summary>
        public double SupportWidthMin
        {
            get { return _start.SupportWidthMin; }
        }

        /// <summary>
        /// Maximum width for a layer's support material
        /// </summary>
        public double SupportWidthMax
        {
            get { return _start.SupportWidthMax; }
        }

        /// <summary>
        /// Minimum aspect ratio for a layer's part material
        /// </summary>
        public double PartAspectMin
        {
            get { return _start.PartAspectMin; }
        }

        /// <summary>
        /// Maximum aspect ratio for a layer's part material
        /// </summary>
        public double PartAspectMax
        {
            get { return _start.PartAspectMax; }
        }

        /// <summary>
        /// Minimum aspect ratio for a layer's support material
        /// </summary>
        public double SupportAspectMin
        {
            get { return _start.SupportAspectMin; }
        }

        /// <summary>
        /// Maximum aspect ratio for a layer's support material
        /// </summary>
        public double SupportAspectMax
        {
            get { return _start.SupportAspectMax; }
        }

        /// <summary>
        /// The build's number of slices
        /// </summary>
        public Int32 NumLayers
        {
            get { return _start.NumLayers; }
        }

        /// <summary>
        /// User comment associated with a build
        /// </summary>
        public string Comment
        {
            get { return _start.Comment; }
        }

        /// <summary>
        /// The list of pack/cartridge string positions for the build
        /// </summary>
        public List<string> PackList
        {
            get { return _start.PackList; }
        }

        /// <summary>
        /// The build's Insight version
        /// </summary>
        public string BuildVersion
        {
            get { return _start.BuildVersion; }
        }

        /// <summary>
        /// Machine type used for a build
        /// </summary>
        public string MachineType
        {
            get { return _start.MachineType; }
        }

        /// <summary>
        /// Part Tip's serial number
        /// </summary>
        public string PartTip
        {
            get { return _start.PartTip; }
        }

        /// <summary>
        /// Support Tip's serial number
        /// </summary>
        public string SupportTip
        {
            get { return _start.SupportTip; }
        }

        /// <summary>
        /// Estimate of the build time as a time span.  It the value is 0 hours,
        /// 0 minutes, 0 seconds, then no estimate was calculated.
        /// </summary>
        public TimeSpan TimeEstimate
        {
            get { return _start.TimeEstimate; }
        }

        /// <summary>
        /// String denoting the build mode: Fast Draft, Concept, Production, or Custom
        /// </summary>
        public string BuildMode
        {
            get { return _start.BuildMode; }
        }

        /// <summary>
        /// The bytes of the thumbnail logo image.
        /// </summary>
        public Byte[] Thumbnail
        {
            // Null when the thumbnail read failed, because that failure is only traced.
            get { return _thumb.Thumbnail; }
        }

        /// <summary>
        /// Provide a simple ToString method to output the header information
        /// for the CMB file.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder output = new StringBuilder();

            output.AppendFormat("--------------------------------------------------------------------------\n");
            output.AppendFormat("         Information for : {0}\n", _cmbname);
            output.AppendFormat("--------------------------------------------------------------------------\n");
            output.AppendFormat("{0,-24} : {1}.{2}\n", "CMB version", _ver.Version, _ver.Increment);
            output.AppendFormat("{0,-24} : {1}\n", "Build version", BuildVersion);
            output.AppendFormat("{0,-24} : {1}, {2}-{3}, {4}-{5}\n", "Configuration", MachineType, PartMaterial, PartTip, SupportMaterial, SupportTip);
            output.AppendFormat("{0,-24} : {1}\n", "Comment", Comment);
            output.AppendFormat("{0,-24} : {1}\n", "Build time estimate", TimeSpanString(TimeEstimate));
            output.AppendFormat("{0,-24} : {1}\n", "Build seconds", TimeEstimate.TotalSeconds);
            output.AppendFormat("{0,-24} : {1:F4}\n", "Slice height", SliceHeight);
            output.AppendFormat("{0,-24} : {1}\n", "System mode", BuildMode);
            output.AppendFormat("{0,-24} : {1:F4}\n", "Part material volume", PartVolume);
            output.AppendFormat("{0,-24} : {1:F4}\n", "Support material volume", SupportVolume);
            // PackList is never null, because cmbStart creates it in its constructor; it is empty
            // for files without pack entries.
            output.AppendFormat("{0,-24} : {1}\n", "Pack entries", PackList.Count);
            for (int i = 0; i < PackList.Count; ++i)
            {
                output.AppendFormat("{0,-24} : {1}\n", string.Format("Pack entry({0})", i), PackList[i]);
            }
            output.AppendFormat("{0,-24} : {1}\n", "Number of layers", NumLayers);
            output.Append("Building envelope\n");
            output.AppendFormat("        {0,-16} : {1:F4} to {2:F4}\n", "X range", MinX, MaxX);
            output.AppendFormat("        {0,-16} : {1:F4} to {2:F4}\n", "Y range", MinY, MaxY);
            output.AppendFormat("        {0,-16} : {1:F4} to {2:F4}\n", "Z range", MinZ, MaxZ);
            output.AppendFormat("{0,-24} : {1:F6} to {2:F6}\n", "Part width range", PartWidthMin, PartWidthMax);
            output.AppendFormat("{0,-24} : {1:F6} to {2:F6}\n", "Part area range", PartAreaMin, PartAreaMax);
            output.AppendFormat("{0,-24} : {1:F6} to {2:F6}\n", "Part aspect range", PartAspectMin, PartAspectMax);
            output.AppendFormat("{0,-24} : {1:F6} to {2:F6}\n", "Support width range", SupportWidthMin, SupportWidthMax);
            output.AppendFormat("{0,-24} : {1:F6} to {2:F6}\n", "Support area range", SupportAreaMin, SupportAreaMax);
            output.AppendFormat("{0,-24} : {1:F6} to {2:F6}\n", "Support aspect range", SupportAspectMin, SupportAspectMax);

            return output.ToString();
        }

        /// <summary>
        /// Indicate this assembly's version.
        /// </summary>
        /// <returns></returns>
        public static string CompatibleVersion()
        {
            // Only reports the newest format this reader names. Reading does not reject newer
            // versions, only older ones (see cmbStart.Read).
            return string.Format("{0}.{1}", _latestVersion, _latestIncrement);
        }
        #region Private methods
        /// <summary>
        /// One byte cast straight to the enum. Bytes with no named member pass through as unnamed
        /// values and are then rejected by the caller's type check.
        /// </summary>
        private cmbRecordType readCmdType(Stream strReader)
        {
            byte[] b = new byte[1];
            int nRead = strReader.Read(b, 0, 1);
            if (nRead != 1)
            {
                throw new CMBReadException("Error: readCmbType failure.");
            }
            return (cmbRecordType)b[0];
        }

        /// <summary>
        /// Hours:minutes with minutes unpadded and seconds dropped, e.g. 3725 s gives "1:2".
        /// </summary>
        private string TimeSpanString(TimeSpan ts)
        {
            StringBuilder time = new StringBuilder();
            time.Append((int)ts.TotalHours);
            time.Append(":");
            time.Append((int)(ts.TotalMinutes % 60));
            return time.ToString();
        }

        /// <summary>
        /// File layout after the header: NumLayers Int32 layer offsets, then the CRC block, then
        /// the thumbnail. The offsets and CRCs are read only to move past them.
        /// </summary>
        private void RetrieveThumbnail(string cmbFileName, bool bZipped)
        {
            try
            {
                Trace.WriteLine("* => CmbHeaderInfo.RetrieveThumbnail ");
                Stream strToRead = null;
                // Open the CMB file for reading.
                using (FileStream fs = new FileStream(cmbFileName, FileMode.Open, FileAccess.Read))
                {
                    using (GZipStream gzipStream = new GZipStream(fs, CompressionMode.Decompress))
                    {
                        if (bZipped)
                        {
                            strToRead = gzipStream;
                            // GZipStream cannot seek, so it reads up to LayerOffset. This works
                            // only because the stream is freshly opened at logical offset 0.
                            GZipSeek(gzipStream, _start.LayerOffset);
                        }
                        else
                        {
                            strToRead = fs;
                            strToRead.Seek(_start.LayerOffset, SeekOrigin.Begin);
                        }

                        cmbLayerOffsets lo = new cmbLayerOffsets(_start.NumLayers);
                        lo.Read(strToRead);

                        cmbCRCSection crc = new cmbCRCSection(_ver);
                        crc.Read(strToRead);

                        // A missing or corrupt thumbnail is only traced, so a build file without
                        // one still loads. Errors in the offsets or CRC block are still thrown.
                        try
                        {
                            _thumb = new cmbThumbnail();
                            _thumb.Read(strToRead);
                        }
                        catch (Exception e)
                        {
                            Trace.WriteLine("EXCEPTION: Suppressed error when reading thumbnail. " + e.Message);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("EXCEPTION: CmbHeaderInfo.RetrieveThumbnail (filename)" + e.Message);
                // "throw e" resets the exception's stack trace to this method.
                throw e;
            }
        }

        /// <summary>
        /// Seeks from the stream's beginning, so the header must have been read starting at
        /// position 0 of this stream.
        /// </summary>
        private void RetrieveThumbnail(Stream strReader)
        {
            try
            {
                strReader.Seek(_start.LayerOffset, SeekOrigin.Begin);

                cmbLayerOffsets lo = new cmbLayerOffsets(_start.NumLayers);
                lo.Read(strReader);

                cmbCRCSection crc = new cmbCRCSection(_ver);
                crc.Read(strReader);

                try
                {
                    _thumb = new cmbThumbnail();
                    _thumb.Read(strReader);
                }
                catch (Exception e)
                {
                    Trace.WriteLine("EXCEPTION: Suppressed error when reading thumbnail. " + e.Message);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("EXCEPTION: CmbHeaderInfo.RetrieveThumbnail (stream)" + e.Message);
                throw e;
            }
        }

        /// <summary>
        /// Gzip stream doesn't support seeking, so emulate support by read data.
        /// </summary>
        /// <param name="gstream">Gzip data stream</param>
        /// <param name="seekOffset">Requested seek position</param>
        private void GZipSeek(GZipStream gstream, int seekOffset)
        {
            // Read buffer in chunks till we reach the requested seek position.
            byte[] tempBuffer = new byte[4096];
            int bytesSeeked = 0;
            // Reads in 4096-byte pieces, shortening the last one. For example, offset 10000 reads
            // 4096, 4096, then 1808. A negative or zero offset reads nothing.
            while (bytesSeeked < seekOffset)
            {
                int blockSize = 4096;
                if ((bytesSeeked + blockSize) > seekOffset)
                {
                    blockSize = seekOffset - bytesSeeked;
                }
                int zipRead = gstream.Read(tempBuffer, 0, blockSize);
                // Stream.Read may return fewer bytes than asked for, so only a read of nothing
                // means the data ended early.
                if (zipRead <= 0)
                {
                    throw new CMBReadException("Error: GZip seek failure.");
                }
                bytesSeeked += zipRead;
            }
        }

        #endregion
    }

    #region CMB file internals
    /// <summary>
    /// cmbRecord
    /// Base class for a CMB record and its basic byte reading methods.
    /// </summary>
    public abstract class cmbRecord
    {
        /// <summary>
        /// Upper bound on a string record's byte length, so a corrupt length cannot force a huge
        /// allocation.
        /// </summary>
        static int _MaxStringLength = 5000;

        public cmbRecord() { }
        public abstract void Read(Stream rstream);

        /// <summary>
        /// Reads count bytes into b, calling Read again while a decompressing stream hands over
        /// fewer bytes than asked for. Returns the number read, less than count only at the end.
        /// </summary>
        private static int ReadFully(Stream rstream, byte[] b, int count)
        {
            int nRead = 0, n;
            while (nRead < count && (n = rstream.Read(b, nRead, count - nRead)) > 0)
                nRead += n;
            return nRead;
        }

        /// <summary>
        /// ReadByte
        /// Read a byte from the file
        /// </summary>
        /// <returns>byte</returns>
        protected byte ReadByte(Stream rstream)
        {
            byte[] b = new byte[1];
            int nRead = rstream.Read(b, 0, 1);
            if (nRead != 1)
            {
                throw new CMBReadException("Error: read CMB byte failure.");
            }
            return b[0];
        }

        /// <summary>
        /// ReadBytes
        /// read in the given number of bytes
        /// </summary>
        /// <param name="numbytes">number of bytes to read</param>
        /// <returns>byte array contianing bytes</returns>
        protected byte[] ReadBytes(Stream rstream, int numbytes)
        {
            if (numbytes < 0)
            {
                throw new CMBReadException("Error: read CMB byte[] failure.");
            }

            // Read in chunks so the buffer only grows with data actually present in the stream.
            using (MemoryStream collected = new MemoryStream())
            {
                // The buffer grows only with bytes actually delivered, so a corrupt size cannot
                // preallocate gigabytes; it fails at end of stream instead. A size of 0 returns an
                // empty array.
                byte[] chunk = new byte[Math.Min(numbytes, 4096)];
                int remaining = numbytes;
                while (remaining > 0)
                {
                    int nRead = rstream.Read(chunk, 0, Math.Min(remaining, chunk.Length));
                    if (nRead <= 0)
                    {
                        throw new CMBReadException("Error: read CMB byte[] failure.");
                    }
                    collected.Write(chunk, 0, nRead);
                    remaining -= nRead;
                }

                return collected.ToArray();
            }
        }

        /// <summary>
        /// ReadSingle
        /// Read in a single (float)
        /// </summary>
        /// <returns>floating point value read in</returns>
        protected float ReadSingle(Stream rstream)
        {
            byte[] b = new byte[4];
            int nRead = ReadFully(rstream, b, 4);
            if (nRead != 4)
            {
                throw new CMBReadException("Error: read CMB single failure.");
            }

            // BitConverter uses the machine's byte order, so values are decoded as little-endian
            // on the usual x86/x64 hosts. This applies to all the numeric readers here.
            return BitConverter.ToSingle(b, 0);
        }

        /// <summary>
        /// ReadInt32
        /// Read in an Int32
        /// </summary>
        /// <returns>Int32 read in</returns>
        protected Int32 ReadInt32(Stream rstream)
        {
            byte[] b = new byte[4];
            int nRead = ReadFully(rstream, b, 4);
            if (nRead != 4)
            {
                throw new CMBReadException("Error: read CMB Int32 failure.");
            }

            return BitConverter.ToInt32(b, 0);
        }

        /// <summary>
        /// ReadInt16
        /// Read in an Int16
        /// </summary>
        /// <returns>Int16 read in</returns>
        protected Int16 ReadInt16(Stream rstream)
        {
            byte[] b = new byte[2];
            int nRead = ReadFully(rstream, b, 2);
            if (nRead != 2)
            {
                throw new CMBReadException("Error: read CMB Int16 failure.");
            }
            return BitConverter.ToInt16(b, 0);
        }

        /// <summary>
        /// ReadString
        /// Read in a standard .NET format string.  A string record consists of the separately
        /// written string length first followed by the string bytes.
        /// </summary>
        protected string ReadString(Stream rstream)
        {
            Int32 nStrLen = ReadInt32(rstream);
            if (nStrLen < 0 || nStrLen > _MaxStringLength)
            {
                throw new CMBReadException("Error: read CMB string failure.");
            }

            byte[] b = new byte[nStrLen];
            int nRead = ReadFully(rstream, b, nStrLen);
            if (nRead != nStrLen)
            {
                throw new CMBReadException("Error: read CMB string failure.");
            }

            return Encoding.UTF8.GetString(b, 0, nStrLen);
        }
    }

    /// <summary>
    /// cmbVersion
    /// CMB's version number
    /// </summary>
    public class cmbVersion : cmbRecord
    {
        public Int32 Version;
        public Int32 Increment;

        public cmbVersion() : base() { }

        public override void Read(Stream rstream)
        {
            // Each part is a single byte, so the range is 0 to 255.
            Version = ReadByte(rstream);
            Increment = ReadByte(rstream);
        }
    }

    /// <summary>
    /// cmbStart
    /// CMB's header properties.
    /// </summary>
    public class cmbStart : cmbRecord
    {
        cmbVersion _ver; //the CMB's version information

        public Double SliceHeight;
        public Double PartVolume;
        public Double SupportVolume;
        public string PartMaterial;
        public string SupportMaterial;
        public Double MinX;
        public Double MinY;
        public Double MinZ;
        public Double MaxX;
        public Double MaxY;
        public Double MaxZ;

        public Double PartAreaMin;
        public Double PartAreaMax;
        public Double SupportAreaMin;
        public Double SupportAreaMax;
        public Double PartWidthMin;
        public Double PartWidthMax;
        public Double SupportWidthMin;
        public Double SupportWidthMax;
        public Double PartAspectMin;
        public Double PartAspectMax;
        public Double SupportAspectMin;
        public Double SupportAspectMax;

        public Int32 NumLayers;
        public Int32 LayerOffset;
        public string Comment;
        public List<string> PackList;
        public string BuildVersion;
        public string MachineType;
        public string PartTip;
        public string SupportTip;
        public TimeSpan TimeEstimate;
        public string BuildMode;

        public cmbStart(cmbVersion ver) : base()
        {
            _ver = ver;
            PackList = new List<string>();
        }

        /// <summary>
        /// Read
        /// Read in the version 8 header tags. If the version is lower than 8.5, throw CMBInvalidVersionException.
        /// </summary>
        public override void Read(Stream rstream)
        {
            Trace.WriteLine(string.Format("cmbStart.Read, Version={0}, Increment={1}",_ver.Version,_ver.Increment));
            //CMBs are only supported after version 8. Make sure the version is great enough.
            if (_ver.Version < 8 || 
                (_ver.Version == 8 && _ver.Increment < 5))
            {
                throw new CMBInvalidVersionException("Error: Invalid CMB version.");
            }

            SliceHeight = ReadSingle(rstream);
            PartVolume = ReadSingle(rstream);
            SupportVolume = ReadSingle(rstream);
            PartMaterial = ReadString(rstream);
            SupportMaterial = ReadString(rstream);
            MinX = ReadSingle(rstream);
            MinY = ReadSingle(rstream);
            MinZ = ReadSingle(rstream);
            MaxX = ReadSingle(rstream);
            MaxY = ReadSingle(rstream);
            MaxZ = ReadSingle(rstream);

            PartAreaMin = ReadSingle(rstream);
            PartAreaMax = ReadSingle(rstream);
            SupportAreaMin = ReadSingle(rstream);
            SupportAreaMax = ReadSingle(rstream);
            PartWidthMin = ReadSingle(rstream);
            PartWidthMax = ReadSingle(rstream);
            SupportWidthMin = ReadSingle(rstream);
            SupportWidthMax = ReadSingle(rstream);
            PartAspectMin = ReadSingle(rstream);
            PartAspectMax = ReadSingle(rstream);
            SupportAspectMin = ReadSingle(rstream);
            SupportAspectMax = ReadSingle(rstream);

            NumLayers = ReadInt32(rstream);
            LayerOffset = ReadInt32(rstream);
            Comment = ReadString(rstream);

            // Always true after the version check above, so the pack list is read for every
            // accepted file.
            if (_ver.Version >= 8)
            {
                // Read the number of pack string positions.
                Int32 nPackEntries = ReadInt32(rstream);
                // Read the pack string positions.
                for (int i = 0; i < nPackEntries; ++i)
                {
                    PackList.Add(ReadString(rstream));
                }
            }

            BuildVersion = ReadString(rstream);
            MachineType = ReadString(rstream);
            PartTip = ReadString(rstream);
            SupportTip = ReadString(rstream);

            Int32 nTimeEstimate = ReadInt32(rstream);
            // The value is whole seconds; 0 means no estimate was calculated.
            TimeEstimate = TimeSpan.FromSeconds(nTimeEstimate);

            // Only version 9 and later carry the mode string; for earlier files BuildMode stays
            // null.
            if (_ver.Version >= 9)
            {
                BuildMode = ReadString(rstream);
            }
        }
    }

    /// <summary>
    /// cmbLayerOffsets
    /// An array of positions in the stream where a given layer offset starts.
    /// </summary>
    public class cmbLayerOffsets : cmbRecord
    {
        public List<Int32> LayerOffsets;

        private Int32 _numLayers;

        public cmbLayerOffsets(Int32 numLayers) : base()
        {
            // A negative count would come from a corrupt header. It is rejected here so the file
            // fails with a read error rather than skipping the loop.
            if (numLayers < 0)
            {
                throw new CMBReadException("Error: read CMB layer count failure.");
            }
            _numLayers = numLayers;
            LayerOffsets = new List<Int32>();
        }

        public override void Read(Stream rstream)
        {
            for (int i = 0; i < _numLayers; ++i)
            {
                Int32 offset = ReadInt32(rstream);
                LayerOffsets.Add(offset);
            }
        }
    }

    /// <summary>
    /// cmbCRCSection
    /// A set of Int16s that the CMB checker uses to indicate whether or not the
    /// file is OK to read.
    /// </summary>
    public class cmbCRCSection : cmbRecord
    {
        cmbVersion _ver;

        Int16 _crcVersion;
        Int16 _crcHeader;
        Int16 _crcFootprint;
        Int16 _crcBody;
        Int16 _crcLayerEst;
        Int16 _crcLayerOffset;

        public cmbCRCSection(cmbVersion ver) : base()
        {
            _ver = ver;
        }

        public override void Read(Stream rstream)
        {
            _crcVersion = ReadInt16(rstream);
            _crcHeader = ReadInt16(rstream);
            _crcFootprint = ReadInt16(rstream);
            _crcBody = ReadInt16(rstream);

            // The two extra CRC fields exist only after 8.6. Skipping them in the wrong versions
            // misaligns the thumbnail read that follows.
            if ((_ver.Version == 8 && _ver.Increment > 6) || _ver.Version > 8)
            {
                _crcLayerEst = ReadInt16(rstream);
                _crcLayerOffset = ReadInt16(rstream);
            }
        }
    }

    /// <summary>
    /// cmbThumbnail
    /// Get the thumbnail logo png
    /// </summary>
    public class cmbThumbnail : cmbRecord
    {
        public cmbThumbnail() : base() { }

        public override void Read(Stream rstream)
        {
            Int32 logoSize = ReadInt32(rstream);
            Thumbnail = ReadBytes(rstream, logoSize);
        }

        public Byte[] Thumbnail { get; set; }
    }
    #endregion



    #region Exception classes
    [Serializable]
    public class CMBNotFoundException : System.Exception
    {
        public CMBNotFoundException(string message) : base(message) { }
        public CMBNotFoundException(string message, System.Exception innerEx) : base(message, innerEx) { }
    }

    [Serializable]
    public class CMBReadException : System.Exception
    {
        public CMBReadException(string message) : base(message) { }
        public CMBReadException(string message, System.Exception innerEx) : base(message, innerEx) { }
    }

    [Serializable]
    public class CMBInvalidVersionException : System.Exception
    {
        public CMBInvalidVersionException(string message) : base(message) { }
        public CMBInvalidVersionException(string message, System.Exception innerEx) : base(message, innerEx) { }
    }

    #endregion
}
