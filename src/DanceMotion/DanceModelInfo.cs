/*
 * Holds a model's name together with a table of bone positions looked up by string key.
 */
using System.Collections.Generic;
using CTUtilCLR;

namespace Lanrovia.Common.DanceMotion {
	public class DanceModelInfo {
		public readonly string ModelName;

		public readonly Dictionary<string, CtVector3D> BonePositions = new Dictionary<string, CtVector3D>();

		public DanceModelInfo(string name) {
			this.ModelName = name;
		}
	}
}
