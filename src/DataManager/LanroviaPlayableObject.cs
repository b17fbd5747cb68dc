/*
 * Bundles a song with its dance, recommendations, lip settings and camera works, and stores them
 * as tab-separated text records with binary parts in Base64. Loaded camera works stay as raw bytes
 * until ReadFromBinary rebuilds them with a camera controller. SetCameraWorks and ReadFromBinary
 * sort the camera works by start time, which the timeline lookups rely on. LoadFromFile finds the
 * song in the data manager's SongInformationList, so that list must be loaded first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CTUtilCLR;
using Lanrovia.Common.CameraWork;
using Lanrovia.Common.DanceMotion;
using Lanrovia.Common.Model;
using Lanrovia.Common.Song;

namespace Lanrovia.Common.DataManager {
	public class LanroviaPlayableObject {
		public LanroviaPlayableObject() {
			SongInformation = null;
			AssignedDance = null;
			AssignedDanceText = null;
			RecommendedModelName = null;
			RecommendedStageName = null;
			RecommendedAssignedDance = null;
			CandiateDance = null;
			IsDanceLocked = false;
			AutoListAndPlay = false;
			AutoList = false;

			LoadHash = "";
			SavedFileName = "";
		}

		/// <summary>
		/// Saved by SaveToFile and refilled by LoadFromFile; Lips returns the OMM file's lips
		/// instead whenever one is attached.
		/// </summary>
		private readonly List<CmLip> songlips = new List<CmLip>();

		#region プロパティ
		public SongInformation SongInformation { get; set; }

		public IDanceMotion AssignedDance { get; set; }

		public List<CmLip> SongLips {
			get {
				return songlips;
			}
		}


		public string RecommendedModelName { get; set; }
		public string RecommendedStageName { get; set; }
		public IDanceMotion RecommendedAssignedDance { get; set; }

		public IDanceMotion CandiateDance { get; set; }
		public bool IsDanceLocked { get; set; }
		
		public string SavedFileName { get; set; }
		public bool AutoListAndPlay { get; set; }
		public bool AutoList { get; set; }
		/// <summary>
		/// Set only by LoadFromFile and never turned into AssignedDance here.
		/// </summary>
		public string AssignedDanceText { get; private set; }
		#endregion

		public string DanceAndCamWorkFilePath { get; set; }

		public CmOmmFile OmmFile
		{
			get { return ommFile; }
			set
			{
				// Assigning the same file does nothing; assigning null leaves the current camera
				// works in place.
				if (ommFile != value)
				{
					ommFile = value;
					if (ommFile != null)
					{
						//カメラワークを取り込む
						CameraWorks.Clear();
						// The list is separate from the file's list but shares its containers; no
						// sort is done here.
						CameraWorks.AddRange(ommFile.CameraWorks);

						foreach (var cwc in CameraWorks)
						{
							var pcw = cwc.CameraWork as ParameterCameraWork;
							if (pcw != null)
							{
								pcw.IsParamControllable = true;
							}
							// SongInformation must already be set, because its Beats convert each
							// start time to a beat time.
							cwc.StartBeatTime = TimeManager.ComputeBeatTime(cwc.StartTime, SongInformation.Beats);
						}
						
					}
				}
			}
		}

		/// <summary>
		/// Returns null when camWork is absent or last.
		/// </summary>
		CameraWorkContainer GetNextCameraWork(CameraWorkContainer camWork)
		{
			var index = cameraWorks.IndexOf(camWork);
			if (index < 0) {
				return null;
			}
			if (index + 1 >= cameraWorks.Count)
			{
				return null;
			}

			return cameraWorks[index + 1];
		}

		/// <summary>
		/// A camera work ends where the next one starts; the last ends at the song's duration, or
		/// at the OMM file's duration on its own beats when a file is attached.
		/// </summary>
		public double GetCameraWorkEndBeatTime(CameraWorkContainer camWork)
		{
			var nextCamWork = GetNextCameraWork(camWork);
			if (nextCamWork != null)
			{
				return nextCamWork.StartBeatTime;
			}
			if (ommFile == null)
			{
				return TimeManager.ComputeBeatTime(SongInformation.Duration, SongInformation.Beats);
			}
			return TimeManager.ComputeBeatTime(ommFile.Settings.Duration, ommFile.Beats);
		}

		public List<CmLip> Lips
		{
			get
			{
				if (ommFile == null)
					return songlips;
				return ommFile.Lips;
			}
		}

		
		public bool IsOmmDataObject
		{
			get { return !(string.IsNullOrEmpty(DanceAndCamWorkFilePath)); }
		}
		CmOmmFile ommFile;

		public string LoadHash { get; private set; }

		#region カメラワーク
		/// <summary>
		/// Undecoded camera-work bytes from a file, kept until ReadFromBinary gets a controller to
		/// rebuild them.
		/// </summary>
		byte[] cameraWorkBinary;
		
		readonly List<CameraWorkContainer> cameraWorks = new List<CameraWorkContainer>();
		public List<CameraWorkContainer> CameraWorks
		{
			get { return cameraWorks; }
		}

		public void SetCameraWorks(List<CameraWorkContainer> camWorks)
		{
			cameraWorks.Clear();
			cameraWorks.AddRange(camWorks);
			UpdateCameraWorks();
		}

		public void UpdateCameraWorks()
		{
			SortCameraWorks();
		}
		/// <summary>
		/// Sorts by ascending StartTime: 2.5 - 4.0 gives Sign -1. List.Sort is unstable, so entries
		/// with equal start times may swap.
		/// </summary>
		public void SortCameraWorks()
		{
			cameraWorks.Sort((b0, b1) =>
			{
				return Math.Sign(b0.StartTime - b1.StartTime);
			});
		}

		public bool IsHasCameraWork
		{
			get
			{
				if (cameraWorks == null)
					return false;
				return cameraWorks.Count > 0;
			}
		}

		public bool IsHasCameraWorkBinary
		{
			get
			{
				return (cameraWorkBinary != null);
			}
		}

		/// <summary>
		/// Expects a sorted list and returns null when it is empty. With starts 0, 10 and 20, time
		/// 15 gives the entry at 10, -3 gives the first and 25 gives the last.
		/// </summary>
		public CameraWorkContainer GetCameraWorkContainer(double audioTime)
		{
			CameraWorkContainer result = null;
			if (cameraWorks.Count == 0) return result;
			if (audioTime < cameraWorks[0].StartTime)
			{
				result = cameraWorks[0];
			}
			else if (cameraWorks[cameraWorks.Count - 1].StartTime <= audioTime)
			{
				result = cameraWorks[cameraWorks.Count - 1];
			}
			else {
				for (int i = 0; i < cameraWorks.Count - 1; i++)
				{
					if (cameraWorks[i].StartTime <= audioTime && audioTime < cameraWorks[i + 1].StartTime)
					{
						result = cameraWorks[i];
						break;
					}
				}
			}

			return result;
		}

		#endregion

		#region セーブ・ロード
		/// <summary>
		/// Returns false for a null reader or a wrong header; malformed records are skipped one by
		/// one.
		/// </summary>
		public bool LoadFromFile(TextReader tr) {
			if (tr == null) return false;

			string firstLine = tr.ReadLine();
			if (string.IsNullOrEmpty(firstLine)) return false;
			if (!(firstLine.Equals("Lanrovia Playable Object File Ver 1.0"))) return false;
			try {
				string songInfoName = "";
				string siHash = "";

				while (tr.Peek() > -1) {
					try {
						var line = tr.ReadLine();
						if (string.IsNullOrEmpty(line)) continue;
						var sArray = line.Split('\t');
						if (sArray.Length == 0) continue;

						if (sArray[0].Equals("SongInformationName") && sArray.Length == 2) {
							songInfoName = sArray[1];
						} else if (sArray[0].Equals("AssignedDance") && sArray.Length == 2) {
							AssignedDanceText = sArray[1];
						} else if (sArray[0].Equals("SongInformationHash") && sArray.Length == 2) {
							siHash = sArray[1];
						} else if (sArray[0].Equals("CameraWork_1") && sArray.Length == 2) {
							var camWorkBase64 = sArray[1];
							cameraWorkBinary = Convert.FromBase64String(camWorkBase64);
						} else if (sArray[0].Equals("Lips") && sArray.Length == 2) {
							// Clearing first makes a repeated Lips record replace the earlier one.
							songlips.Clear();
							var rawBytes = Convert.FromBase64String(sArray[1]);
							readLips(new BinaryReader(new MemoryStream(rawBytes)));
						}
						else if (sArray[0].Equals("DanceAndCamWorkFilePath") && sArray.Length == 2)
						{
							DanceAndCamWorkFilePath = sArray[1];
						}
						else if (sArray[0].Equals("RecommendedStageName") && sArray.Length == 2)
						{
							RecommendedStageName = sArray[1];
						}
						else if (sArray[0].Equals("RecommendedModelName") && sArray.Length == 2)
						{
							RecommendedModelName = sArray[1];
						}
					} catch {
					}
				}

				var manager = LanroviaDataManager.GetManager();

				// Matches by file hash when one is stored, otherwise by the song's ToString text;
				// with no match SongInformation keeps its earlier value.
				if (string.IsNullOrEmpty(siHash)) {
					foreach (var info in manager.SongInformationList) {
						try {
							if (songInfoName.Equals(info.ToString())) {
								SongInformation = info;
								break;
							}
						} catch (Exception e) {
							LanroviaErrorManager.WriteError("In string.IsNullOrEmpty(siHash) -> foreach (SongInformation si in mdm.SongInformationList)", e);
						}
					}
				} else {
					foreach (var si in manager.SongInformationList) {
						try {
							if (siHash.Equals(si.FileHash)) {
								SongInformation = si;
								break;
							}
						} catch (Exception e) {
							LanroviaErrorManager.WriteError("In else -> foreach (SongInformation si in mdm.SongInformationList)", e);
						}
					}
				}

				if (string.IsNullOrEmpty(AssignedDanceText)) {
					//正しく読み取れない古いファイルの場合 繰り返し処理はしなくてなんとかする
					LoadHash = Api.GetMD5String(SongInformation.ToString() + AssignedDanceText);
				}

				return true;
			} catch (Exception e) {
				LanroviaErrorManager.WriteError("Fail in LoadFromFile", e);
			}
			return false;
		}
		/// <summary>
		/// Returns empty when no dance is assigned. The decoded camera works take precedence over
		/// the raw loaded bytes in the inner MD5.
		/// </summary>
		public string GetHashString() {
			if (AssignedDance == null) return "";
			string hash;
			if (IsHasCameraWork)
			{
				MemoryStream ms = new MemoryStream();
				using (BinaryWriter bw = new BinaryWriter(ms)) {
					writeCameraWorkToBinary(bw);
				}
				// ToArray still works on a closed MemoryStream.
				ms.Close();
				hash = Api.GetMD5String(ToString() + Api.GetMD5String(ms.ToArray()));
			} else if (cameraWorkBinary != null) {
				hash = Api.GetMD5String(ToString() + Api.GetMD5String(cameraWorkBinary));
			} else {
				hash = Api.GetMD5String(ToString());
			}
			return hash;
		}
		/// <summary>
		/// SongInformation must be non-null. Camera works are written only in decoded form, so
		/// bytes that were loaded but never decoded are not saved again.
		/// </summary>
		public void SaveToFile(TextWriter tw) {
			tw.WriteLine("Lanrovia Playable Object File Ver 1.0");
			tw.WriteLine("SongInformationName\t{0}", SongInformation.ToString());
			tw.WriteLine("SongInformationHash\t{0}", SongInformation.FileHash);
			if (AssignedDance != null) {
				tw.WriteLine("AssignedDance\t{0}", AssignedDance.ToString());
			}
			if (RecommendedStageName != null) {
				tw.WriteLine("RecommendedStageName\t{0}", RecommendedStageName.ToString());
			}
			if (RecommendedModelName != null) {
				tw.WriteLine("RecommendedModelName\t{0}", RecommendedModelName.ToString());
			}
			if (IsHasCameraWork) {
				var ms = new MemoryStream();
				using (BinaryWriter bw = new BinaryWriter(ms)) {
					writeCameraWorkToBinary(bw);
				}
				var camWorkBase64 = Convert.ToBase64String(ms.ToArray());
				tw.WriteLine("CameraWork_1\t{0}", camWorkBase64);
			}
			if (!(string.IsNullOrEmpty(DanceAndCamWorkFilePath)))
			{
				tw.WriteLine("DanceAndCamWorkFilePath\t{0}", DanceAndCamWorkFilePath);
			}
			if (songlips.Count > 0) {
				var ms = new MemoryStream();
				using (BinaryWriter bw = new BinaryWriter(ms)) {
					writeLips(bw);
				}
				var lipsBase64 = Convert.ToBase64String(ms.ToArray());
				tw.WriteLine("Lips\t{0}", lipsBase64);
			}
		}

		#region リップ物理設定の保存・読み込み
		/// <summary>
		/// リップ物理設定をバイナリ形式で保存する。保存に使う。
		/// </summary>
		/// <param name="obw"></param>
		void writeLips(BinaryWriter obw) {

			// Builds the block in its own stream so that its byte length can precede it: length,
			// float version, count, then each lip.
			MemoryStream ms = new System.IO.MemoryStream();
			BinaryWriter bw = new BinaryWriter(ms);
			float version = 1.0f;
			bw.Write(version);
			bw.Write(songlips.Count);
			foreach (CmLip lp in songlips) {
				lp.WriteToBinary(bw);
			}
			bw.Close();
			ms.Close();
			byte[] data = ms.ToArray();
			obw.Write(data.Length);
			obw.Write(data);
		}
		/// <summary>
		/// リップバイナリ形式のデータを、デコードして読み込む。デコードに使う。
		/// </summary>
		/// <param name="br"></param>
		void readLips(BinaryReader br) {
			// Reads the layout that writeLips writes, in the same order.
			int dataLength = br.ReadInt32();
			float version = br.ReadSingle();
			int lipCount = br.ReadInt32();
			for (int i = 0; i < lipCount; i++) {
				CmLip lp = new CmLip();
				lp.ReadFromBinary(br);
				songlips.Add(lp);
			}
		}
		#endregion

		public override string ToString() {
			// Concatenating a null AssignedDance adds nothing, but SongInformation must be
			// non-null.
			return SongInformation.ToString() + AssignedDance;
		}

		private void writeCameraWorkToBinary(BinaryWriter bw)
		{
			// Layout: an int count followed by each container's binary form, as ReadFromBinary
			// reads it.
			bw.Write(CameraWorks.Count);
			foreach (var camWork in cameraWorks)
			{
				camWork.WriteToBinary(bw);
			}
		}
		/// <summary>
		/// Does nothing when no bytes were loaded; otherwise it replaces the list with containers
		/// rebuilt against camCrl, then sorts them.
		/// </summary>
		public void ReadFromBinary(CtCameraController camCrl) {
			if (this.cameraWorkBinary == null) return;
			cameraWorks.Clear();
			using (var ms = new MemoryStream(this.cameraWorkBinary)) {
				using (var br = new BinaryReader(ms)) {
					var cnt = br.ReadInt32();
					for (int i = 0; i < cnt; i++) {
						var cwc = CameraWorkContainer.ReadFromBinary(br, camCrl);
						cameraWorks.Add(cwc);
					}
				}
			}
			UpdateCameraWorks();
		}
		#endregion
	}
}
