/*
 * Builds a flat 20 by 20 square at y = 0, centered on the origin, from two triangles with a
 * half-transparent magenta diffuse material. InitializeMesh and InitializeMaterial replace the
 * fields each time they run. The constructor and every CreateGeometry call therefore make new
 * mesh, brush and material objects, and the getters return whichever the latest call made.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace VoxelBox.Models.Prefabs {
    public class GridPrefabModel {
        public MeshGeometry3D Model { get { return _model; } }
        public DiffuseMaterial Material { get { return _material; } }

        private MeshGeometry3D _model;
        private DiffuseMaterial _material;
        private Brush _brush;

        public GridPrefabModel() {
            InitializeMesh();
            InitializeMaterial();

            if (_model == null || _material == null) {
                Console.WriteLine("GridPrefabModel error during initialization.");
            }

            GeometryModel3D model = new GeometryModel3D(_model, _material);
            model.Transform = new Transform3DGroup();
        }

        private void InitializeMesh() {
            _model = new MeshGeometry3D();
            _model.Positions.Add(new Point3D(-10, 0, 10));
            _model.Positions.Add(new Point3D(10, 0, 10));
            _model.Positions.Add(new Point3D(10, 0, -10));
            _model.Positions.Add(new Point3D(-10, 0, -10));

            // The two triangles share the diagonal from corner 0 (-10, 0, 10) to corner 2 (10, 0,
            // -10).
            _model.TriangleIndices.Add(0); _model.TriangleIndices.Add(3); _model.TriangleIndices.Add(2);
            _model.TriangleIndices.Add(2); _model.TriangleIndices.Add(1); _model.TriangleIndices.Add(0);

            // Corner 0 maps to (0,1) and corner 2 to (1,0), so the whole 0..1 texture spans the
            // square once.
            _model.TextureCoordinates.Add(new Point(0, 1));
            _model.TextureCoordinates.Add(new Point(1, 1));
            _model.TextureCoordinates.Add(new Point(1, 0));
            _model.TextureCoordinates.Add(new Point(0, 0));
        }

        private void InitializeMaterial() {
            _brush = new SolidColorBrush(Color.FromRgb(255, 0, 255));
            // Opacity set on the brush makes the whole plane half transparent. The brush is kept
            // in a field so GetBrush returns the same instance the material uses.
            _brush.Opacity = 0.5;
            _material = new DiffuseMaterial(_brush);
        }

        /// <summary>
        /// Rebuilds mesh and material first, so each returned model gets fresh geometry and earlier
        /// models keep theirs.
        /// </summary>
        public GeometryModel3D CreateGeometry() {
            InitializeMesh();
            InitializeMaterial();
            if (_model == null || _material == null) {
                return null;
            }

            GeometryModel3D model = new GeometryModel3D(_model, _material);
            model.Transform = new Transform3DGroup();
            return model;
        }

        public Point3DCollection GetPositions() {
            return _model.Positions;
        }

        public Int32Collection GetIndices() {
            return _model.TriangleIndices;
        }

        public PointCollection GetTextureCoordinates() {
            return _model.TextureCoordinates;
        }

        public Brush GetBrush() {
            return _brush;
        }
    }
}
