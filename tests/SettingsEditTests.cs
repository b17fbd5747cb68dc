/*
 * Tests the editing helpers for model tune settings. It covers copying a loaded setting onto the
 * model's rigid body, joint, bone and material lists, deep cloning, lookup by name, reading tune
 * text, and the undoable update commands. When the list counts differ, the copy helpers pair
 * entries by name; when the counts agree, they also check that each pair matches.
 */
using System.Collections.Generic;
using System.Linq;
using Lanrovia.Common.CommonFormats;
using Xunit;

namespace Lanrovia.Common.Tests.Settings
{
    public class SettingsEditTests
    {
        /// <summary>
        /// Short builders that set only the name and the one field each test reads back.
        /// </summary>
        static ChRigidBody Body(string name, int bone) { return new ChRigidBody { Name = name, relBoneIndex = bone }; }
        static ChSpringJoint Joint(string name, int b) { return new ChSpringJoint { Name = name, RigidBodyB = b }; }

        [Fact]
        public void LoadedTuneSettingIsCopiedOntoModelListsByName()
        {
            // The loaded setting has one entry per list, so against the longer model lists each
            // value must land on the entry with the same name.
            var loaded = new ChModelTuneSetting(null, new List<ChRigidBody> { Body("hair", 5) }, new List<ChSpringJoint> { Joint("j", 7) },
                new List<ChEditableBone> { new ChEditableBone { Name = "head", GrantRate = 0.5f } },
                new List<ChEditableMaterial> { new ChEditableMaterial { Name = "skin", EdgeWidth = 2 } }, new List<ChCameraBarrier>());
            var bodies = new List<ChRigidBody> { Body("skirt", 1), Body("hair", 2) };
            var joints = new List<ChSpringJoint> { Joint("k", 1), Joint("j", 2) };
            var bones = new List<ChEditableBone> { new ChEditableBone { Name = "arm" }, new ChEditableBone { Name = "head" } };
            var materials = new List<ChEditableMaterial> { new ChEditableMaterial { Name = "skin" } };

            ChRigidBody.CopyListWithCheck(bodies, loaded.Bodys);
            ChSpringJoint.CopyListWithCheck(joints, loaded.Joints);
            ChEditableBone.CopyListWithCheck(bones, loaded.Bones);
            ChEditableMaterial.CopyListWithCheck(materials, loaded.Materials);

            // Counts differ for bodies and joints, so the copy goes by name: only hair and j
            // change, while skirt and k keep 1.
            Assert.Equal(new[] { 1, 5 }, bodies.Select(b => b.relBoneIndex));
            Assert.Equal(new[] { 1, 7 }, joints.Select(j => j.RigidBodyB));
            // Arm has no match and keeps 0; head takes 0.5.
            Assert.Equal(new[] { 0f, 0.5f }, bones.Select(b => b.GrantRate));
            Assert.Equal(2f, materials[0].EdgeWidth);
            Assert.Same(bodies[1], ChRigidBody.GetByName("hair", bodies));
            Assert.Same(joints[1], ChSpringJoint.GetByName("j", joints));
            Assert.Same(bones[1], ChEditableBone.GetByName("head", bones));
            Assert.Same(materials[0], ChEditableMaterial.GetByName("skin", materials));
            Assert.Null(ChRigidBody.GetByName("none", bodies));
            Assert.Null(ChEditableBone.GetByName("none", bones));
        }

        [Fact]
        public void EqualCountsCopyByIndexOnlyWhereTheEntriesMatch()
        {
            var bodies = new List<ChRigidBody> { Body("a", 0), Body("b", 0) };
            // With equal counts, a has no source named a and keeps 0, while b matches and takes 2.
            ChRigidBody.CopyListWithCheck(bodies, new List<ChRigidBody> { Body("x", 1), Body("b", 2) });
            Assert.Equal(new[] { 0, 2 }, bodies.Select(b => b.relBoneIndex));

            var joints = new List<ChSpringJoint> { Joint("j", 0), Joint("k", 0) };
            var src = new List<ChSpringJoint> { Joint("j", 0), Joint("k", 0) };
            src[0].RigidBodyA = 3;
            src[0].Position[0] = 1;
            src[1].Position[0] = 2;
            // The first source joint also differs in RigidBodyA, and its Position is not copied,
            // so a match takes more than the name.
            ChSpringJoint.CopyListWithCheck(joints, src);
            Assert.Equal(new[] { 0f, 2f }, joints.Select(j => j.Position[0]));

            var bones = new List<ChEditableBone> { new ChEditableBone { Name = "a" }, new ChEditableBone { Name = "b" } };
            ChEditableBone.CopyListWithCheck(bones, new List<ChEditableBone> { new ChEditableBone { Name = "b", BoneIndex = 4 }, new ChEditableBone { Name = "a", BoneIndex = 3 } });
            // The names are in the other order here, yet each bone takes the index from the source
            // entry of its own name: a gets 3 and b gets 4.
            Assert.Equal(new[] { 3, 4 }, bones.Select(b => b.BoneIndex));
        }

        [Fact]
        public void ClonesAreDeepAndCopyListGoesByIndex()
        {
            var body = Body("a", 1);
            body.Position[0] = 1;
            var bodyClone = ChRigidBody.CloneList(new List<ChRigidBody> { body })[0];
            var joint = Joint("j", 1);
            joint.SpringRotate[2] = 1;
            var jointClone = ChSpringJoint.CloneList(new List<ChSpringJoint> { joint })[0];
            var bone = new ChEditableBone { Name = "b", TraceRingRadius = 2 };
            bone.TraceRingCenter[1] = 1;
            var boneClone = ChEditableBone.CloneList(new List<ChEditableBone> { bone })[0];
            var material = new ChEditableMaterial { Name = "m", DiffuseColor = System.Drawing.Color.Red };
            var materialClone = ChEditableMaterial.CloneList(new List<ChEditableMaterial> { material })[0];
            // The originals change after cloning, and every clone must keep the old values.
            body.Position[0] = joint.SpringRotate[2] = bone.TraceRingCenter[1] = 9;

            Assert.Equal((1f, 1), (bodyClone.Position[0], bodyClone.relBoneIndex));
            Assert.Equal((1f, 1), (jointClone.SpringRotate[2], jointClone.RigidBodyB));
            Assert.Equal((1f, 2f), (boneClone.TraceRingCenter[1], boneClone.TraceRingRadius));
            Assert.Equal(System.Drawing.Color.Red, materialClone.DiffuseColor);

            var dest = new List<ChRigidBody> { Body("x", 0) };
            // CopyList pairs by index and overwrites the name too, so x becomes a and takes the 9
            // set above.
            ChRigidBody.CopyList(dest, new List<ChRigidBody> { body });
            Assert.Equal(("a", 9f), (dest[0].Name, dest[0].Position[0]));
            var destBones = new List<ChEditableBone> { new ChEditableBone() };
            ChEditableBone.CopyList(destBones, new List<ChEditableBone> { bone });
            Assert.Equal("b", destBones[0].Name);
        }

        [Theory]
        [InlineData("TuneSetting\nIsEnableAutoSettingRead\tTrue\nbegin_chrigidbody\nName\ta\nend_chrigidbody\n", 1, true)]
        [InlineData("Other\nIsEnableAutoSettingRead\tTrue\nbegin_chrigidbody\nName\ta\nend_chrigidbody\n", 0, false)]
        public void LoadTuneSettingNeedsItsFirstLine(string text, int bodies, bool auto)
        {
            // Passing null for every list still leaves Bodys and Joints as empty lists, as the
            // counts show.
            var setting = new ChModelTuneSetting(null, null, null, null, null, null);
            setting.LoadTuneSetting(new System.IO.StringReader(text));
            // With TuneSetting as the first line, the body and the flag are read. With any other
            // first line, nothing after it is taken.
            Assert.Equal((bodies, auto, 0), (setting.Bodys.Count, setting.IsEnableAutoSettingRead, setting.Joints.Count));
        }

        /// <summary>
        /// The smallest pinnable object, used for the pin commands.
        /// </summary>
        class Pin : CmIPinnable { public bool IsPinned { get; set; } }

        [Fact]
        public void UpdateCommandsUndoAndRedoTheChange()
        {
            var bodies = new List<ChRigidBody> { Body("b", 1) };
            var joints = new List<ChSpringJoint> { Joint("j", 1) };
            var bones = new List<ChEditableBone> { new ChEditableBone { Name = "n", GrantRate = 1 } };
            var materials = new List<ChEditableMaterial> { new ChEditableMaterial { Name = "m", EdgeWidth = 1 } };
            var pins = new List<CmIPinnable> { new Pin(), new Pin { IsPinned = true } };
            var single = new Pin();
            // Each command is built before the edits below, so it records the old values. Undo
            // returns to those values, and Redo returns to the values present at Execute.
            ITorsaviaCommand[] commands = { new TorsaviaRigidBodyUpdate(bodies), new TorsaviaSpringJoingUpdate(joints),
                new TorsaviaEditableBoneUpdate(bones), new TorsaviaEditableMaterialUpdate(materials), new UpdatePinCommand(pins), new UpdatePinCommand(single) };
            System.Func<object> state = () => (bodies[0].relBoneIndex, bodies[0].Position[1], joints[0].RigidBodyB, bones[0].GrantRate,
                materials[0].EdgeWidth, pins[0].IsPinned, pins[1].IsPinned, single.IsPinned);

            bodies[0].relBoneIndex = joints[0].RigidBodyB = 2;
            bodies[0].Position[1] = bones[0].GrantRate = materials[0].EdgeWidth = 2;
            pins[0].IsPinned = single.IsPinned = true;
            pins[1].IsPinned = false;
            // Every call must report success.
            Assert.All(commands, c => Assert.True(c.Execute()));
            Assert.All(commands, c => Assert.True(c.Undo()));
            // Back to the values the lists had when the commands were built: 1, 0, 1, 1, 1 and the
            // pins' original flags.
            Assert.Equal((1, 0f, 1, 1f, 1f, false, true, false), state());
            Assert.All(commands, c => Assert.True(c.Redo()));
            // Redo brings back the edits made between building and executing.
            Assert.Equal((2, 2f, 2, 2f, 2f, true, false, true), state());
        }
    }
}
