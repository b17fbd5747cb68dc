/*
 * Holds the motion-change settings: a multi-change flag, a change count, a change times value and
 * a start position. It writes them as a binary block tagged MotionChangeParams and prefixed with
 * its length, and reads the block back in the same field order.
 */
using System.Linq;

namespace Lanrovia.Common.CommonFormats
{
    public class DanceMotionMotionChangeParam
    {
        public DanceMotionMotionChangeStartPosition StartPosition;
        public bool IsMultiMotionChange = true;
        public int ChangeCount = 1;
        public int ChangeTimes = 1;
      
        public DanceMotionMotionChangeParam()
        {
            
        }
        public DanceMotionMotionChangeParam(bool isMultiChange, int changeCount, int changeTimes, DanceMotionMotionChangeStartPosition startPos)
        {
            this.IsMultiMotionChange = isMultiChange;
            this.ChangeCount = changeCount;
            this.ChangeTimes = changeTimes;
            this.StartPosition = startPos;
        }

        /// <summary>
        /// Expects the stream to be positioned after the id and length. It reads a one-byte bool,
        /// three Int32s (the last cast to the enum without a check), then a padding count, and
        /// skips that many bytes.
        /// </summary>
        public void ReadFromEmmbededMotionParamsContainer(System.IO.BinaryReader br)
        {
            IsMultiMotionChange = br.ReadBoolean();
            ChangeCount = br.ReadInt32();
            ChangeTimes = br.ReadInt32();
            StartPosition = (DanceMotionMotionChangeStartPosition)br.ReadInt32();

            int padSize = br.ReadInt32();
            if(padSize > 0)
            {
                br.ReadBytes(padSize);
            }
        }

        /// <summary>
        /// The body is 1 + 4 + 4 + 4 bytes plus a 4-byte padding count, so with zero padding the
        /// length written is 17.
        /// </summary>
        public void WrtiteAsEmmbededMotionParamsContainer(System.IO.BinaryWriter obw)
        {
            obw.Write((int)DanceMotionEmbeddedContainer.MotionChangeParams);            
            int padSize = 0;

            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms);

            bw.Write(this.IsMultiMotionChange);
            bw.Write(this.ChangeCount);
            bw.Write(this.ChangeTimes);
            bw.Write((int)this.StartPosition);

            bw.Write(padSize);
            bw.Close();
            ms.Close();

            byte[] data = ms.ToArray();
            obw.Write(data.Length);
            obw.Write(data);

        }
    }
}
