/*
 * Lists five brush modes, with Default as the zero value.
 */
namespace VoxelBox.Models {
    public enum BrushType { Default, Repaint, ColorPick, Replace, Focus }
}
