/*
 * Translates bone names between mmd names and the OMP.* constants declared here, using two
 * dictionaries that the static constructor fills once. Values lists every constant by reflection,
 * so a new constant appears there even if it has no mapping. Lookups from mmd names first pass
 * through ResolveMmdBoneNameVariation, so an alternate spelling reaches the same key. Both
 * conversions return null instead of throwing when a name has no entry.
 */
using System.Linq;
using System.Collections.Generic;
using System.Reflection;

namespace Lanrovia.Common
{
    public static class BoneNames
    {
        /// <summary>
        /// Reflection picks public static const string fields only; the private dictionaries fail
        /// both the binding flags and the IsLiteral test. Every get reflects again and returns a
        /// new array, so a caller may change the result without affecting anyone else, but should
        /// not read it inside a tight loop.
        /// </summary>
        public static string[] Values
        {
            get
            {
                return typeof(BoneNames).GetFields(BindingFlags.Static | BindingFlags.Public)
                    .Where(field => field.IsLiteral && field.FieldType == typeof(string))
                    .Select(field => (string)field.GetValue(null))
                    .ToArray();
            }
        }

        /// <summary>
        /// Folds a known alternate spelling onto the key registered in the table: the half-width
        /// digit form of the second upper body name becomes the full-width form used below. Any
        /// other value, null included, falls through to default and comes back unchanged.
        /// </summary>
        public static string ResolveMmdBoneNameVariation(string mmdBoneName)
        {
            switch (mmdBoneName)
            {
                case "上半身2":
                    return "上半身２";
                default:
                    return mmdBoneName;
            }
        }

        /// <summary>
        /// Returns the omp name, or null when unmapped. A null argument survives the variation step
        /// but makes Dictionary.TryGetValue throw ArgumentNullException.
        /// </summary>
        public static string TryConvertFromMmdBone(string mmdBoneName)
        {
            mmdBoneName = ResolveMmdBoneNameVariation(mmdBoneName);

            string result;
            return _mmd2omp.TryGetValue(mmdBoneName, out result) ? result : null;
        }

        /// <summary>
        /// Reverse lookup with no variation folding, so a full-width upper body 2 name is returned
        /// for UPPERBODY2. L_TOE and R_TOE have no entry, so they give null.
        /// </summary>
        public static string TryConvertToMmdBone(string ompBoneName)
        {
            string result;
            return _omp2mmd.TryGetValue(ompBoneName, out result) ? result : null;
        }

        public const string ROOT = "OMP.ROOT";

        public const string UPPERBODY = "OMP.UPPERBODY";
        public const string UPPERBODY2 = "OMP.UPPERBODY2";
        public const string NECK = "OMP.NECK";
        public const string HEAD = "OMP.HEAD";

        public const string L_EYE = "OMP.L.EYE";
        public const string R_EYE = "OMP.R.EYE";
        public const string EYES = "OMP.EYES";

        public const string L_COLLAR = "OMP.L.COLLAR";
        public const string L_SHOULDER = "OMP.L.SHOULDER";
        public const string L_UPPERARM = "OMP.L.UPPERARM";
        public const string L_ELBOW = "OMP.L.ELBOW";
        public const string L_LOWERARM = "OMP.L.LOWERARM";
        public const string L_WRIST = "OMP.L.WRIST";

        public const string L_THUMB_1 = "OMP.L.THUMB.1";
        public const string L_THUMB_2 = "OMP.L.THUMB.2";
        public const string L_FINGER1_1 = "OMP.L.FINGER1.1";
        public const string L_FINGER1_2 = "OMP.L.FINGER1.2";
        public const string L_FINGER1_3 = "OMP.L.FINGER1.3";
        public const string L_FINGER2_1 = "OMP.L.FINGER2.1";
        public const string L_FINGER2_2 = "OMP.L.FINGER2.2";
        public const string L_FINGER2_3 = "OMP.L.FINGER2.3";
        public const string L_FINGER3_1 = "OMP.L.FINGER3.1";
        public const string L_FINGER3_2 = "OMP.L.FINGER3.2";
        public const string L_FINGER3_3 = "OMP.L.FINGER3.3";
        public const string L_FINGER4_1 = "OMP.L.FINGER4.1";
        public const string L_FINGER4_2 = "OMP.L.FINGER4.2";
        public const string L_FINGER4_3 = "OMP.L.FINGER4.3";

        public const string R_COLLAR = "OMP.R.COLLAR";
        public const string R_SHOULDER = "OMP.R.SHOULDER";
        public const string R_UPPERARM = "OMP.R.UPPERARM";
        public const string R_ELBOW = "OMP.R.ELBOW";
        public const string R_LOWERARM = "OMP.R.LOWERARM";
        public const string R_WRIST = "OMP.R.WRIST";

        public const string R_THUMB_1 = "OMP.R.THUMB.1";
        public const string R_THUMB_2 = "OMP.R.THUMB.2";
        public const string R_FINGER1_1 = "OMP.R.FINGER1.1";
        public const string R_FINGER1_2 = "OMP.R.FINGER1.2";
        public const string R_FINGER1_3 = "OMP.R.FINGER1.3";
        public const string R_FINGER2_1 = "OMP.R.FINGER2.1";
        public const string R_FINGER2_2 = "OMP.R.FINGER2.2";
        public const string R_FINGER2_3 = "OMP.R.FINGER2.3";
        public const string R_FINGER3_1 = "OMP.R.FINGER3.1";
        public const string R_FINGER3_2 = "OMP.R.FINGER3.2";
        public const string R_FINGER3_3 = "OMP.R.FINGER3.3";
        public const string R_FINGER4_1 = "OMP.R.FINGER4.1";
        public const string R_FINGER4_2 = "OMP.R.FINGER4.2";
        public const string R_FINGER4_3 = "OMP.R.FINGER4.3";

        /// <summary>
        /// This value uses an underscore (OMP.LOWER_BODY) rather than the dotted pattern of its
        /// neighbours, so code must use the constant and not a name built from the pattern.
        /// </summary>
        public const string LOWERBODY = "OMP.LOWER_BODY";
        public const string L_HIP = "OMP.L.HIP";
        public const string L_KNEE = "OMP.L.KNEE";
        public const string L_ANKLE = "OMP.L.ANKLE";
        public const string R_HIP = "OMP.R.HIP";
        public const string R_KNEE = "OMP.R.KNEE";
        public const string R_ANKLE = "OMP.R.ANKLE";

        /// <summary>
        /// Neither toe is registered in the static constructor, so both conversions return null for
        /// these names.
        /// </summary>
        public const string L_TOE = "OMP.L.TOE";
        public const string R_TOE = "OMP.R.TOE";


        /// <summary>
        /// C# runs all static field initializers before this body, even though the dictionary
        /// fields are declared below, and it runs this body before any static member is first used.
        /// The tables are therefore full before the first lookup.
        /// </summary>
        static BoneNames()
        {
            SetCorrespondings("センター", ROOT);

            SetCorrespondings("上半身", UPPERBODY);
            SetCorrespondings("上半身２", UPPERBODY2);
            SetCorrespondings("首", NECK);
            SetCorrespondings("頭", HEAD);

            SetCorrespondings("左目", L_EYE);
            SetCorrespondings("右目", R_EYE);
            SetCorrespondings("両目", EYES);

            // The omp names do not line up word for word with the mmd ones. The mmd shoulder maps
            // to COLLAR, the mmd arm to SHOULDER, and the two twist bones (腕捩, 手捩) to UPPERARM and
            // LOWERARM. Keep each pair as listed when editing.
            SetCorrespondings("左肩", L_COLLAR);
            SetCorrespondings("左腕", L_SHOULDER);
            SetCorrespondings("左腕捩", L_UPPERARM);
            SetCorrespondings("左ひじ", L_ELBOW);
            SetCorrespondings("左手捩", L_LOWERARM);
            SetCorrespondings("左手首", L_WRIST);

            SetCorrespondings("左親指１", L_THUMB_1);
            SetCorrespondings("左親指２", L_THUMB_2);
            SetCorrespondings("左人指１", L_FINGER1_1);
            SetCorrespondings("左人指２", L_FINGER1_2);
            SetCorrespondings("左人指３", L_FINGER1_3);
            SetCorrespondings("左中指１", L_FINGER2_1);
            SetCorrespondings("左中指２", L_FINGER2_2);
            SetCorrespondings("左中指３", L_FINGER2_3);
            SetCorrespondings("左薬指１", L_FINGER3_1);
            SetCorrespondings("左薬指２", L_FINGER3_2);
            SetCorrespondings("左薬指３", L_FINGER3_3);
            SetCorrespondings("左小指１", L_FINGER4_1);
            SetCorrespondings("左小指２", L_FINGER4_2);
            SetCorrespondings("左小指３", L_FINGER4_3);

            SetCorrespondings("右肩", R_COLLAR);
            SetCorrespondings("右腕", R_SHOULDER);
            SetCorrespondings("右腕捩", R_UPPERARM);
            SetCorrespondings("右ひじ", R_ELBOW);
            SetCorrespondings("右手捩", R_LOWERARM);
            SetCorrespondings("右手首", R_WRIST);

            SetCorrespondings("右親指１", R_THUMB_1);
            SetCorrespondings("右親指２", R_THUMB_2);
            SetCorrespondings("右人指１", R_FINGER1_1);
            SetCorrespondings("右人指２", R_FINGER1_2);
            SetCorrespondings("右人指３", R_FINGER1_3);
            SetCorrespondings("右中指１", R_FINGER2_1);
            SetCorrespondings("右中指２", R_FINGER2_2);
            SetCorrespondings("右中指３", R_FINGER2_3);
            SetCorrespondings("右薬指１", R_FINGER3_1);
            SetCorrespondings("右薬指２", R_FINGER3_2);
            SetCorrespondings("右薬指３", R_FINGER3_3);
            SetCorrespondings("右小指１", R_FINGER4_1);
            SetCorrespondings("右小指２", R_FINGER4_2);
            SetCorrespondings("右小指３", R_FINGER4_3);

            SetCorrespondings("下半身", LOWERBODY);
            // On the legs, the mmd leg name maps to HIP, and the knee and ankle names map
            // directly.
            SetCorrespondings("左足", L_HIP);
            SetCorrespondings("左ひざ", L_KNEE);
            SetCorrespondings("左足首", L_ANKLE);
            SetCorrespondings("右足", R_HIP);
            SetCorrespondings("右ひざ", R_KNEE);
            SetCorrespondings("右足首", R_ANKLE);
        }

        /// <summary>
        /// The indexer writes both directions, so a repeated name overwrites silently where Add
        /// would throw. For example, registering a second mmd name for ROOT would repoint _omp2mmd
        /// while the old mmd key still maps to ROOT, and the two tables would no longer be
        /// inverses.
        /// </summary>
        private static void SetCorrespondings(string mmdBoneName, string ompBoneName)
        {
            _mmd2omp[mmdBoneName] = ompBoneName;
            _omp2mmd[ompBoneName] = mmdBoneName;
        }

        /// <summary>
        /// Written only by the static constructor through SetCorrespondings and only read
        /// afterwards.
        /// </summary>
        private static readonly Dictionary<string, string> _mmd2omp = new Dictionary<string, string>();
        private static readonly Dictionary<string, string> _omp2mmd = new Dictionary<string, string>();
    }
}
