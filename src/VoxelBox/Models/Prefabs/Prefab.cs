/*
 * Holds a named group of voxels as a reusable pattern and raises MvvmLight property-change
 * notifications for binding. Place stamps the pattern at a point: it makes new voxels offset by
 * each stored voxel's position and copies each color, so the stored voxels themselves are never
 * placed. Copy and CopyFrom copy the list into a new List but share the Voxel objects. The label
 * properties compute their text and color from the current state and raise no notifications of
 * their own.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Windows.Media;

namespace VoxelBox.Models.Prefabs {
    public class Prefab : ObservableObject {
        private string _name = "Nameless prefab";
        private List<Voxel> _voxelList = new List<Voxel>();
        private bool _fixedColors = true;

        public static string ErrorName { get { return "<INVALID NAME>"; } }

        /// <summary>
        /// displayed and used as inputname for new prefabs, and as internal prefab reference
        /// no spaces etc...
        /// </summary>
        public string Name {
            get {
                return _name;
            }
            set {
                if (_name != value) {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// List of Voxels
        /// </summary>
        public List<Voxel> VoxelList {
            get {
                return _voxelList;
            }
            set {
                // The check compares references, so assigning a different list holding the same
                // voxels still raises VoxelList. Adding to the current list raises nothing.
                if (_voxelList != value) {
                    _voxelList = value;
                    RaisePropertyChanged("VoxelList");
                }
            }
        }

        public string LabelText { get { return string.Format("{0}\nSize: {1}\nColor: {2}", Name, VoxelList.Count, FixedColors ? "Fixed" : "Dynamic"); } }
        public string LabelInfoText { get { return string.Format("Size: {0}\nColor: {1}", VoxelList.Count, FixedColors ? "Fixed" : "Dynamic"); } }
        public Color LabelColor {
            get {
                // With no voxels, or with fixed colors, the label color is fully transparent
                // black. Otherwise the first voxel's color stands for the whole prefab.
                if (VoxelList.Count <= 0 || FixedColors) {
                    return Color.FromArgb(0, 0, 0, 0);
                } else {
                    return VoxelList[0].Color;
                }
            }
        }

        public bool FixedColors {
            get {
                return _fixedColors;
            }
            set {
                if (_fixedColors != value) {
                    _fixedColors = value;
                    RaisePropertyChanged("FixedColors");
                }
            }
        }

        public Prefab(List<Voxel> vl, string name = "") {
            // The list is copied, so later changes to the caller's list leave the prefab alone. A
            // null list throws from the List constructor. A blank or whitespace name falls back to
            // ErrorName.
            VoxelList = new List<Voxel>(vl);
            Name = (!string.IsNullOrWhiteSpace(name)) ? name : ErrorName;
        }
        public Prefab(Voxel v, string name = "") {
            VoxelList = new List<Voxel>(1) { v };
            Name = (!string.IsNullOrWhiteSpace(name)) ? name : ErrorName;
        }

        /// <summary>
        /// Each stored position is used as an offset. Placing at (10, 0, 5) a voxel stored at (1,
        /// 2, 3) yields a new voxel at (11, 2, 8). This overload passes null as the Camera, while
        /// the one below passes cam on.
        /// </summary>
        public List<Voxel> Place(int px, int py, int pz) {
            List<Voxel> ret = new List<Voxel>();
            int x;int y;int z;
            Voxel tmp;
            foreach (Voxel voxel in VoxelList) {
                x = px + voxel.PositionX;
                y = py + voxel.PositionY;
                z = pz + voxel.PositionZ;

                tmp = new Voxel(x, y, z, null);
                tmp.SetColor(voxel.Color);
                ret.Add(tmp);
            }
            return ret;
        }

        public List<Voxel> Place(int px, int py, int pz, Camera cam) {
            List<Voxel> ret = new List<Voxel>();
            int x; int y; int z;
            Voxel tmp;
            foreach (Voxel voxel in VoxelList) {
                x = px + voxel.PositionX;
                y = py + voxel.PositionY;
                z = pz + voxel.PositionZ;

                tmp = new Voxel(x, y, z, cam);
                tmp.SetColor(voxel.Color);
                ret.Add(tmp);
            }
            return ret;
        }

        public Prefab Copy() {
            // The initializer runs after the constructor has stored ErrorName for the empty name.
            // It then overwrites it, so the copy keeps this prefab's name.
            return new Prefab(new List<Voxel>(VoxelList), "") { Name = Name, FixedColors = FixedColors};
        }

        public void CopyFrom(Prefab source) {
            // Property setters are used so bound views are notified. The Voxel objects are shared
            // with source, not cloned.
            VoxelList = new List<Voxel>(source.VoxelList);
            Name = source.Name;
            FixedColors = source.FixedColors;
        }
    }
}
