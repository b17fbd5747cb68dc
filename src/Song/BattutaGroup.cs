/*
 * Builds a tree of song spans: each group holds its own leaves and nested child groups. Start and
 * end times, length and the set of repetitive segments are recomputed by walking the subtree on
 * every access rather than cached, so they follow later edits but cost a full traversal.
 * IsEqualStructureBattuta decides whether a new span matches the group's first leaf,
 * IsAllNotEqualBattuta checks that two groups' first leaves share no segment index, and
 * GetJaccardDistance scores how much the segment indices of two whole groups overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using Lanrovia.Common.DanceMotion;
using Lanrovia.Common.Analyze;
using Lanrovia.Common.CommonFormats;

namespace Lanrovia.Common.Song
{
    public class BattutaGroup
    {
        public BattutaCategory Category { get; set; }
        public List<BattutaGroup> ChildGroup = new List<BattutaGroup>();
        public List<Battuta> Leaves = new List<Battuta>();


        public BattutaGroup()
        {
            Category = BattutaCategory.Unknown;
        }

        public bool IsEqualStructureBattuta(Battuta leaf)
        {
            // An empty group accepts any span; otherwise the first leaf is the reference for all
            // later checks.
            if (Leaves.Count == 0) return true;
            // A segment-change span never joins an existing group, whether it is the reference
            // leaf or the candidate.
            if (Leaves[0].SegmentCategory == BattutaSegmentCategory.SegmentChange) return false;
            if (leaf.SegmentCategory == BattutaSegmentCategory.SegmentChange) return false;
            if (Category != leaf.Category) return false;


            var b = Leaves[0];

            // Counts must be equal and every reference index must appear in the candidate; e.g.
            // reference {1,3} matches candidate {3,1}, while {1,3} against {1,4} fails because 3
            // is not found.
            if (b.RepetitiveSegments.Count != leaf.RepetitiveSegments.Count) return false;

            bool result = true;
            int matchCount = 0;
            foreach (var i in b.RepetitiveSegments)
            {
                bool isMatch = false;
                foreach (var ii in leaf.RepetitiveSegments)
                {
                    if (ii.SegmentIndex == i.SegmentIndex)
                    {
                        isMatch = true;
                        matchCount++;
                        break;
                    }
                }
                result &= isMatch;
            }

            return result;
        }

        public bool IsAllNotEqualBattuta(BattutaGroup bg)
        {
            // A group without leaves is treated as sharing nothing with any other group.
            if (Leaves.Count == 0) return true;
            if (bg.Leaves.Count == 0) return true;

            var b0 = Leaves[0];
            var b1 = bg.Leaves[0];

            // Only the first leaf of each group is compared; if either has no segments no index
            // can match, so the result is true as well.
            if (b0.RepetitiveSegments.Count == 0 && b1.RepetitiveSegments.Count == 0) return true;                       

            bool hasMatch = false;
            foreach (var ii in b0.RepetitiveSegments)
            {
                foreach (var ii2 in b1.RepetitiveSegments)
                {
                    if (ii.SegmentIndex == ii2.SegmentIndex)
                    {
                        hasMatch = true;
                        break;
                    }
                }
            }

            return !hasMatch;
        }

        public float StartTime
        {
            get
            {
                if (Leaves.Count == 0)
                {
                    // Own leaves take priority; only a leafless group takes its time from its
                    // first child, recursively, and a group with neither reports 0.
                    return (ChildGroup.Count == 0)?0.0f:ChildGroup[0].StartTime;
                }
                return Leaves[0].StartTime;
            }
        }
        public float EndTime
        {
            get
            {
                if (Leaves.Count == 0)
                {
                    // Mirrors StartTime: the last leaf's end, otherwise the last child's end,
                    // otherwise 0.
                    return (ChildGroup.Count == 0)?0.0f:ChildGroup[ChildGroup.Count-1].EndTime;
                }
                return Leaves[Leaves.Count - 1].EndTime;
            }
        }

        public int GroupLength
        {
            get
            {
                // Counts every leaf in the subtree, this group's own plus all nested children's.
                int c = Leaves.Count;
                foreach (var group in ChildGroup)
                {
                    c += group.GroupLength;
                }
                return c;
            }
        }

        public List<RepetitiveSegmentInfo> RepetitiveSegments
        {
            get
            {
                var repList = new List<RepetitiveSegmentInfo>();

                foreach (var g in ChildGroup)
                {
                    foreach (var i in g.RepetitiveSegments)
                    {
                        // RepetitiveSegmentInfo does not override Equals, so this only drops the
                        // same object seen twice; separate objects with the same SegmentIndex are
                        // both kept.
                        if (!repList.Contains(i))
                        {
                            repList.Add(i);
                        }
                    }
                }

                foreach (var battuta in Leaves)
                {
                    foreach (var r in battuta.RepetitiveSegments)
                    {
                        if (!repList.Contains(r))
                        {
                            repList.Add(r);
                        }
                    }
                }
                return repList;
            }
        }

        public List<Battuta> AllLeaves
        {
            get
            {
                // Child leaves come first, then this group's own; Distinct removes a span reached
                // twice by reference.
                return new List<Battuta>(ChildGroup.SelectMany(group => group.AllLeaves).Concat(Leaves).Distinct());
            }
        }

        public int IntersectRepetitiveSegmentsCount
        {
            get
            {
                // Counts entries of RepetitiveSegments, so one segment index held by two separate
                // info objects is counted twice.
                return RepetitiveSegments.Count;
            }
        }

        public bool IsContainRepetitiveSegmentNumber(int index)
        {
            foreach (var ri in RepetitiveSegments)
            {
                if (ri.SegmentIndex == index) return true;
            }
            return false;
        }

        /// <summary>
        /// Returns intersection size over union size of the two groups' segment indices; e.g. {0,1}
        /// and {1,2} give union {0,1,2} and intersection {1}, so 1/3 ≈ 0.333, and identical sets
        /// give 1.
        /// </summary>
        public static float GetJaccardDistance(BattutaGroup bg0,BattutaGroup bg1)
        {
            var unions = new HashSet<int>();
            var intersections = new HashSet<int>();

            var block1 = bg0.RepetitiveSegments;
            var block2 = bg1.RepetitiveSegments;

            foreach (var i in block1)
            {
                if (!unions.Contains(i.SegmentIndex)) unions.Add(i.SegmentIndex);
            }
            foreach (var i in block2)
            {
                if (!unions.Contains(i.SegmentIndex)) unions.Add(i.SegmentIndex);
            }

            foreach (var i in block1)
            {
                foreach (var ii in block2)
                {
                    if (i.SegmentIndex == ii.SegmentIndex)
                    {
                        intersections.Add(i.SegmentIndex);
                        break;
                    }
                }
            }

            // Two groups with no segment indices at all score 1.0, the same as identical sets,
            // rather than dividing by zero.
            if (unions.Count == 0) return 1.0f;
            return (float)intersections.Count / (float)unions.Count;
        }

        public bool IsContainSabi
        {
            get
            {
                // Segment index 0 is the one treated as sabi here.
                return (IsContainRepetitiveSegmentNumber(0));
            }
        }
    }
}
