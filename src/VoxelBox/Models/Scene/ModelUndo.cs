using System.Collections.Generic;

namespace VoxelBox.Models
{
    public class UndoRedoModel
    {
        public List<List<Voxel>> UndoStack { get; private set; }
        public List<List<Voxel>> RedoStack { get; private set; }
        public int UndoIndex { get; private set; }
        public int RedoIndex { get; private set; }

        public List<List<Voxel>> TempPlayerModel { get; private set; }

        public UndoRedoModel()
        {
            UndoStack = new List<List<Voxel>>();
            RedoStack = new List<List<Voxel>>();

            TempPlayerModel = new List<List<Voxel>>();
            UndoIndex = 0;

            System.Collections.Generic.List<Voxel> vl = new List<Voxel>();
            UndoStack.Add(vl);
        }

        public List<Voxel> Undo()
        {
            if (UndoStack.Count < 2 && UndoIndex < 1)
                return null;

            RedoIndex = ((RedoIndex) + 1);

            UndoIndex = UndoIndex == 0 ? 0 : UndoIndex - 1;

            return UndoStack[UndoIndex];
        }
        public List<Voxel> Redo()
        {
            if (RedoIndex - 1 != UndoStack.Count)
                UndoIndex++;

            RedoIndex = RedoIndex == 0 ? 0 : RedoIndex - 1;

            if (RedoStack.Count == 0 || RedoIndex < 0)
                return null;

            return RedoStack[RedoIndex];
        }

        public void SaveUndoAction(List<Voxel> voxels)
        {
            if (RedoIndex > 0)
            {
                for (int i = 0; i < RedoIndex; i++)
                {
                    RedoStack.RemoveAt(0);
                }
            }

            System.Collections.Generic.List<Voxel> model = new List<Voxel>(voxels);
            UndoStack.Insert(0, model);
        }

        public string UndoStackData()
        {
            string debugNumber = "";

            foreach(List<Voxel> v in UndoStack)
            {
                debugNumber += v.Count + ", ";
            }
            return "UndoStack{" + debugNumber + "} :: UndoIndex: " + UndoIndex + " :: RedoIndex: " + RedoIndex + "\n";
        }

        public string RedoStackData()
        {
            string debugNumber = "";

            foreach (List<Voxel> v in RedoStack)
            {
                debugNumber += v.Count + ", ";
            }
            return "RedoStack{" + debugNumber + "} :: UndoIndex: " + UndoIndex + " :: RedoIndex: " + RedoIndex + "\n";
        }
    }
}
