/*
 * Holds the export settings (target folder, base file name and selected FormatList index) as
 * properties that notify bindings, and writes VoxelList in one of two formats. ExportToObj turns
 * each distinct voxel color into a material and writes a .obj and a .mtl side by side, while
 * ExportToOvm hands the list to OVMFormat for one .ovm file. VoxelList and FormatList start empty
 * and are filled by the caller. Both exports end by setting DialogResult on the window they are
 * given.
 */
using GalaSoft.MvvmLight;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace VoxelBox.Models {
    public class OBJExporterModel : ObservableObject {
        private string _directory;
        private string _fileName = "model";
        private int _selectedFormatListIndex;

        public List<Voxel> VoxelList { get; set; }
        public ObservableCollection<string> FormatList { get; private set; }
        public int SelectedFormatListIndex {
            get { return _selectedFormatListIndex; }
            set {
                // Setting the same value again raises no PropertyChanged; the other setters follow
                // the same rule.
                if (_selectedFormatListIndex != value) {
                    _selectedFormatListIndex = value;
                    RaisePropertyChanged("SelectedFormatListIndex");
                }
            }
        }
        /// <summary>
        /// The folder to export into; GetDefaultDirectory() until one is chosen.
        /// </summary>
        public string Directory {
            get { return _directory; }
            set {
                if (_directory != value) {
                    _directory = value;
                    RaisePropertyChanged("Directory");
                }
            }
        }
        /// <summary>
        /// The name of the exported file, without its extension.
        /// </summary>
        public string FileName {
            get { return _fileName; }
            set {
                if (_fileName != value) {
                    _fileName = value;
                    RaisePropertyChanged("FileName");
                }
            }
        }

        public OBJExporterModel() {
            VoxelList = new List<Voxel>();
            FormatList = new ObservableCollection<string>();
            // Set through the field, so no change notification is raised while constructing.
            _directory = GetDefaultDirectory();
        }

        public string GetDefaultDirectory() {
            // Display text, not a path; SelectFolder replaces it once a folder is chosen.
            return "<No folder selected>";
        }

        public void SelectFolder() {
            // Cancelling the dialog leaves Directory unchanged; the using block disposes the
            // WinForms dialog either way.
            using (System.Windows.Forms.FolderBrowserDialog folderDialog = new System.Windows.Forms.FolderBrowserDialog()) {
                if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                    Directory = folderDialog.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Writes the voxels as a Wavefront .obj, with their colors as materials in a .mtl beside it.
        /// </summary>
        public void ExportToObj(Window win) {
            // A color's position in this list names its material: voxels white, red, white give
            // color0 for white and color1 for red.
            List<Color> colors = VoxelList.Select(voxel => voxel.Color).Distinct().ToList();
            StringBuilder mtl = new StringBuilder();
            for (int i = 0; i < colors.Count; i++) {
                // Channels are scaled from 0–255 to 0–1, so R 255 becomes 1 and A 128 about 0.502;
                // the invariant culture keeps a dot as the decimal separator in any locale.
                mtl.AppendLine(string.Format(CultureInfo.InvariantCulture, "newmtl color{0}\nKd {1} {2} {3}\nd {4}",
                    i, colors[i].R / 255f, colors[i].G / 255f, colors[i].B / 255f, colors[i].A / 255f));
            }

            StringBuilder obj = new StringBuilder();
            obj.AppendLine(string.Format("mtllib {0}.mtl", FileName));
            // OBJ indices start at 1 and count across the whole file, so each voxel's local
            // indices are shifted by this running total: if the first mesh has 8 positions, the
            // second mesh's index 0 is written as 9.
            int offset = 1;
            foreach (Voxel voxel in VoxelList) {
                MeshGeometry3D mesh = voxel.Mesh.Model;
                foreach (Point3D position in mesh.Positions) {
                    obj.AppendLine(string.Format(CultureInfo.InvariantCulture, "v {0} {1} {2}", position.X, position.Y, position.Z));
                }
                // Faces reuse each vertex index as its normal index, so this relies on one normal
                // per position in the same order.
                foreach (Vector3D normal in mesh.Normals) {
                    obj.AppendLine(string.Format(CultureInfo.InvariantCulture, "vn {0} {1} {2}", normal.X, normal.Y, normal.Z));
                }
                obj.AppendLine(string.Format("usemtl color{0}", colors.IndexOf(voxel.Color)));
                for (int i = 0; i < mesh.TriangleIndices.Count; i += 3) {
                    obj.AppendLine(string.Format("f {0}//{0} {1}//{1} {2}//{2}",
                        mesh.TriangleIndices[i] + offset, mesh.TriangleIndices[i + 1] + offset, mesh.TriangleIndices[i + 2] + offset));
                }
                // Advanced by the position count only, since normals share the same numbering.
                offset += mesh.Positions.Count;
            }

            // The .mtl is referenced by bare name from the .obj, so both files go to the same
            // folder; existing files are overwritten.
            File.WriteAllText(Path.Combine(Directory, FileName + ".mtl"), mtl.ToString());
            File.WriteAllText(Path.Combine(Directory, FileName + ".obj"), obj.ToString());
            // Reached only after both writes succeed; in WPF, setting DialogResult requires a
            // window opened with ShowDialog.
            win.DialogResult = true;
        }

        public void ExportToOvm(Window win) {
            new OVMFormat(1, 1, FileName, VoxelList).Write(Path.Combine(Directory, FileName + ".ovm"));
            win.DialogResult = true;
        }
    }
}
