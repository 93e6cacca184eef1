/*
 * Builds, in its constructor, a unit cube as a WPF MeshGeometry3D spanning 0 to 1 on each axis.
 * Each face gets its own four vertices. The 24 positions, 24 normals and 24 texture coordinates
 * therefore share one order: top, bottom, left (x = 0), right (x = 1), the face at z = 1, then the
 * face at z = 0. The triangle indices address vertices by that order, two triangles per face, 36
 * in all.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;

namespace VoxelBox.Models.Prefabs {
    [Serializable]
    public class Cube {
        /// <summary>
        /// The setter is public, so the mesh can be replaced. Code that sizes buffers from one
        /// mesh's Positions and TriangleIndices counts, as OVMFormat's constructor does with the
        /// first voxel, needs every such mesh to keep the 24 and 36 built here.
        /// </summary>
        public MeshGeometry3D Model { get; set; }

        /// <summary>
        /// Positions, normals and texture coordinates are matched by index, so a face moved in one
        /// list must move in all three and in the index offsets.
        /// </summary>
        public Cube() {
            //preparing the MeshGeometry3D
            //in cube, 4 vertices for top, bot, left, right, front, back
            Model = new MeshGeometry3D();
            //positions
            //top
            Model.Positions.Add(new Point3D(1, 1, 1));
            // Each face lists its corners in order around the square, so corners 0 and 2 are
            // opposite and form the diagonal both of its triangles share.
            Model.Positions.Add(new Point3D(0, 1, 1));
            Model.Positions.Add(new Point3D(0, 1, 0));
            Model.Positions.Add(new Point3D(1, 1, 0));
            //bot
            Model.Positions.Add(new Point3D(1, 0, 1));
            Model.Positions.Add(new Point3D(0, 0, 1));
            Model.Positions.Add(new Point3D(0, 0, 0));
            Model.Positions.Add(new Point3D(1, 0, 0));
            //left
            Model.Positions.Add(new Point3D(0, 1, 0));
            Model.Positions.Add(new Point3D(0, 1, 1));
            Model.Positions.Add(new Point3D(0, 0, 1));
            Model.Positions.Add(new Point3D(0, 0, 0));
            //right
            Model.Positions.Add(new Point3D(1, 1, 0));
            Model.Positions.Add(new Point3D(1, 1, 1));
            Model.Positions.Add(new Point3D(1, 0, 1));
            Model.Positions.Add(new Point3D(1, 0, 0));
            //back
            Model.Positions.Add(new Point3D(0, 1, 1));
            Model.Positions.Add(new Point3D(1, 1, 1));
            Model.Positions.Add(new Point3D(1, 0, 1));
            Model.Positions.Add(new Point3D(0, 0, 1));
            //front
            Model.Positions.Add(new Point3D(0, 1, 0));
            Model.Positions.Add(new Point3D(1, 1, 0));
            Model.Positions.Add(new Point3D(1, 0, 0));
            Model.Positions.Add(new Point3D(0, 0, 0));

            //triangle indices
            int f = 0;
            //top
            Model.TriangleIndices.Add(f + 0);
            // Top triangles 0-3-2 and 2-1-0 wind counter-clockwise when seen from above, which WPF
            // treats as the front side. For example, (1,1,1), (1,1,0), (0,1,0) gives a cross
            // product of (0,1,0), matching the top normal.
            Model.TriangleIndices.Add(f + 3);
            Model.TriangleIndices.Add(f + 2);
            Model.TriangleIndices.Add(f + 2);
            Model.TriangleIndices.Add(f + 1);
            Model.TriangleIndices.Add(f + 0);
            // f advances by 4 so each face's indices point at its own block of four positions: 0-3
            // for the top, 4-7 for the bottom, up to 20-23 for the last face.
            f += 4;

            //bot
            Model.TriangleIndices.Add(f + 0);
            // The bottom corners run the same way as the top's, but this face looks down -y, so
            // the pattern flips to 0-1-2 / 2-3-0. With f = 4 this adds 4, 5, 6, 6, 7, 4.
            Model.TriangleIndices.Add(f + 1);
            Model.TriangleIndices.Add(f + 2);
            Model.TriangleIndices.Add(f + 2);
            Model.TriangleIndices.Add(f + 3);
            Model.TriangleIndices.Add(f + 0);
            f += 4;

            //left
            Model.TriangleIndices.Add(f + 0);
            // The remaining faces alternate the two patterns in the same way, each chosen so its
            // triangles wind counter-clockwise when seen from the side its normal points to.
            Model.TriangleIndices.Add(f + 3);
            Model.TriangleIndices.Add(f + 2);
            Model.TriangleIndices.Add(f + 2);
            Model.TriangleIndices.Add(f + 1);
            Model.TriangleIndices.Add(f + 0);
            f += 4;

            //right
            Model.TriangleIndices.Add(f + 0);
            Model.TriangleIndices.Add(f + 1);
            Model.TriangleIndices.Add(f + 2);
            Model.TriangleIndices.Add(f + 2);
            Model.TriangleIndices.Add(f + 3);
            Model.TriangleIndices.Add(f + 0);
            f += 4;

            //back
            Model.TriangleIndices.Add(f + 0);
            Model.TriangleIndices.Add(f + 3);
            Model.TriangleIndices.Add(f + 2);
            Model.TriangleIndices.Add(f + 2);
            Model.TriangleIndices.Add(f + 1);
            Model.TriangleIndices.Add(f + 0);
            f += 4;

            //front
            Model.TriangleIndices.Add(f + 0);
            Model.TriangleIndices.Add(f + 1);
            Model.TriangleIndices.Add(f + 2);
            Model.TriangleIndices.Add(f + 2);
            Model.TriangleIndices.Add(f + 3);
            Model.TriangleIndices.Add(f + 0);

            //normals, 4 per side, 24 in total!
            //top normals
            Model.Normals.Add(new Vector3D(0, 1, 0));
            // Each normal sits at the same index as its position, so all four vertices of a face
            // carry that face's direction. Lighting then stays flat across the face instead of
            // blending at shared corners.
            Model.Normals.Add(new Vector3D(0, 1, 0));
            Model.Normals.Add(new Vector3D(0, 1, 0));
            Model.Normals.Add(new Vector3D(0, 1, 0));
            //bot normals
            Model.Normals.Add(new Vector3D(0, -1, 0));
            Model.Normals.Add(new Vector3D(0, -1, 0));
            Model.Normals.Add(new Vector3D(0, -1, 0));
            Model.Normals.Add(new Vector3D(0, -1, 0));
            //left normals
            Model.Normals.Add(new Vector3D(-1, 0, 0));
            Model.Normals.Add(new Vector3D(-1, 0, 0));
            Model.Normals.Add(new Vector3D(-1, 0, 0));
            Model.Normals.Add(new Vector3D(-1, 0, 0));
            //right normals
            Model.Normals.Add(new Vector3D(1, 0, 0));
            Model.Normals.Add(new Vector3D(1, 0, 0));
            Model.Normals.Add(new Vector3D(1, 0, 0));
            Model.Normals.Add(new Vector3D(1, 0, 0));
            //back normals
            Model.Normals.Add(new Vector3D(0, 0, 1));
            Model.Normals.Add(new Vector3D(0, 0, 1));
            Model.Normals.Add(new Vector3D(0, 0, 1));
            Model.Normals.Add(new Vector3D(0, 0, 1));
            //front normals
            Model.Normals.Add(new Vector3D(0, 0, -1));
            Model.Normals.Add(new Vector3D(0, 0, -1));
            Model.Normals.Add(new Vector3D(0, 0, -1));
            Model.Normals.Add(new Vector3D(0, 0, -1));

            //texture coordinates, 4 per side, 24 in total
            //top coords
            Model.TextureCoordinates.Add(new Point(0, 0));
            // One texture coordinate per vertex keeps this list the same length as Positions. Each
            // face repeats the same four corners of the 0..1 texture square.
            Model.TextureCoordinates.Add(new Point(1, 0));
            Model.TextureCoordinates.Add(new Point(0, 1));
            Model.TextureCoordinates.Add(new Point(1, 1));
            //bot coordinates
            Model.TextureCoordinates.Add(new Point(0, 0));
            Model.TextureCoordinates.Add(new Point(1, 0));
            Model.TextureCoordinates.Add(new Point(0, 1));
            Model.TextureCoordinates.Add(new Point(1, 1));
            //left coordinates
            Model.TextureCoordinates.Add(new Point(0, 0));
            Model.TextureCoordinates.Add(new Point(1, 0));
            Model.TextureCoordinates.Add(new Point(0, 1));
            Model.TextureCoordinates.Add(new Point(1, 1));
            //right coordinates
            Model.TextureCoordinates.Add(new Point(0, 0));
            Model.TextureCoordinates.Add(new Point(1, 0));
            Model.TextureCoordinates.Add(new Point(0, 1));
            Model.TextureCoordinates.Add(new Point(1, 1));
            //back coordinates
            Model.TextureCoordinates.Add(new Point(0, 0));
            Model.TextureCoordinates.Add(new Point(1, 0));
            Model.TextureCoordinates.Add(new Point(0, 1));
            Model.TextureCoordinates.Add(new Point(1, 1));
            //front coordinates
            Model.TextureCoordinates.Add(new Point(0, 0));
            Model.TextureCoordinates.Add(new Point(1, 0));
            Model.TextureCoordinates.Add(new Point(0, 1));
            Model.TextureCoordinates.Add(new Point(1, 1));
        }
    }
}
