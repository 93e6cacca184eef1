/*
 * A voxel at integer grid coordinates. It owns a cube mesh moved to its cell and a GeometryModel3D
 * whose diffuse material uses the voxel's own brush, so SetColor recolors the rendered model in
 * place and Color reads back from that same brush.
 */
using System.Windows.Media;
using System.Windows.Media.Media3D;
using VoxelBox.Models.Prefabs;

namespace VoxelBox.Models {
    public class Voxel {
        private SolidColorBrush _brush = new SolidColorBrush(Colors.White);

        public int PositionX { get; private set; }
        public int PositionY { get; private set; }
        public int PositionZ { get; private set; }
        public Color Color { get { return _brush.Color; } }
        /// <summary>
        /// The cube, with its positions moved to the voxel's cell.
        /// </summary>
        public Cube Mesh { get; private set; }
        public GeometryModel3D Geometry { get; private set; }

        public Voxel(int x, int y, int z, Camera cam) {
            PositionX = x;
            PositionY = y;
            PositionZ = z;

            Mesh = new Cube();
            for (int i = 0; i < Mesh.Model.Positions.Count; i++) {
                // Every position is shifted by (x, y, z), so the mesh is already in world space
                // when exported.
                Mesh.Model.Positions[i] += new Vector3D(x, y, z);
            }
            Geometry = new GeometryModel3D(Mesh.Model, new DiffuseMaterial(_brush));
        }

        public void SetColor(Color color) {
            _brush.Color = color;
        }
    }
}
