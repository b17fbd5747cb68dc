/*
 * Pairs a camera work with its start time, start beat time and name, and reads or writes that
 * pairing in a binary stream. Each record is the type name string followed by an Int32 length and
 * a payload of that many bytes. The payload holds the name, the start time and the type-specific
 * fields, then eye-sight mode and delay, start beat time, the reset flag and the music-time lerp
 * flag. The reader reads every field after the type-specific block only while payload bytes
 * remain, so a shorter payload loads with defaults for the missing tail. The length prefix also
 * keeps reading confined to one record's bytes.
 */
using System;
using System.Linq;
using CTUtilCLR;
using System.IO;
using Lanrovia.Common.CommonFormats;

namespace Lanrovia.Common.CameraWork
{
    public class CameraWorkContainer 
    {
        public string Name = "";
        /// <summary>
        /// Compared in the same units as BeatInfo.Time; StartBeatTime is filled later by
        /// CameraWorkMaker from this value.
        /// </summary>
        public double StartTime;
        public AbstractCameraWork CameraWork;
        public double StartBeatTime;

        public CameraWorkContainer()
        {

        }

        public CameraWorkContainer(double sTime, String name ,AbstractCameraWork camWork)
        {
            this.StartTime = sTime;
            this.CameraWork = camWork;
            this.Name = name;
        }

        /// <summary>
        /// The copy keeps driving the same controller as the original.
        /// </summary>
        public CameraWorkContainer Clone()
        {
            return this.Clone(CameraWork.CameraCtrl);
        }

        /// <summary>
        /// The camera work is cloned onto camCtrl, so the copy and the original do not share a
        /// camera work instance.
        /// </summary>
        public CameraWorkContainer Clone(CtCameraController camCtrl)
        {
            return new CameraWorkContainer() { 
                CameraWork = this.CameraWork.Clone(camCtrl), 
                StartTime = this.StartTime, 
                StartBeatTime = this.StartBeatTime,
                Name = this.Name
            };
        }

        public string CameraWorkTypeName
        {
            get { return this.CameraWork.CameraWorkTypeName; }
        }

        public void WriteToBinary(BinaryWriter obw)
        {
            ModelWriter.WriteString(obw, CameraWorkTypeName);
            // The payload is built in memory first so that its length can be written before it.
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);
            ModelWriter.WriteString(bw, Name);
            bw.Write(StartTime);
            
            //switch~case は型の指定をするのでシリアライズ対象に向かないため、名前で判別する文字列演算を使用している
            switch (CameraWorkTypeName)
            {
                case AutoTraceCameraWork.TypeName:
                    // Both auto-trace types write BeatCount, but the reader discards it for them.
                    bw.Write(CameraWork.BeatCount);
                    AutoTraceCameraWork atcw = CameraWork as AutoTraceCameraWork;
                    ModelWriter.WriteString(bw, atcw.TargetBoneName);
                    bw.Write(atcw.IsLockCameraHeight);
                    ModelWriter.WriteVector3(bw, atcw.CameraPositionDif);
                    ModelWriter.WriteVector3(bw, atcw.LastCameraTarget);
                    break;
                case AutoTraceCameraWorkForMiniChar.TypeName:
                    bw.Write(CameraWork.BeatCount);
                    AutoTraceCameraWorkForMiniChar mcw = CameraWork as AutoTraceCameraWorkForMiniChar;
                    ModelWriter.WriteString(bw, mcw.TargetBoneName);
                    bw.Write(mcw.IsLockCameraHeight);
                    ModelWriter.WriteVector3(bw, mcw.CameraPositionDif);
                    ModelWriter.WriteVector3(bw, mcw.LastCameraTarget);
                    break;
                case LinearCameraWork.TypeName:
                    bw.Write(CameraWork.BeatCount);
                    LinearCameraWork lcw = CameraWork as LinearCameraWork;
                    ModelWriter.WriteString(bw, lcw.TargetBoneName);
                    ModelWriter.WriteVector3(bw, lcw.UseStartPos);
                    // The computed use positions are written, but the reader skips them;
                    // CameraWorkActivate recomputes them from StartPos and EndPos.
                    ModelWriter.WriteVector3(bw, lcw.UseEndPos);
                    ModelWriter.WriteVector3(bw, lcw.StartPos);
                    ModelWriter.WriteVector3(bw, lcw.EndPos);
                    break;
                case ParameterCameraWork.TypeName:
                    (CameraWork as ParameterCameraWork).WriteToBinary(bw); 
                    break;
                default:
                    break;
            }
            // The enum is narrowed to one byte; the reader casts the byte back.
            bw.Write((byte)CameraWork.CameraEyeSightMode);
            bw.Write(CameraWork.CameraEyeSightDelay);
            bw.Write(StartBeatTime);
            bw.Write(CameraWork.IsResetPosition);
            bw.Write(CameraWork.LerpWithMusicTime);

            byte[] data = ms.ToArray();
            // The Int32 length lets the reader take exactly this record's bytes.
            obw.Write(data.Length);
            obw.Write(data);
        }

        public static CameraWorkContainer ReadFromBinary(BinaryReader br, CtCameraController camCtrl)
        {
            CameraWorkContainer cwc = new CameraWorkContainer();
            String typeName = ModelReader.ReadString(br);
            int len = br.ReadInt32();
            byte[] data = br.ReadBytes(len);
            // All reads below stay inside this record's payload, so a short or partial payload
            // cannot consume bytes of the next record.
            using (MemoryStream ms = new MemoryStream(data))
            using (BinaryReader bri = new BinaryReader(ms)) 
            {
                cwc.Name = ModelReader.ReadString(bri);
                cwc.StartTime = bri.ReadDouble();
                switch (typeName)
                {
                    //条件演算子とstring.Equals()との関係がよくわからんから、取りあえず名前はべた書きで
                    case "AutoTraceCameraWork":
                        // The BeatCount value is read only to advance the stream, since these
                        // types always report 8.
                        bri.ReadInt32();
                        String atName = ModelReader.ReadString(bri);
                        Boolean atLockFlag = bri.ReadBoolean();
                        CtVector3D atCamDiff = ModelReader.ReadVector3(bri);
                        CtVector3D atLastTarget = ModelReader.ReadVector3(bri);

                        cwc.CameraWork = new AutoTraceCameraWork(camCtrl, atName, atLockFlag, atCamDiff, atLastTarget);
                        break;
                    case "AutoTraceCameraWorkForMiniChar":
                        bri.ReadInt32();
                        String mcName = ModelReader.ReadString(bri);
                        Boolean mcLockFlag = bri.ReadBoolean();
                        CtVector3D mcCamDiff = ModelReader.ReadVector3(bri);
                        CtVector3D mcLastTarget = ModelReader.ReadVector3(bri);

                        cwc.CameraWork = new AutoTraceCameraWorkForMiniChar(camCtrl, mcName, mcLockFlag, mcCamDiff, mcLastTarget);
                        break;
                    case "LinearCameraWork":
                        int lcwBeatCount = bri.ReadInt32();
                        String lcwTargetName = ModelReader.ReadString(bri);
                        // Read to keep the stream aligned and then left unused.
                        CtVector3D lcwUseStart = ModelReader.ReadVector3(bri);
                        CtVector3D lcwUseEnd = ModelReader.ReadVector3(bri);
                        CtVector3D lcwStart = ModelReader.ReadVector3(bri);
                        CtVector3D lcwEnd = ModelReader.ReadVector3(bri);

                        LinearCameraWork lcw = new LinearCameraWork(camCtrl);
                        lcw.TargetBoneName = lcwTargetName;
                        lcw.StartPos = lcwStart;
                        lcw.EndPos = lcwEnd;
                        lcw.BeatCount = lcwBeatCount;
                        cwc.CameraWork = lcw;
                        break;
                    case "ParameterCameraWork":
                        ParameterCameraWork pcw = new ParameterCameraWork(camCtrl);
                        pcw.ReadFromBinary(bri);
                        cwc.CameraWork = pcw;
                        break;
                    default:
                        break;
                }
                // Each trailing block is read only if bytes remain, in the same order as
                // WriteToBinary writes them; mode and delay form one block.
                if (bri.BaseStream.Position < bri.BaseStream.Length)
                {
                    cwc.CameraWork.CameraEyeSightMode = (CameraWorkEyeSightMode)bri.ReadByte();
                    cwc.CameraWork.CameraEyeSightDelay = bri.ReadInt32();
                }
                if (bri.BaseStream.Position < bri.BaseStream.Length)
                {
                    cwc.StartBeatTime = bri.ReadDouble();
                }
                if (bri.BaseStream.Position < bri.BaseStream.Length)
                {
                    cwc.CameraWork.IsResetPosition = bri.ReadBoolean();
                }
                if (bri.BaseStream.Position < bri.BaseStream.Length)
                {
                    cwc.CameraWork.LerpWithMusicTime = bri.ReadBoolean();
                }
            }

            return cwc;
        }
    }
}
