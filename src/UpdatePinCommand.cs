/*
 * Records pin flags so they can be undone. The constructor snapshots each object's IsPinned, the
 * caller then changes the pins, and Execute snapshots them again, so Execute must run after the
 * change and before any Undo or Redo. Undo and Redo write the snapshots back index by index, which
 * relies on the list and both snapshots keeping the same length and order.
 */
using System.Collections.Generic;

namespace Lanrovia.Common
{
    public class UpdatePinCommand : ITorsaviaCommand
    {
        List<CmIPinnable> pinObjs;
        List<bool> beforeState = new List<bool>();
        List<bool> afterState = new List<bool>();

        /// <summary>
        /// The caller's list is stored as a reference, so adding objects to it or removing them
        /// afterwards misaligns it with the snapshots.
        /// </summary>
        public UpdatePinCommand(List<CmIPinnable> objs)
        {
            pinObjs = objs;
            storeBeaforeState();
        }

        public UpdatePinCommand(CmIPinnable obj)
        {
            pinObjs = new List<CmIPinnable>();
            pinObjs.Add(obj);
            storeBeaforeState();
        }

        void storeBeaforeState()
        {
            beforeState.Clear();
            foreach (CmIPinnable pin in pinObjs)
            {
                beforeState.Add(pin.IsPinned);
            }
        }

        void storeAfterState()
        {
            afterState.Clear();
            foreach (CmIPinnable pin in pinObjs)
            {
                afterState.Add(pin.IsPinned);
            }
        }

        public bool Execute()
        {
            storeAfterState();
            return true;
        }

        public bool Undo()
        {
            for (int i = 0; i < pinObjs.Count; i++)
            {
                //ピン情報を変更する
                pinObjs[i].IsPinned = beforeState[i];
            }
            return true;
        }

        public bool Redo()
        {
            for (int i = 0; i < pinObjs.Count; i++)
            {
                //ピン情報を変更する
                pinObjs[i].IsPinned = afterState[i];
            }
            return true;
        }
    }
}
