/*
 * Holds the motion list used by the dance maker. It starts empty, and the setter stores the given
 * list reference as is, null included.
 */
using Lanrovia.Common.DanceMotion;
using System.Collections.Generic;

namespace Lanrovia.Common
{
    /// <summary>
    /// ダンスメーカー固有のパラメータの保存用クラス
    /// </summary>
    public class DanceMakerParams
    {
        /// <summary>
        /// ダンスメーカーが利用するモーションリスト
        /// </summary>
        public List<IDanceMotion> Motions
        {
            get { return this.motions; }
            set { this.motions = value; }
        }
        private List<IDanceMotion> motions = new List<IDanceMotion>();

    }
}
