/*
 * Holds one named camera barrier and moves it between memory and a binary stream. The barrier has
 * a position and a direction of three floats each, two bone indices and two enum types.
 * WrtiteAsContainer writes an id, a length and then a body. ReadFromContainer reads only the body,
 * in the same field order, so the caller must consume the id and length first. Copying goes
 * through the AbstractCopyableObject base, which calls create and CopyFrom.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CTUtilCLR;

namespace Lanrovia.Common.CommonFormats
{
    public class ChCameraBarrier : AbstractCopyableObject<ChCameraBarrier>
    {
        public ChCameraBarrier()
        {
        }


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ChCameraBarrier(string name, CtVector3D pos, CtVector3D direction, int targetBoneIndex, int targetDirBoneIndex, ChCameraBarrierTargetType targetType)
        {

            this.Name = name;
            // The array returned here replaces the preallocated one, and CopyFrom and
            // ReadFromContainer write indexes 0 to 2 into it, so it must hold at least three
            // elements.
            this.Position = pos.ToArray();
            this.Direction = direction.ToArray();
            this.PositionBoneIndex = targetBoneIndex;
            this.DirectionBoneIndex = targetDirBoneIndex;
            this.TargetType = targetType;

        }


        //目標ボーン番号
        public int PositionBoneIndex;

        //方向ボーン番号
        public int DirectionBoneIndex;

        /// <summary>
        /// Starts empty rather than null because GetByName and CopyFrom call methods on Name, and a
        /// null Name would throw there.
        /// </summary>
        public string Name = "";

        //目標地点
        public float[] Position = new float[3];

        //境界線の方向
        public float[] Direction = new float[3];

        public ChCameraBarrierType BarrierType;

        public ChCameraBarrierTargetType TargetType;   

        /// <summary>
        /// Not copied by CopyFrom and not written to the stream, so a copy or a reloaded barrier is
        /// always unselected.
        /// </summary>
        public bool IsSelected; //描画上必要なので残す

        public const string BeginTag = "begin_camerabarrier";
        public const string EndTag = "end_camerabarrier";


        /// <summary>
        /// The as-cast yields null for any other type, and the next line then throws. Position and
        /// Direction are copied element by element into this object's own arrays, so the two
        /// barriers never share them.
        /// </summary>
        public override void CopyFrom(AbstractCopyableObject<ChCameraBarrier> src)
        {
            ChCameraBarrier rb = src as ChCameraBarrier;
            this.Name = (string)rb.Name.Clone();
            this.PositionBoneIndex = rb.PositionBoneIndex;
            this.DirectionBoneIndex = rb.DirectionBoneIndex;
            Array.Copy(rb.Position, this.Position, 3);
            Array.Copy(rb.Direction, this.Direction, 3);
            this.BarrierType = rb.BarrierType;
            this.TargetType = rb.TargetType;
        }

        protected override ChCameraBarrier create()
        {
            return new ChCameraBarrier();
        }

        /// <summary>
        /// Linear scan that returns the first barrier whose name is an exact, case-sensitive match,
        /// or null when none matches or the list is empty.
        /// </summary>
        public static ChCameraBarrier GetByName(string name, List<ChCameraBarrier> src)
        {
            ChCameraBarrier ret = null;

            foreach (ChCameraBarrier cb in src)
            {
                if (cb.Name.Equals(name))
                {
                    ret = cb;
                    break;
                }
            }


            return ret;

        }

        public override string ToString()
        {
            return this.Name;
        }

        protected override string beginTag
        {
            get { return BeginTag; }
        }

        protected override string endTag
        {
            get { return EndTag; }
        }

        /// <summary>
        /// Reads the string, two Int32s, six Singles and two bytes, then a padding count, and skips
        /// that many bytes. A writer with more fields can put them in the padding and this reader
        /// still stays aligned. The enum bytes are cast without any range check.
        /// </summary>
        public void ReadFromContainer(System.IO.BinaryReader br)
        {
            Name = ModelReader.ReadString(br);
            PositionBoneIndex = br.ReadInt32();
            DirectionBoneIndex = br.ReadInt32();
            Position[0] = br.ReadSingle();
            Position[1] = br.ReadSingle();
            Position[2] = br.ReadSingle();

            Direction[0] = br.ReadSingle();
            Direction[1] = br.ReadSingle();
            Direction[2] = br.ReadSingle();

            BarrierType = (ChCameraBarrierType)(br.ReadByte());
            TargetType = (ChCameraBarrierTargetType)(br.ReadByte());

            int padSize = br.ReadInt32();
            if(padSize > 0)
            {
                br.ReadBytes(padSize);
            }
        }

        /// <summary>
        /// The body is built in a separate MemoryStream so that its length is known before it is
        /// written after the id. For example, the Name "ab" gives 6 bytes of string, 8 of ints, 24
        /// of floats, 2 of enums and 4 of padding count, so 44 is written, followed by 44 bytes.
        /// </summary>
        public void WrtiteAsContainer(System.IO.BinaryWriter obw)
        {
            obw.Write((int)DanceMotionEmbeddedContainer.CameraBarrier);
            int padSize = 0;

            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms);

            ModelWriter.WriteString(bw, Name);
            bw.Write(PositionBoneIndex);
            bw.Write(DirectionBoneIndex);
            bw.Write(Position[0]);
            bw.Write(Position[1]);
            bw.Write(Position[2]);

            bw.Write(Direction[0]);
            bw.Write(Direction[1]);
            bw.Write(Direction[2]);

            bw.Write((byte)this.BarrierType);
            bw.Write((byte)this.TargetType);
            bw.Write(padSize);
            bw.Close();
            ms.Close();

            // MemoryStream.ToArray still returns the contents after Close, so taking the data at
            // this point works.
            byte[] data = ms.ToArray();
            obw.Write(data.Length);
            obw.Write(data);
                      
           
        }
    }



}
