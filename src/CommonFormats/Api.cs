/*
 * Holds the editable physics parameters of a model, rigid bodies and spring joints, with value
 * copy, clone and list-sync helpers, plus undo commands that snapshot a list before and after an
 * edit. Each record writes itself as a block between a begin tag and an end tag. The field lines
 * inside a block are produced by Api.SaveSettingParams and parsed by Api.LoadSettingParams.
 * ChModelTuneSetting gathers bodies, joints, bones, materials and camera barriers and reads or
 * writes them as one text file headed by the line TuneSetting. On reading, it hands each block to
 * the matching record's Read according to its lowercase begin tag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using Lanrovia.Common.DataManager;

namespace Lanrovia.Common.CommonFormats
{
    /// <summary>
    /// TorsaviaRigidBody時に使用するパラメータ
    /// </summary>
    public class ChRigidBody
    {
        /// <summary>
        /// Both tags are lowercase because Read and LoadTuneSetting compare them with trimmed,
        /// lowercased input lines, so a line End_ChRigidBody in a file still closes the block.
        /// </summary>
        private const string beginTag = "begin_chrigidbody";
        private const string endTag = "end_chrigidbody";

        public string Name = "";
        public int relBoneIndex;
        public uint Filter;
        public uint Mask;
        public ChRigidBodyShapeType ShapeType;
        /// <summary>
        /// ShapeParam, Position and Rotate are three-element arrays; CopyFrom copies exactly three
        /// elements into the existing arrays, so replacing one with a shorter array makes copying
        /// throw.
        /// </summary>
        public float[] ShapeParam = new float[3];
        public float[] Position = new float[3];
        public float[] Rotate = new float[3];
        public float Weight;
        public float PositionDim;
        public float RotateDim;
        public float Recoil;
        public float Friction;
        public byte Type;
        /// <summary>
        /// NativeObject, IsSelected and IsHovered are not touched by CopyFrom, so an undo or list
        /// copy keeps each target's native handle and selection state.
        /// </summary>
        public IntPtr NativeObject = new IntPtr(0);
        public bool IsSelected;
        public bool IsHovered;

        /// <summary>
        /// 参照のコピー
        /// </summary>
        /// <param name="rb"></param>
        public void CopyFrom(ChRigidBody rb)
        {
            // Values are copied into this instance's own arrays instead of sharing the source's
            // arrays, so later edits to rb do not show up here; rb.Name must not be null.
            this.Name = (string)rb.Name.Clone();
            this.relBoneIndex = rb.relBoneIndex;
            this.Filter = rb.Filter;
            this.Mask = rb.Mask;
            this.ShapeType = rb.ShapeType;
            Array.Copy(rb.ShapeParam, this.ShapeParam, 3);
            Array.Copy(rb.Position, this.Position, 3);
            Array.Copy(rb.Rotate, this.Rotate, 3);
            this.Weight = rb.Weight;
            this.PositionDim = rb.PositionDim;
            this.RotateDim = rb.RotateDim;
            this.Recoil = rb.Recoil;
            this.Friction = rb.Friction;
            this.Type = rb.Type;
        }

        /// <summary>
        /// オブジェクトのディープコピー
        /// </summary>
        /// <returns></returns>
        public ChRigidBody Clone()
        {
            // Starting from a new instance gives the clone its own arrays; its NativeObject stays
            // zero and its selection flags stay false.
            ChRigidBody clone = new ChRigidBody();
            clone.CopyFrom(this);
            return clone;
        }

        /// <summary>
        /// リストのディープコピー
        /// </summary>
        /// <returns></returns>
        public static List<ChRigidBody> CloneList(List<ChRigidBody> rbList)
        {
            // Both the list and its elements are new, so changing a clone never alters an item of
            // rbList.
            List<ChRigidBody> ret = new List<ChRigidBody>();
            foreach (ChRigidBody rb in rbList)
            {
                ret.Add(rb.Clone());
            }
            return ret;
        }

        /// <summary>
        /// Pairs items by position and walks dest, so src needs at least dest.Count items; extra
        /// src items are ignored and dest keeps its object identities.
        /// </summary>
        public static void CopyList(List<ChRigidBody> dest, List<ChRigidBody> src)
        {
            for (int i = 0; i < dest.Count; i++)
            {
                dest[i].CopyFrom(src[i]);
            }
        }

        public static void CopyListWithCheck(List<ChRigidBody> dest, List<ChRigidBody> src)
        {
            // With differing counts, each dest item takes the values of the first src item with
            // the same name and stays as it is when none matches. With equal counts, items pair by
            // index and copy only when the names at that index agree. For example dest [A,B] with
            // src [B,A] copies nothing, while src [A,B,C] copies A and B by name.
            if (dest.Count != src.Count)
            {
                for (int i = 0; i < dest.Count; i++)
                {
                    ChRigidBody body = src.Find(rb => { return rb.Name.Equals(dest[i].Name); });
                    if (body != null)
                    {
                        dest[i].CopyFrom(body);
                    }
                }
            }
            else
            {
                for (int i = 0; i < dest.Count; i++)
                {
                    if (src[i].Name.Equals(dest[i].Name))
                    {
                        dest[i].CopyFrom(src[i]);
                    }
                }
            }
        }


        /// <summary>
        /// Linear search returning the first item whose name equals name exactly, case-sensitive,
        /// or null when none does.
        /// </summary>
        public static ChRigidBody GetByName(string name, List<ChRigidBody> src)
        {
            ChRigidBody ret = null;
            foreach (ChRigidBody t in src)
            {
                if (t.Name.Equals(name))
                {
                    ret = t;
                    break;
                }
            }
            return ret;
        }

        public static string BeginTag { get { return beginTag; } }

        /// <summary>
        /// Writes the begin tag, then the field lines Api.SaveSettingParams produces for this
        /// object, then the end tag, which is the layout Read consumes.
        /// </summary>
        public void Write(TextWriter tw)
        {
            tw.WriteLine(beginTag);
            Api.SaveSettingParams(this, tw, "ChRigidBody Write");
            tw.WriteLine(endTag);
        }

        /// <summary>
        /// Expects the caller to have consumed the begin tag already; reads until the end tag or
        /// the end of the stream, whichever comes first, and consumes the end tag line.
        /// </summary>
        public void Read(TextReader tr)
        {
            while (tr.Peek() > -1)
            {
                string line = tr.ReadLine();
                if (!string.IsNullOrEmpty(line))
                {
                    // Empty lines are skipped; every other line that is not the end tag is passed
                    // untrimmed to Api.LoadSettingParams to set a field of this object.
                    string lower = line.Trim().ToLower();
                    if (endTag.Equals(lower))
                    {
                        break;
                    }
                    Api.LoadSettingParams(this, line, "ChRigidBody Read");
                }
            }
        }

    }

    /// <summary>
    /// TorsaviaSpringJoint用パラメータ
    /// </summary>
    public class ChSpringJoint
    {
        private const string beginTag = "begin_chspringjoint";
        private const string endTag = "end_chspringjoint";

        public string Name = "";
        /// <summary>
        /// The equal-count path of CopyListWithCheck also requires RigidBodyA and RigidBodyB to
        /// match before copying a joint.
        /// </summary>
        public int RigidBodyA;
        public int RigidBodyB;
        public float[] Position = new float[3];
        public float[] Rotate = new float[3];
        public float[] ConstrainPosition1 = new float[3];
        public float[] ConstrainPosition2 = new float[3];
        public float[] ConstrainRotate1 = new float[3];
        public float[] ConstrainRotate2 = new float[3];
        public float[] SpringPosition = new float[3];
        public float[] SpringRotate = new float[3];
        public float[] DampingPosition = new float[3];
        public float[] DampingRotate = new float[3];
        public IntPtr NativeObject = new IntPtr(0);
        public bool IsSelected;
        public bool IsHovered;

        /// <summary>
        /// Same value copy as ChRigidBody.CopyFrom: all ten three-element arrays are copied element
        /// by element into this joint's own arrays, and NativeObject, IsSelected and IsHovered stay
        /// untouched.
        /// </summary>
        public void CopyFrom(ChSpringJoint rb)
        {
            this.Name = (string)rb.Name.Clone();
            this.RigidBodyA = rb.RigidBodyA;
            this.RigidBodyB = rb.RigidBodyB;
            Array.Copy(rb.Position, this.Position, 3);
            Array.Copy(rb.Rotate, this.Rotate, 3);
            Array.Copy(rb.ConstrainPosition1, this.ConstrainPosition1, 3);
            Array.Copy(rb.ConstrainPosition2, this.ConstrainPosition2, 3);
            Array.Copy(rb.ConstrainRotate1, this.ConstrainRotate1, 3);
            Array.Copy(rb.ConstrainRotate2, this.ConstrainRotate2, 3);
            Array.Copy(rb.SpringPosition, this.SpringPosition, 3);
            Array.Copy(rb.SpringRotate, this.SpringRotate, 3);
            Array.Copy(rb.DampingPosition, this.DampingPosition, 3);
            Array.Copy(rb.DampingRotate, this.DampingRotate, 3);
        }

        public ChSpringJoint Clone()
        {
            ChSpringJoint clone = new ChSpringJoint();
            clone.CopyFrom(this);
            return clone;
        }

        /// <summary>
        /// リストのディープコピー
        /// </summary>
        /// <returns></returns>
        public static List<ChSpringJoint> CloneList(List<ChSpringJoint> rbList)
        {
            List<ChSpringJoint> ret = new List<ChSpringJoint>();
            foreach (ChSpringJoint rb in rbList)
            {
                ret.Add(rb.Clone());
            }
            return ret;
        }

        /// <summary>
        /// Same precondition as ChRigidBody.CopyList: src must hold at least dest.Count items,
        /// paired by position.
        /// </summary>
        public static void CopyList(List<ChSpringJoint> dest, List<ChSpringJoint> src)
        {
            for (int i = 0; i < dest.Count; i++)
            {
                dest[i].CopyFrom(src[i]);
            }
        }

        /// <summary>
        /// Like the rigid body version, but with equal counts a joint copies only when name,
        /// RigidBodyA and RigidBodyB all agree at that index; with differing counts only the name
        /// is matched.
        /// </summary>
        public static void CopyListWithCheck(List<ChSpringJoint> dest, List<ChSpringJoint> src)
        {
            if (dest.Count != src.Count)
            {
                for (int i = 0; i < dest.Count; i++)
                {
                    ChSpringJoint body = src.Find(rb => { return rb.Name.Equals(dest[i].Name); });
                    if (body != null)
                    {
                        dest[i].CopyFrom(body);
                    }
                }
            }
            else
            {
                for (int i = 0; i < dest.Count; i++)
                {
                    if (src[i].Name.Equals(dest[i].Name) && src[i].RigidBodyA == dest[i].RigidBodyA && src[i].RigidBodyB == dest[i].RigidBodyB)
                    {
                        dest[i].CopyFrom(src[i]);
                    }
                }
            }
        }


        public static ChSpringJoint GetByName(string name, List<ChSpringJoint> src)
        {
            ChSpringJoint ret = null;
            foreach (ChSpringJoint t in src)
            {
                if (t.Name.Equals(name))
                {
                    ret = t;
                    break;
                }
            }
            return ret;
        }
        public static string BeginTag { get { return beginTag; } }
        public void Write(TextWriter tw)
        {
            tw.WriteLine(beginTag);
            Api.SaveSettingParams(this, tw, "ChSpringJoint Write");
            tw.WriteLine(endTag);
        }

        /// <summary>
        /// Same block reading as ChRigidBody.Read, stopping at end_chspringjoint or the end of the
        /// stream.
        /// </summary>
        public void Read(TextReader tr)
        {
            while (tr.Peek() > -1)
            {
                string line = tr.ReadLine();
                if (!string.IsNullOrEmpty(line))
                {
                    string lower = line.Trim().ToLower();
                    if (endTag.Equals(lower))
                    {
                        break;
                    }
                    Api.LoadSettingParams(this, line, "ChSpringJoint Read");
                }
            }
        }
    }

    /// <summary>
    /// undo用shapeアップデートclass
    /// </summary>
    public class TorsaviaRigidBodyUpdate : ITorsaviaCommand
    {
        /// <summary>
        /// targetBodys is the live list being edited; the before and after lists hold independent
        /// clones, so later edits to the live list do not alter the snapshots.
        /// </summary>
        List<ChRigidBody> targetBodys;
        List<ChRigidBody> beforeBodys = new List<ChRigidBody>();
        List<ChRigidBody> afterBodys = new List<ChRigidBody>();
        /// <summary>
        /// The before snapshot is taken here, so the command has to be built before the edit is
        /// applied.
        /// </summary>
        public TorsaviaRigidBodyUpdate(List<ChRigidBody> body)
        {
            beforeBodys = ChRigidBody.CloneList(body);
            targetBodys = body;
        }

        public bool Execute()
        {
            // Only records the after state, so it must be called once the edit has been made to
            // targetBodys.
            afterBodys = ChRigidBody.CloneList(targetBodys);
            return true;
        }

        public bool Undo()
        {
            // Writes snapshot values back into the existing body objects rather than replacing
            // them, so references held elsewhere and native handles stay valid; the live list must
            // not have grown beyond the snapshot's count.
            ChRigidBody.CopyList(targetBodys, beforeBodys);
            return true;
        }

        public bool Redo()
        {
            ChRigidBody.CopyList(targetBodys, afterBodys);
            return true;
        }
    }

    /// <summary>
    /// undo用shapeアップデートclass
    /// </summary>
    public class TorsaviaSpringJoingUpdate : ITorsaviaCommand
    {
        List<ChSpringJoint> targetJoints;
        List<ChSpringJoint> beforeJoints = new List<ChSpringJoint>();
        List<ChSpringJoint> afterJoints = new List<ChSpringJoint>();
        /// <summary>
        /// Same snapshot pattern as TorsaviaRigidBodyUpdate: build before the edit, call Execute
        /// after it, and Undo and Redo copy values into the existing joint objects.
        /// </summary>
        public TorsaviaSpringJoingUpdate(List<ChSpringJoint> body)
        {
            beforeJoints = ChSpringJoint.CloneList(body);
            targetJoints = body;
        }

        public bool Execute()
        {
            afterJoints = ChSpringJoint.CloneList(targetJoints);
            return true;
        }

        public bool Undo()
        {
            ChSpringJoint.CopyList(targetJoints, beforeJoints);
            return true;
        }

        public bool Redo()
        {
            ChSpringJoint.CopyList(targetJoints, afterJoints);
            return true;
        }
    }

    /// <summary>
    /// Lanrovia guiを呼ぶ：
    /// Moostaのものが呼ばれる
    /// Torsaviaの呼ぶパラメータを保持している
    /// </summary>
    public class ChModelTuneSetting
    {
        /// <summary>
        /// When passed to the first constructor, these lists are shared with the caller;
        /// LoadTuneSetting replaces all five with new lists.
        /// </summary>
        public List<ChRigidBody> Bodys;
        public List<ChSpringJoint> Joints;
        public List<ChEditableBone> Bones;
        public List<ChEditableMaterial> Materials;

        public List<ChCameraBarrier> CameraBarriers;

        public bool IsEnableAutoSettingRead;
        /// <summary>
        /// Only the first constructor sets Content; while it is null, SaveTuneSetting writes no
        /// ContentName, ContentFileName or IsEnableAutoSettingRead lines.
        /// </summary>
        public ILanroviaContentObject Content;

        public ChModelTuneSetting(ILanroviaContentObject content, List<ChRigidBody> bodys, List<ChSpringJoint> joints, List<ChEditableBone> bones, List<ChEditableMaterial> materials, List<ChCameraBarrier> camerabarriers)
        {
            this.Content = content;
            this.Bodys = bodys;
            this.Joints = joints;
            this.Bones = bones;
            this.Materials = materials;
            this.CameraBarriers = camerabarriers;
        }

        /// <summary>
        /// Content stays null here, so saving an instance loaded this way omits the content and
        /// auto-setting lines.
        /// </summary>
        public ChModelTuneSetting(string fileName)
        {
            using (StreamReader sr = new StreamReader(fileName))
            {

                LoadTuneSetting(sr);
            }
        }

        public void SaveTuneSetting(string fileName)
        {
            // Creates a missing parent directory first so the StreamWriter can open the path; a
            // bare file name has an empty directory and skips this.
            string dir = System.IO.Path.GetDirectoryName(fileName);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            using (StreamWriter sw = new StreamWriter(fileName))
            {
                SaveTuneSetting(sw);
            }
        }

        public void LoadTuneSetting(TextReader tr)
        {
            // All lists are replaced before anything is read, so a wrong header or a failed read
            // leaves empty lists rather than earlier data.
            Joints = new List<ChSpringJoint>();
            Bodys = new List<ChRigidBody>();
            Bones = new List<ChEditableBone>();
            Materials = new List<ChEditableMaterial>();
            CameraBarriers = new List<ChCameraBarrier>();
            try
            {

                // After trimming, the first line must be TuneSetting, otherwise the method returns
                // with empty lists. On an empty stream ReadLine returns null, the exception is
                // logged, and the loop below finds nothing to read.
                if (!tr.ReadLine().Trim().Equals("TuneSetting"))
                {
                    return;
                }
            }
            catch (System.Exception ex)
            {
                LanroviaErrorManager.WriteError("LoadTuneSetting FirstLine", ex);
            }
            while (tr.Peek() > -1)
            {
                // Errors are caught per line, so a bad line is logged and reading goes on with the
                // next one.
                try
                {

                    string line = tr.ReadLine();
                    if (string.IsNullOrEmpty(line)) continue;
                    if (line.Length < 1) continue;
                    // Only a '#' in the very first column marks a comment; an indented '#' line is
                    // not skipped.
                    if (line[0] == '#') continue;

                    string lower = line.Trim().ToLower();

                    // A matched begin tag hands the reader to that record's Read, which consumes
                    // lines up to its end tag, so the block's lines never reach this loop.
                    if (lower.Equals(ChRigidBody.BeginTag))
                    {
                        ChRigidBody rb = new ChRigidBody();
                        rb.Read(tr);
                        this.Bodys.Add(rb);
                    }
                    else if (lower.Equals(ChSpringJoint.BeginTag))
                    {
                        ChSpringJoint rb = new ChSpringJoint();
                        rb.Read(tr);
                        this.Joints.Add(rb);
                    }
                    else if (lower.Equals(ChEditableBone.BeginTag))
                    {
                        ChEditableBone rb = new ChEditableBone();
                        rb.Read(tr);
                        this.Bones.Add(rb);
                    }
                    else if (lower.Equals(ChEditableMaterial.BeginTag))
                    {
                        ChEditableMaterial mt = new ChEditableMaterial();
                        mt.Read(tr);
                        this.Materials.Add(mt);
                    }
                    else if (lower.Equals(ChCameraBarrier.BeginTag))
                    {
                        ChCameraBarrier mt = new ChCameraBarrier();
                        mt.Read(tr);
                        this.CameraBarriers.Add(mt);
                    }
                    else
                    {
                        // Any other line is a tab-separated key and value. Only
                        // IsEnableAutoSettingRead with exactly two fields is applied, so
                        // ContentName and ContentFileName lines are read and ignored. A value
                        // bool.Parse cannot read throws and is logged by the catch below.
                        string[] words = line.Split('\t');
                        if (words.Length == 0) continue;
                        if (words[0].Equals("IsEnableAutoSettingRead") && words.Length == 2)
                        {
                            this.IsEnableAutoSettingRead = bool.Parse(words[1]);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LanroviaErrorManager.WriteError("LoadTuneSetting", ex);
                }
            }
        }

        public void SaveTuneSetting(TextWriter tw)
        {
            // Nothing is written, not even the header, when Joints or Bodys is null; Bones,
            // Materials and CameraBarriers must be non-null, since they are enumerated without a
            // check.
            if (Joints == null || Bodys == null) return;
            tw.WriteLine("TuneSetting");

            if (this.Content != null)
            {
                tw.WriteLine("ContentName\t{0}", this.Content.ContentName);
                tw.WriteLine("ContentFileName\t{0}", this.Content.ContentFileName);
                tw.WriteLine("IsEnableAutoSettingRead\t{0}", this.IsEnableAutoSettingRead);
            }
            // Sections go out as bodies, joints, bones, materials, then camera barriers.
            // LoadTuneSetting dispatches by tag, so reading does not depend on this order, but it
            // keeps the order of items within each kind.
            foreach (ChRigidBody rb in Bodys)
            {
                rb.Write(tw);
            }
            foreach (ChSpringJoint rb in Joints)
            {
                rb.Write(tw);
            }
            foreach (ChEditableBone rb in Bones)
            {
                rb.Write(tw);
            }
            foreach (ChEditableMaterial rb in Materials)
            {
                rb.Write(tw);
            }
            foreach (ChCameraBarrier rb in CameraBarriers)
            {
                rb.Write(tw);
            }
        }


    }
}
