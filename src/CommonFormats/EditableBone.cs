/*
 * Editable bone and material records used by an editor, with copy, clone and name-lookup helpers
 * and a text form. The text form is a begin tag line, whatever Api.SaveSettingParams emits, and an
 * end tag line. Two parameter classes each snapshot one subset of a bone: the trace target, or the
 * rotation constraints. The matching CopyFrom overloads apply that subset back. The two update
 * commands clone a list when they are constructed and again in Execute. Undo and Redo copy those
 * clones back into the live list's existing objects by index, so the list must keep its count and
 * order in between.
 */
using System;
using System.Collections.Generic;
using CTUtilCLR;

namespace Lanrovia.Common.CommonFormats
{
    [Serializable]
    public class ChEditableBoneTargetTrackParams
    {
        public int TraceTargetIndex = -1;
        public float[] TracePoint = new float[3];
        public float[] TraceTargetPoint = new float[3];

        public ChEditableBoneTargetTrackParams()
        { }


        /// <summary>
        /// Copies only the three trace-target fields; the arrays are copied so the snapshot does
        /// not alias the bone's arrays.
        /// </summary>
        public ChEditableBoneTargetTrackParams(ChEditableBone bone)
        {
            TraceTargetIndex = bone.TraceTargetIndex;
            Array.Copy(bone.TracePoint, TracePoint, 3);
            Array.Copy(bone.TraceTargetPoint, TraceTargetPoint, 3);
        }

    }

    [Serializable]
    public class ChEditableBoneConstrainRoteteParams
    {
        public ChBoneLocalAxisMode LocalAxisMode;
        public float[] ConstrainRoteteLower = new float[3];
        public float[] ConstrainRoteteUpper = new float[3];
        public bool[] IsUseConstrain = new bool[3];
        public float[] LocalAxisEuler = new float[3];

        public ChEditableBoneConstrainRoteteParams()
        { }


        /// <summary>
        /// Takes the axis mode and the four per-axis arrays; the LocalAxis quaternion is not part
        /// of this snapshot.
        /// </summary>
        public ChEditableBoneConstrainRoteteParams(ChEditableBone bone)
        {
            LocalAxisMode = bone.LocalAxisMode;
            Array.Copy(bone.ConstrainRoteteLower, ConstrainRoteteLower, 3);
            Array.Copy(bone.ConstrainRoteteUpper, ConstrainRoteteUpper, 3);
            Array.Copy(bone.IsUseConstrain, IsUseConstrain, 3);
            Array.Copy(bone.LocalAxisEuler, LocalAxisEuler, 3);
        }

    }

    public class ChEditableBone
    {
        /// <summary>
        /// Every axis starts with the full range -180 to 180, constraints off and a zero local-axis
        /// angle.
        /// </summary>
        public ChEditableBone()
        {
            this.ParentIndex = -1;
            for (int i = 0; i < 3; i++)
            {
                this.ConstrainRoteteLower[i] = -180.0F;
                this.ConstrainRoteteUpper[i] = 180.0F;
                this.IsUseConstrain[i] = false;
                this.LocalAxisEuler[i] = 0.0F;
            }
        }

        /// <summary>
        /// Copies every data field except IsHovered, IsSelected and CtBonePointer. Arrays are
        /// filled element by element, so this bone keeps its own arrays. A null Name on the source
        /// throws at Clone.
        /// </summary>
        public void CopyFrom(ChEditableBone rb)
        {
            this.Name = (string)rb.Name.Clone();
            this.BoneIndex = rb.BoneIndex;
            this.Type = rb.Type;
            this.ParentIndex = rb.ParentIndex;
            this.GrantParentIndex = rb.GrantParentIndex;
            this.GrantParentIndex2 = rb.GrantParentIndex2;
            this.GrantRate = rb.GrantRate;
            Array.Copy(rb.ConstrainRoteteLower, this.ConstrainRoteteLower, 3);
            Array.Copy(rb.ConstrainRoteteUpper, this.ConstrainRoteteUpper, 3);
            Array.Copy(rb.IsUseConstrain, this.IsUseConstrain, 3);
            this.LocalAxisMode = rb.LocalAxisMode;
            Array.Copy(rb.LocalAxisEuler, this.LocalAxisEuler, 3);
            this.LocalAxis = rb.LocalAxis;
            this.TraceTargetIndex = rb.TraceTargetIndex;
            Array.Copy(rb.TracePoint, this.TracePoint, 3);
            Array.Copy(rb.TraceTargetPoint, this.TraceTargetPoint, 3);
            this.PhysicsWeight = rb.PhysicsWeight;
            this.PhysicsLowPassWeight = rb.PhysicsLowPassWeight;
            this.IsRingTrace = rb.IsRingTrace;
            this.TraceRingRadius = rb.TraceRingRadius;
            Array.Copy(rb.TraceRingCenter, this.TraceRingCenter, 3);
            Array.Copy(rb.TraceRingDirection, this.TraceRingDirection, 3);
        }


        public void CopyFrom(ChEditableBoneTargetTrackParams rb)
        {
            this.TraceTargetIndex = rb.TraceTargetIndex;
            Array.Copy(rb.TracePoint, this.TracePoint, 3);
            Array.Copy(rb.TraceTargetPoint, this.TraceTargetPoint, 3);
        }

        public void CopyFrom(ChEditableBoneConstrainRoteteParams rb)
        {
            this.LocalAxisMode = rb.LocalAxisMode;
            Array.Copy(rb.ConstrainRoteteLower, this.ConstrainRoteteLower, 3);
            Array.Copy(rb.ConstrainRoteteUpper, this.ConstrainRoteteUpper, 3);
            Array.Copy(rb.IsUseConstrain, this.IsUseConstrain, 3);
            Array.Copy(rb.LocalAxisEuler, this.LocalAxisEuler, 3);
        }

        /// <summary>
        /// The clone comes from the default constructor, so its CtBonePointer is a zero pointer and
        /// its hover and selection flags are false.
        /// </summary>
        public ChEditableBone Clone()
        {
            ChEditableBone ret = new ChEditableBone();
            ret.CopyFrom(this);
            return ret;
        }

        public static List<ChEditableBone> CloneList(List<ChEditableBone> rbList)
        {
            List<ChEditableBone> ret = new List<ChEditableBone>();
            foreach (ChEditableBone rb in rbList)
            {
                ret.Add(rb.Clone());
            }
            return ret;
        }

        /// <summary>
        /// Pairs bones by index over dest.Count. A shorter src throws, and any extra src entries
        /// are ignored.
        /// </summary>
        public static void CopyList(List<ChEditableBone> dest, List<ChEditableBone> src)
        {
            int count = dest.Count;
            for (int i = 0; i < count; i++)
            {
                dest[i].CopyFrom(src[i]);
            }
        }

        /// <summary>
        /// Pairs bones by Name. If several src bones share a name, each is copied in turn and the
        /// last one wins. A dest bone with no match is left unchanged.
        /// </summary>
        public static void CopyListWithCheck(List<ChEditableBone> dest, List<ChEditableBone> src)
        {
            foreach (ChEditableBone target in dest)
            {
                foreach (ChEditableBone master in src)
                {
                    if (master.Name.Equals(target.Name))
                    {
                        target.CopyFrom(master);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first bone whose name matches exactly, or null.
        /// </summary>
        public static ChEditableBone GetByName(string name, List<ChEditableBone> src)
        {
            ChEditableBone ret = null;

            foreach (ChEditableBone rb in src)
            {
                if (rb.Name.Equals(name))
                {
                    ret = rb;
                    break;
                }
            }


            return ret;

        }

        public bool IsHovered;
        public bool IsSelected;

        private const string beginTag = "begin_editablebone";
        private const string endTag = "end_editablebone";

        public static string BeginTag
        {
            get { return beginTag; }
        }
        public void Write(System.IO.TextWriter tw)
        {
            tw.WriteLine(beginTag);

            Api.SaveSettingParams(this, tw, "EditableBone Write");

            tw.WriteLine(endTag);

        }
        /// <summary>
        /// Assumes the begin tag line has already been read. It skips blank lines and passes every
        /// other line unchanged to Api.LoadSettingParams. It stops at the end tag or, if there is
        /// none, at the end of the stream.
        /// </summary>
        public void Read(System.IO.TextReader tr)
        {
            while (tr.Peek() > (-1))
            {
                string readline = tr.ReadLine();

                if (string.IsNullOrEmpty(readline))
                    continue;

                // Trimming and lower-casing apply only to the end-tag test, so " END_EDITABLEBONE
                // " also ends the block.
                string nsline = readline.Trim().ToLower();

                if (endTag.Equals(nsline))
                {
                    break;
                }

                Api.LoadSettingParams(this, readline, "EditableBone Read");
            }



        }


        public string Name = "";
        public int BoneIndex;
        public ChBoneType Type;
        public int ParentIndex = -1;
        public int GrantParentIndex = -1;
        public float GrantRate;
        public float[] ConstrainRoteteLower = new float[3];
        public float[] ConstrainRoteteUpper = new float[3];
        public bool[] IsUseConstrain = new bool[3];
        public ChBoneLocalAxisMode LocalAxisMode;
        public float[] LocalAxisEuler = new float[3];
        public CtQuaternion LocalAxis;
        public int TraceTargetIndex = -1;
        public float[] TracePoint = new float[3];
        public float[] TraceTargetPoint = new float[3];
        public float PhysicsWeight = 1.0F;
        public float PhysicsLowPassWeight;
        public bool IsRingTrace;
        public float[] TraceRingCenter = new float[3];
        public float[] TraceRingDirection = new float[3];
        public float TraceRingRadius;
        /// <summary>
        /// Not copied by CopyFrom, so each bone keeps its own pointer.
        /// </summary>
        public IntPtr CtBonePointer = new IntPtr();
        public int GrantParentIndex2 = -1;
    }



    public class ChEditableMaterial
    {
        /// <summary>
        /// MaterialIndex, TextureName and IsSelected are not copied, so undo and redo leave them as
        /// they are.
        /// </summary>
        public void CopyFrom(ChEditableMaterial rb)
        {
            Name = (string)rb.Name.Clone();
            AmbientColor = rb.AmbientColor;
            DiffuseColor = rb.DiffuseColor;
            SpecularColor = rb.SpecularColor;
            SpecularPower = rb.SpecularPower;
            EdgeColor = rb.EdgeColor;
            EdgeWidth = rb.EdgeWidth;
            CullingType = rb.CullingType;
        }
        public ChEditableMaterial Clone()
        {
            ChEditableMaterial ret = new ChEditableMaterial();
            ret.CopyFrom(this);
            return ret;
        }

        public static List<ChEditableMaterial> CloneList(List<ChEditableMaterial> rbList)
        {
            List<ChEditableMaterial> ret = new List<ChEditableMaterial>();
            foreach (ChEditableMaterial rb in rbList)
            {
                ret.Add(rb.Clone());
            }
            return ret;
        }

        /// <summary>
        /// Index-based like the bone version: it walks dest.Count, and a shorter src throws.
        /// </summary>
        public static void CopyList(List<ChEditableMaterial> dest, List<ChEditableMaterial> src)
        {
            int count = dest.Count;
            for (int i = 0; i < count; i++)
            {
                dest[i].CopyFrom(src[i]);
            }
        }

        /// <summary>
        /// Name-based; with duplicate names in src, the last match overwrites.
        /// </summary>
        public static void CopyListWithCheck(List<ChEditableMaterial> dest, List<ChEditableMaterial> src)
        {
            foreach (ChEditableMaterial target in dest)
            {
                foreach (ChEditableMaterial master in src)
                {
                    if (master.Name.Equals(target.Name))
                    {
                        target.CopyFrom(master);
                    }
                }
            }
        }

        public static ChEditableMaterial GetByName(string name, List<ChEditableMaterial> src)
        {
            ChEditableMaterial ret = null;

            foreach (ChEditableMaterial rb in src)
            {
                if (rb.Name.Equals(name))
                {
                    ret = rb;
                    break;
                }
            }


            return ret;

        }

        public bool IsSelected;
        public int MaterialIndex;
        public string Name = "";
        public string TextureName = "";
        public System.Drawing.Color AmbientColor;
        public System.Drawing.Color DiffuseColor;
        public System.Drawing.Color SpecularColor;
        public float SpecularPower;
        public System.Drawing.Color EdgeColor;
        public float EdgeWidth;
        public byte CullingType;

        private const string beginTag = "begin_editablematerial";
        private const string endTag = "end_editablematerial";

        public static string BeginTag
        {
            get { return beginTag; }
        }
        public void Write(System.IO.TextWriter tw)
        {
            tw.WriteLine(beginTag);

            Api.SaveSettingParams(this, tw, "EditableBone Write");


            tw.WriteLine(endTag);
        }
        /// <summary>
        /// Same loop as the bone Read: the begin tag is assumed consumed, blank lines are skipped
        /// and a case-insensitive end tag stops it.
        /// </summary>
        public void Read(System.IO.TextReader tr)
        {
            while (tr.Peek() > (-1))
            {
                string readline = tr.ReadLine();

                if (string.IsNullOrEmpty(readline))
                    continue;

                string nsline = readline.Trim().ToLower();

                if (endTag.Equals(nsline))
                {
                    break;
                }

                Api.LoadSettingParams(this, readline, "EditableMaterial Read");
            }
        }
    }


    public class TorsaviaEditableBoneUpdate : ITorsaviaCommand
    {
        private List<ChEditableBone> targetBones;
        private List<ChEditableBone> beforeBones = new List<ChEditableBone>();

        private List<ChEditableBone> afterBones = new List<ChEditableBone>();


        /// <summary>
        /// The before snapshot is taken here, so the command must be built before the bones are
        /// edited. The live list itself is kept by reference.
        /// </summary>
        public TorsaviaEditableBoneUpdate(List<ChEditableBone> bones)
        {
            beforeBones = ChEditableBone.CloneList(bones);
            this.targetBones = bones;
        }

        /// <summary>
        /// Takes the after snapshot and must run after the edits and before any Redo. Without it,
        /// afterBones is empty and CopyList would index past it.
        /// </summary>
        public bool Execute()
        {
            afterBones = ChEditableBone.CloneList(targetBones);
            return true;
        }

        /// <summary>
        /// Writes the saved values into the existing bone objects, so other holders of those
        /// objects see the restored state.
        /// </summary>
        public bool Undo()
        {
            ChEditableBone.CopyList(this.targetBones, beforeBones);
            return true;
        }

        public bool Redo()
        {
            ChEditableBone.CopyList(this.targetBones, afterBones);
            return true;
        }
    }


    public class TorsaviaEditableMaterialUpdate : ITorsaviaCommand
    {
        private List<ChEditableMaterial> targetMaterials;
        private List<ChEditableMaterial> beforeMaterials = new List<ChEditableMaterial>();

        private List<ChEditableMaterial> afterMaterials = new List<ChEditableMaterial>();

        /// <summary>
        /// Same pattern as the bone command: build it before editing, call Execute after editing,
        /// and keep the list's count and order fixed.
        /// </summary>
        public TorsaviaEditableMaterialUpdate(List<ChEditableMaterial> bones)
        {
            beforeMaterials = ChEditableMaterial.CloneList(bones);
            this.targetMaterials = bones;
        }

        public bool Execute()
        {
            afterMaterials = ChEditableMaterial.CloneList(targetMaterials);
            return true;
        }

        public bool Undo()
        {
            ChEditableMaterial.CopyList(targetMaterials, beforeMaterials);
            return true;
        }

        public bool Redo()
        {
            ChEditableMaterial.CopyList(targetMaterials, afterMaterials);
            return true;
        }
    }
}
