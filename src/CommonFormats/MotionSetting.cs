/*
 * Records a named selection of motions as a list of chosen packs, a set of chosen motion leaves
 * and a flag. The active motions are the leaves that are in the set and also belong to a chosen
 * pack, listed in pack order. WriteToText stores packs by Japanese pack name and leaves by name as
 * tab-separated lines. ReadFromText resolves those names back through LanroviaDataManager and
 * drops any it cannot find.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Lanrovia.Common.DataManager;
using Lanrovia.Common.DanceMotion;

namespace Lanrovia.Common.CommonFormats
{
    /// <summary>
    /// モーションの使用を定義するオブジェクト
    /// （モーションはこれらの機能で定義される）
    /// </summary>
    public class MotionSetting
    {
        private string settingName;

        private List<MotionPack> useMotionPacks = new List<MotionPack>();
        /// <summary>
        /// Being in this set alone does not make a leaf active; it must also belong to one of
        /// useMotionPacks.
        /// </summary>
        private HashSet<IDanceMotionLeaf> useMotions = new HashSet<IDanceMotionLeaf>();

        /// <summary>
        /// モーションパック、モーションの選択をクリアする
        /// </summary>
        public void Clear()
        {
            this.useMotionPacks.Clear();
            this.UseMotions.Clear();
        }

        public string SettingName { get { return this.settingName; } set { this.settingName = value; } }
        public List<MotionPack> UseMotionPacks { get { return this.useMotionPacks; } set { this.useMotionPacks = value; } }
        public HashSet<IDanceMotionLeaf> UseMotions { get { return this.useMotions; } set { this.useMotions = value; } }
        private bool isHInv;
        public bool IsHInv
        {
            get { return this.isHInv; }
            set { this.isHInv = value; }
        }

        /// <summary>
        /// 選択しているモーションのリストを算出する（内部で使う）
        /// </summary>
        private List<IDanceMotionLeaf> useMotionList
        {
            get
            {
                // Rebuilt on every access, so a leaf in two selected packs appears twice and one
                // in no selected pack is left out. For example, packs P1 [a,b] and P2 [c] with the
                // set {b,c,d} give [b,c].
                List<IDanceMotionLeaf> ret = new List<IDanceMotionLeaf>();

                foreach (MotionPack mp in this.useMotionPacks)
                {
                    foreach (IDanceMotionLeaf leaf in mp.Motions)
                    {
                        if (this.useMotions.Contains(leaf))
                        {
                            ret.Add(leaf);
                        }
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// 選択しているモーションのリストを算出する
        /// </summary>
        public IEnumerable<IDanceMotionLeaf> UseMotionList
        {
            get
            {
                return this.useMotionList;
            }
        }

        /// <summary>
        /// 選択しているモーションの数を算出（代入不可）
        /// </summary>
        public int UseMotionCount
        {
            get
            {
                // Builds the whole list just to count it, so each call is a full pass over the
                // selected packs.
                return this.useMotionList.Count;
            }
        }

        /// <summary>
        /// この設定のディープコピーを作る
        /// </summary>
        /// <returns></returns>
        public MotionSetting CloneSetting()
        {
            // The copy gets its own list and set, but the packs and leaves in them are the same
            // objects as in this setting.
            MotionSetting ret = new MotionSetting();
            ret.settingName = this.settingName;
            ret.isHInv = this.isHInv;
            ret.useMotionPacks.AddRange(this.useMotionPacks);
            foreach (IDanceMotionLeaf dml in this.useMotions)
            {
                ret.useMotions.Add(dml);
            }
            return ret;
        }

        public void WriteToText(System.IO.TextWriter tw)
        {
            // No header or end marker is written, and ReadFromText reads to the end of the stream,
            // so a setting needs a stream of its own.
            tw.WriteLine("SettingName\t{0}", this.settingName);
            foreach (MotionPack mp in this.UseMotionPacks)
            {
                tw.WriteLine("UseMotionPack\t{0}", mp.GetPackName(MchaLanguageID.Japanese));
            }
            foreach (IDanceMotionLeaf idml in this.UseMotions)
            {
                tw.WriteLine("UseMotion\t{0}", idml.Name);
            }
            tw.WriteLine("HInv\t{0}", this.isHInv);

        }

        public void ReadFromText(System.IO.TextReader tr)
        {
            // Both selections are cleared first; a name the manager cannot resolve is skipped, so
            // the loaded selection can be smaller than the saved one.
            LanroviaDataManager mgr = LanroviaDataManager.GetManager();
            this.useMotionPacks.Clear();
            this.useMotions.Clear();
            while (tr.Peek() > -1)
            {
                string line = tr.ReadLine();
                if (string.IsNullOrEmpty(line)) continue;
                if (line.Length == 0) continue;
                if (line[0] == '#') continue;

                string[] words = line.Split('\t');
                if (words.Length == 0) continue;

                if (words[0].Equals("SettingName") && words.Length >= 2)
                {
                    this.settingName = words[1];
                }
                else if (words[0].Equals("UseMotionPack") && words.Length >= 2)
                {
                    MotionPack mp = mgr.GetMotionPack(words[1], MchaLanguageID.Japanese);
                    if (mp != null)
                    {
                        this.useMotionPacks.Add(mp);
                    }
                }
                else if (words[0].Equals("UseMotion") && words.Length >= 2)
                {
                    IDanceMotionLeaf idml = mgr.GetLeaf(words[1]);
                    if (idml != null)
                    {
                        this.useMotions.Add(idml);
                    }
                }
                else if (words[0].Equals("HInv") && words.Length >= 2)
                {
                    // A value bool.Parse cannot read throws out of this method, since nothing here
                    // catches it.
                    this.isHInv = bool.Parse(words[1]);
                }
            }
        }
    }
}
