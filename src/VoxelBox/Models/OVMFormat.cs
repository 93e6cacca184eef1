using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Media.Media3D;

namespace VoxelBox.Models {
    [Serializable]
    public class OVMFormat {
        #region constants
        /// <summary>
        /// Chunk IDs written before each chunk. The end ID 0 is written alone, with no length after
        /// it.
        /// </summary>
        private const byte _headerID = 1;
        private const byte _positionID = 2;
        private const byte _indicesID = 3;
        private const byte _normalID = 4;
        private const byte _colorID = 7;
        private const byte _endID = 0;
        #endregion

        #region FIELDS
        /// <summary>
        /// Version of the OVM file.
        /// Major releases do not have moderator support.
        /// Minor releases might introduce new chunks.
        /// </summary>
        public byte VersionMajor = 1;
        public byte VersionMinor = 1;

        /// <summary>
        /// Name of the mesh.
        /// </summary>
        public string HeaderMeshName = "mesh";

        /// <summary>
        /// Total byte length of this chunk.
        /// Includes 4 bytes per vertex, and 4 bytes per index.
        /// Multiply vertexCount and indexCount with 4, and add it to the 
        /// total size of HeaderMeshName, times 2, the sum is HeaderLength.
        /// The two skipped bytes are terminating null on respective strings.
        /// Do not include the bytes introducing HeaderLength.
        /// </summary>
        public uint HeaderLength;

        public uint HeaderVertexCount;
        public uint HeaderIndexCount;
        #endregion

        /// <summary>
        /// Total byte length of this chunk.
        /// Includes 4 bytes per vertex, and 3 floats per vertex.
        /// </summary>
        public uint PositionLength;
        public float[] Positions;

        /// <summary>
        /// Total byte length of this chunk.
        /// Includes 4 bytes per index.
        /// </summary>
        public uint IndicesLength;
        public uint[] Indices;

        /// <summary>
        /// Total byte length of this chunk.
        /// Includes 4 bytes per vertex, and 3 floats per vertex.
        /// </summary>
        public uint NormalLength;
        public float[] Normals;

        /// <summary>
        /// Total byte length of this chunk.
        /// Includes 4 bytes per vertex, and 4 floats per vertex.
        /// </summary>
        public uint ColorLength;
        public float[] Colors;

        public OVMFormat() { }

        /// <summary>
        /// A null or empty list returns at once, leaving the version and name at their defaults,
        /// every count and length zero and every chunk array null.
        /// </summary>
        public OVMFormat(byte major, byte minor, string name, List<Voxel> vl) {
            if (vl == null || vl.Count <= 0) {
                return;
            }

            VersionMajor = major;
            VersionMinor = minor;
            HeaderMeshName = name;

            //HEADER
            //index count in cube is 6*2*3, which is 6 faces that have 2 triangles à 3 vertices each
            //vertex count in cube is 6*4, 6 faces with 4 vertices
            HeaderVertexCount = (uint) (vl.Count * vl[0].Mesh.Model.Positions.Count);
            HeaderIndexCount = (uint) (vl.Count * vl[0].Mesh.Model.TriangleIndices.Count);

            // The name is written as UTF-16 with a terminating null, 2 bytes per char: "mesh" is
            // (4 + 1) * 2 = 10 bytes. With 240 vertices and 360 indices this gives 10 + 960 + 1440
            // = 2410.
            HeaderLength = (uint) ((HeaderMeshName.Length + 1) * 2) + HeaderVertexCount * 4 + HeaderIndexCount * 4;

            //POSITIONS
            //per vertex, there are 3 floats
            Positions = new float[vl.Count * vl[0].Mesh.Model.Positions.Count * 3];
            uint i = 0;

            // SelectMany keeps voxel order, so the positions of voxel n follow those of voxel n -
            // 1, three floats each.
            foreach (Point3D pos in vl.SelectMany(voxel => voxel.Mesh.Model.Positions)) {
                Positions[i++] = (float) pos.X;
                Positions[i++] = (float) pos.Y;
                Positions[i++] = (float) pos.Z;
            }

            PositionLength = (uint) (Positions.Length * 4);

            //INDICES
            Indices = new uint[vl.Count * vl[0].Mesh.Model.TriangleIndices.Count];
            i = 0;

            foreach (int index in vl.SelectMany(voxel => voxel.Mesh.Model.TriangleIndices)) {
                // i / indices-per-voxel is the voxel number. Multiplying it by positions-per-voxel
                // shifts a voxel-local index into the flattened position array. With 36 indices
                // and 24 positions, i = 40 belongs to voxel 1, so 24 is added.
                Indices[i] = (uint) (index + i / vl[0].Mesh.Model.TriangleIndices.Count * vl[0].Mesh.Model.Positions.Count);
                i++;
            }

            IndicesLength = (uint) (Indices.Length * 4);

            //NORMALS
            Normals = new float[vl.Count * vl[0].Mesh.Model.Normals.Count * 3];
            i = 0;

            foreach (Vector3D normal in vl.SelectMany(voxel => voxel.Mesh.Model.Normals)) {
                Normals[i++] = (float) normal.X;
                Normals[i++] = (float) normal.Y;
                Normals[i++] = (float) normal.Z;
            }

            NormalLength = (uint) (Normals.Length * 4);

            //COLORS
            //per vertex, there are 4 floats
            Colors = new float[vl.Count * vl[0].Mesh.Model.Positions.Count * 4];
            i = 0;

            // pos itself is not read; the loop only runs once per vertex so that four floats are
            // written per vertex.
            foreach (Point3D pos in vl.SelectMany(voxel => voxel.Mesh.Model.Positions)) {
                // i grows by 4 per vertex, so dividing by positions-per-voxel * 4 gives the voxel
                // number. With 24 positions, 96 floats belong to each voxel, and i = 100 maps to
                // voxel 1.
                int index = (int) (i / (vl[0].Mesh.Model.Positions.Count * 4));
                // Bytes 0..255 become floats 0..1.
                Colors[i++] = vl[index].Color.R / 255f;
                Colors[i++] = vl[index].Color.G / 255f;
                Colors[i++] = vl[index].Color.B / 255f;
                Colors[i++] = vl[index].Color.A / 255f;
            }

            ColorLength = (uint) (Colors.Length * 4);
        }

        /// <summary>
        /// Writes the chunks in the order of their IDs: each is its ID, its length, then its data.
        /// </summary>
        public void Write(string path) {
            // File.Create replaces an existing file. BinaryWriter writes numbers little-endian.
            using (BinaryWriter writer = new BinaryWriter(File.Create(path))) {
                writer.Write(_headerID);
                writer.Write(HeaderLength);
                writer.Write(VersionMajor);
                writer.Write(VersionMinor);
                // Encoding.Unicode gives UTF-16 without a byte order mark. The appended "\0"
                // supplies the terminator counted in HeaderLength.
                writer.Write(Encoding.Unicode.GetBytes(HeaderMeshName + "\0"));
                writer.Write(HeaderVertexCount);
                writer.Write(HeaderIndexCount);

                WriteChunk(writer, _positionID, PositionLength, Positions);

                // Indices are written inline because WriteChunk only takes float arrays.
                writer.Write(_indicesID);
                writer.Write(IndicesLength);
                foreach (uint index in Indices) {
                    writer.Write(index);
                }

                WriteChunk(writer, _normalID, NormalLength, Normals);
                WriteChunk(writer, _colorID, ColorLength, Colors);
                writer.Write(_endID);
            }
        }

        /// <summary>
        /// The length is written as given, not computed from values, so it must match values.Length
        /// * 4.
        /// </summary>
        private static void WriteChunk(BinaryWriter writer, byte id, uint length, float[] values) {
            writer.Write(id);
            writer.Write(length);
            foreach (float value in values) {
                writer.Write(value);
            }
        }
    }
}
