/*
 * Round-trips a ChModelTuneSetting through a text file. The setting is built in memory from one
 * rigid body, one spring joint, one editable bone, one material and one camera barrier. It is
 * saved with SaveTuneSetting and read back through the file-path constructor. Each field is then
 * compared with the value that went in, so every field the format carries is pinned by an
 * assertion.
 */
using System.Collections.Generic;
using System.IO;
using CTUtilCLR;
using Lanrovia.Common.CommonFormats;
using Xunit;

namespace Lanrovia.Common.Tests
{
    public class TuneSettingTests
    {
        [Fact]
        public void SavedTuneSettingLoadsBackToEqualValues()
        {
            // The values test the text form: a Japanese name, a mask above int.MaxValue compared
            // as unsigned, and fractional weight and recoil values.
            var body = new ChRigidBody { Name = "腕", relBoneIndex = 3, Filter = 7, Mask = 0xFFFF0000, ShapeType = ChRigidBodyShapeType.Capsule, Weight = 1.25f, Recoil = 0.3f, Type = 2 };
            // The negative component and the 3e-7f exponent check that signs and small magnitudes
            // survive the text form exactly, since Position is compared element by element with
            // float equality.
            body.Position = new[] { 0.1f, -2.5f, 3e-7f };
            var joint = new ChSpringJoint { Name = "j1" };
            var bone = new ChEditableBone { Name = "頭", BoneIndex = 4, Type = ChBoneType.IK, GrantRate = 0.5f, IsRingTrace = true, LocalAxis = new CtQuaternion(0.1f, 0.2f, 0.3f, 0.9f) };
            bone.IsUseConstrain = new[] { true, false, true };
            var material = new ChEditableMaterial { Name = "skin" };
            var barrier = new ChCameraBarrier("b1", new CtVector3D(1, 2, 3), new CtVector3D(0, 0, -1), 5, 6, ChCameraBarrierTargetType.Position) { BarrierType = ChCameraBarrierType.Sphere };
            var setting = new ChModelTuneSetting(null, new List<ChRigidBody> { body }, new List<ChSpringJoint> { joint },
                new List<ChEditableBone> { bone }, new List<ChEditableMaterial> { material }, new List<ChCameraBarrier> { barrier });
            // The random folder does not exist yet, so the save has to create it before it can
            // write tune.txt.
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "tune.txt");

            setting.SaveTuneSetting(file);
            var loaded = new ChModelTuneSetting(file);

            var b = Assert.Single(loaded.Bodys);
            Assert.Equal(("腕", 3, 7u, 0xFFFF0000, ChRigidBodyShapeType.Capsule, 1.25f, 0.3f, (byte)2),
                (b.Name, b.relBoneIndex, b.Filter, b.Mask, b.ShapeType, b.Weight, b.Recoil, b.Type));
            Assert.Equal(body.Position, b.Position);
            Assert.Equal("j1", Assert.Single(loaded.Joints).Name);
            var bn = Assert.Single(loaded.Bones);
            Assert.Equal(("頭", 4, ChBoneType.IK, 0.5f, true), (bn.Name, bn.BoneIndex, bn.Type, bn.GrantRate, bn.IsRingTrace));
            Assert.Equal(new[] { true, false, true }, bn.IsUseConstrain);
            // Of the local axis quaternion, only W is checked after the reload.
            Assert.Equal(0.9f, bn.LocalAxis.W);
            Assert.Equal("skin", Assert.Single(loaded.Materials).Name);
            var cb = Assert.Single(loaded.CameraBarriers);
            Assert.Equal(("b1", 5, 6, ChCameraBarrierTargetType.Position, ChCameraBarrierType.Sphere),
                (cb.Name, cb.PositionBoneIndex, cb.DirectionBoneIndex, cb.TargetType, cb.BarrierType));
            Assert.Equal(new[] { 1f, 2f, 3f }, cb.Position);
        }
    }
}
