/*
 * Names the motion tags as string constants and lists every one of them at runtime through
 * reflection.
 */
using System.Linq;
using System.Reflection;

namespace Lanrovia.Common.DanceMotion {
	public static class MotionTags {
		public const string Step = "Step";
		public const string Pose = "Pose";
		public const string SignaturePose = "SignaturePose";
		public const string Heady = "Heady";
		public const string Slow = "Slow";
		public const string FacialMotion = "FacialMotion";
		public const string EyeMotion = "EyeMotion";

		/// <summary>
		/// Only public static literal string fields are picked, so a new const string joins the
		/// list on its own; the order is whatever GetFields returns.
		/// </summary>
		public static string[] AllTags {
			get {
				return typeof(MotionTags)
					.GetFields(BindingFlags.Static | BindingFlags.Public)
					.Where(field => field.FieldType == typeof(string) && field.IsLiteral)
					.Select(field => (string)field.GetValue(null))
					.ToArray();
			}
		}
	}
}
