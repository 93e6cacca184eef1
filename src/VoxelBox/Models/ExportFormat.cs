/*
 * Lists the two export formats, with OBJ as the zero value.
 */
namespace VoxelBox.Models {
    public enum ExportFormat { OBJ, OVM }
}
