// Part of the engine stand-in (see Engine.cs): the CMB files it writes and reads, header records
// as Telnedex.IO/CMB/CMB.cs reads them. The body holds no toolpath records.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using Telnedex.IO.CMB;

namespace Telnedex.Insight.Interop
{
    public class CmbFile
    {
        public int Version = 9;
        public int Increment = 1;
        public double SliceHeight, PartVolume, SupportVolume;
        public string PartMaterial = "", SupportMaterial = "", PartTip = "", SupportTip = "";
        public double MinX, MinY, MinZ, MaxX, MaxY, MaxZ;
        public int NumLayers;
        public string Comment = "", BuildVersion = "", MachineType = "", BuildMode = "";
        public List<string> PackList = new List<string>();
        public double TimeEstimate;
        public byte[] Thumbnail = new byte[0];

        public static CmbFile Read(string path)
        {
            var h = new CmbHeaderInfo(path);
            return new CmbFile
            {
                Version = h.Version, Increment = h.Increment, SliceHeight = h.SliceHeight,
                PartVolume = h.PartVolume, SupportVolume = h.SupportVolume,
                PartMaterial = h.PartMaterial, SupportMaterial = h.SupportMaterial,
                MinX = h.MinX, MinY = h.MinY, MinZ = h.MinZ, MaxX = h.MaxX, MaxY = h.MaxY, MaxZ = h.MaxZ,
                NumLayers = h.NumLayers, Comment = h.Comment, PackList = h.PackList,
                BuildVersion = h.BuildVersion, MachineType = h.MachineType, PartTip = h.PartTip,
                SupportTip = h.SupportTip, TimeEstimate = h.TimeEstimate.TotalSeconds,
                BuildMode = h.BuildMode ?? "", Thumbnail = h.Thumbnail ?? new byte[0],
            };
        }

        /// <summary>
        /// Writes the file, gzipped when the name ends in .gz.
        /// </summary>
        public void Write(string path)
        {
            var body = new MemoryStream();
            var w = new BinaryWriter(body);
            w.Write(new byte[] { 0, 0, 0, 0, 14, (byte)Version, (byte)Increment, 1 });
            foreach (double v in new[] { SliceHeight, PartVolume, SupportVolume }) w.Write((float)v);
            Str(w, PartMaterial);
            Str(w, SupportMaterial);
            foreach (double v in new[] { MinX, MinY, MinZ, MaxX, MaxY, MaxZ }) w.Write((float)v);
            for (int i = 0; i < 12; i++) w.Write(0f);
            w.Write(NumLayers);
            long layerOffsetAt = body.Position;
            w.Write(0);
            Str(w, Comment);
            w.Write(PackList.Count);
            foreach (string p in PackList) Str(w, p);
            Str(w, BuildVersion);
            Str(w, MachineType);
            Str(w, PartTip);
            Str(w, SupportTip);
            w.Write((int)Math.Round(TimeEstimate));
            if (Version >= 9) Str(w, BuildMode);
            int layerOffset = (int)body.Position;
            for (int i = 0; i < NumLayers; i++) w.Write(layerOffset);
            int crcs = (Version == 8 && Increment > 6) || Version > 8 ? 6 : 4;
            for (int i = 0; i < crcs; i++) w.Write((short)0);
            w.Write(Thumbnail.Length);
            w.Write(Thumbnail);
            body.Position = layerOffsetAt;
            w.Write(layerOffset);
            w.Flush();

            using (Stream file = File.Create(path))
            using (Stream target = path.EndsWith(".gz", StringComparison.OrdinalIgnoreCase)
                ? new GZipStream(file, CompressionMode.Compress) : file)
            {
                body.WriteTo(target);
            }
        }

        private static void Str(BinaryWriter w, string s)
        {
            byte[] b = Encoding.UTF8.GetBytes(s ?? "");
            w.Write(b.Length);
            w.Write(b);
        }
    }
}
