/*
 * Keeps an ordered list of playable objects and saves or loads it as a tab-separated text file.
 * Add, remove and move notify the data manager singleton of the change; indexer writes and loading
 * do not. Loading resolves each listed path against the manager's PlayableObjectList, so that list
 * must be filled first. FileReplace rewrites the path lines of a saved list file in place.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Lanrovia.Common.DataManager {
	public class LanroviaPlayList :IEnumerable<LanroviaPlayableObject> {

		public string ListName { get; set; }

		readonly List<LanroviaPlayableObject> playList = new List<LanroviaPlayableObject>();
		public IEnumerable<LanroviaPlayableObject> PlayList {
			get {
				return this.playList;
			}
		}
		public int ObjectCount {
			get { return playList.Count; }
		}
		public LanroviaPlayableObject GetPlayableObject(int index) {
			return playList[index];
		}
		public int IndexOf(LanroviaPlayableObject mpo) {
			return playList.IndexOf(mpo);
		}
		public void AddPlayableObject(LanroviaPlayableObject mpo) {
			playList.Add(mpo);
			LanroviaDataManager.GetManager().NotifyPlayListConntentChanged(this);
		}
		/// <summary>
		/// Notifies only when something was removed; if an object is listed twice, only its first
		/// occurrence goes.
		/// </summary>
		public void RemovePlayableObject(LanroviaPlayableObject mpo) {
			if (playList.Remove(mpo)) {
				LanroviaDataManager.GetManager().NotifyPlayListConntentChanged(this);
			}
		}
		/// <summary>
		/// Index 2 moves to 1; at index 0, or when the object is absent (IndexOf gives -1), nothing
		/// moves, yet the notification still fires.
		/// </summary>
		public void MovePlayableObjectUpward(LanroviaPlayableObject playableObj) {
			int index = playList.IndexOf(playableObj);
			if (index - 1 >= 0) {
				playList.RemoveAt(index);
				playList.Insert(index - 1, playableObj);
			}
			LanroviaDataManager.GetManager().NotifyPlayListConntentChanged(this);
		}
		/// <summary>
		/// Index 1 of 3 moves to 2; at the last index nothing moves, but the notification still
		/// fires.
		/// </summary>
		public void MovePlayableObjectDownward(LanroviaPlayableObject playableObj) {
			int index = playList.IndexOf(playableObj);
			if (index + 1 < playList.Count) {
				playList.RemoveAt(index);
				playList.Insert(index + 1, playableObj);
			}
			LanroviaDataManager.GetManager().NotifyPlayListConntentChanged(this);
		}

		public string FileName { get; set; }

		public LanroviaPlayList() {
			this.ListName = "";
			this.FileName = "";
		}
		
		/// <summary>
		/// Replaces an entry without notifying the data manager.
		/// </summary>
		public LanroviaPlayableObject this[int index] {
			get {
				return playList[index];
			}
			set {
				playList[index] = value;
			}
		}

		/// <summary>
		/// Returns false only for a wrong header line; otherwise returns true, even when no path
		/// matched.
		/// </summary>
		public bool LoadFromFile(TextReader tr) {
			if (!("Lanrovia PlayList File Ver 1.0".Equals(tr.ReadLine()))) return false;

			while (tr.Peek() > -1) {
				// An exception skips only that line.
				try {
					var line = tr.ReadLine();
					if (string.IsNullOrEmpty(line)) continue;

					// Trim also strips tabs, so "Name" followed by an empty value splits into one
					// field and is skipped.
					line = line.Trim();

					var sArray = line.Split('\t');
					if (sArray.Length == 0) continue;
					if (sArray[0].Equals("Name") && sArray.Length == 2) {
						this.ListName = sArray[1];
					} else if (sArray[0].Equals("Path") && sArray.Length == 2) {
						// Compares file names without folders, so a\x.txt matches an object saved
						// as b\x.txt; the first match wins and unmatched paths are dropped.
						foreach (var po in LanroviaDataManager.GetManager().PlayableObjectList) {
							var listedFileName = Path.GetFileName(sArray[1]);
							var objectFileName = Path.GetFileName(po.SavedFileName);
							if (listedFileName.Equals(objectFileName)) {
								playList.Add(po);
								break;
							}
						}
					}
				} catch {
				}
			}

			return true;
		}
		/// <summary>
		/// PlayListFile名を変更する。
		/// </summary>
		/// <param name="playListFileName">
		/// 設定(WPFなど)PlayListのファイル名。</param>
		/// <param name="srcRoot">
		/// 置き換え対象パス</param>
		/// <param name="destRoot">
		/// 置き換え後パス</param>
		public static void FileReplace(string playListFileName, string srcRoot, string destRoot) {

			// The whole result is buffered first, because the same file is reopened for writing
			// only after the reader closes.
			var sb = new StringBuilder();

			//各リストを開く
			using (StreamReader sr = new StreamReader(playListFileName)) {
				while (sr.Peek() > -1) {
					try {
						var line = sr.ReadLine();
						if (string.IsNullOrEmpty(line)) continue;
						var sArray = line.Trim().Split('\t');
						if (sArray.Length == 0)
							continue;

						// Only two-field Path lines are replaced with the Api.RenameFile result;
						// every other line is copied untrimmed.
						if (sArray[0].Equals("Path") && sArray.Length == 2)
						{
							var path = sArray[1];
							path = Api.RenameFile(srcRoot, path, destRoot);
							sb.AppendLine(string.Format("Path\t{0}", path));
						} else {
							sb.AppendLine(line);
						}
					} catch {

					}
				}
			}

			//各リストファイルを上書きする
			using (StreamWriter sw = new StreamWriter(playListFileName)) {
				sw.Write(sb.ToString());
			}
		}

		public bool IsContain(LanroviaPlayableObject mpo) {
			return playList.Contains(mpo);
		}

		
		/// <summary>
		/// Writes the format LoadFromFile reads: header, Name, then one Path per entry in list
		/// order.
		/// </summary>
		public void SaveToFile(TextWriter tw) {
			tw.WriteLine("Lanrovia PlayList File Ver 1.0");
			tw.WriteLine("Name\t{0}", ListName);
			foreach (var po in this.PlayList) {
				tw.WriteLine("Path\t{0}", po.SavedFileName);
			}
		}

		public IEnumerator<LanroviaPlayableObject> GetEnumerator() {
			return PlayList.GetEnumerator();
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return PlayList.GetEnumerator();
		}
	}
}
